/*
 * Runs the built example against a fresh temporary game folder per test, through Game, and checks
 * what it prints and the config file it leaves behind. A test may seed the config with a partial
 * file first, so the plugin binds every other entry to its default around the seeded values.
 * Output is cut into parts by the "== " headings the example writes, so an assertion can pin a
 * value to one stage: before the player exists, after spawn, after a world reload, or after a set,
 * edit, sync or admin step.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace SyveVio.Tests
{
    public class PluginTests
    {
        /// <summary>
        /// The ten weapon prefab names the plugin must register; the content and recipe tests check
        /// each one's printed recipe line.
        /// </summary>
        private static readonly string[] Weapons =
            { "HenriksTestSword", "ScuffedSword", "Megid", "Musou_Isshin", "Partizan", "SkywardBlade", "DarkSword", "JadeCutter", "TheFlute", "GarnevikMs" };

        /// <summary>
        /// The log line in the stub's console format: level padded to seven characters, source
        /// right-aligned in ten.
        /// </summary>
        private const string Greeting = "[Info   :   SyveVio] OOOOOODDDDDDDIIIIIIINNNNNNN!!!!!!!!";

        [Fact]
        public void Load_WritesEveryDefaultAndGreets_AndKeepsAValueAlreadyInTheFile()
        {
            using var game = new Game();
            Assert.Contains(Greeting, game.Run());
            string config = File.ReadAllText(game.ConfigPath);
            // 34 counts every line holding " = " outside ## descriptions, which is one per bound
            // entry as Save writes them; section headers never contain " = ".
            Assert.Equal(34, config.Split('\n').Count(line => !line.StartsWith('#') && line.Contains(" = ")));
            Assert.Contains("[Megid]\n\n## set Slashing Damage\nSlash = 45\n", config);
            // The Beatrick section carries the GarnevikMs weapon's settings, as the Blunt 14 and
            // Boar 0.05 drop checks further down confirm.
            Assert.Contains("[Beatrick]\n\n## set Blunt Damage\nBlunt = 12\n\n## Set the chance of the drop to happen (0.01 for lowest chance, 1 for highest chance)\nDropChance 1MAX - 0 MIN = 0.05\n\n## Put the ID of the monster who drops it here\nWho Drops it = Boar\n", config);
            Assert.Contains("WeaponDrops = True\n", config);

            // Editing the saved file between runs shows that Bind keeps a value already in the
            // file: the second run applies 50 and writes 50 back rather than the default 45.
            game.WriteConfig(config.Replace("Slash = 45", "Slash = 50"));
            Assert.Contains("Megid prefab: slash 50,", game.Run());
            Assert.Contains("[Megid]\n\n## set Slashing Damage\nSlash = 50\n", File.ReadAllText(game.ConfigPath));
        }

        [Fact]
        public void ModSwitchOff_RegistersNothingAndLogsNoGreeting()
        {
            using var game = new Game();
            game.WriteConfig("[_Enable or Disable the Mod]\nEnable = false\n");
            string output = game.Run();
            Assert.DoesNotContain(Greeting, output);
            // The example returns right after the registered list when no item was registered, so
            // ending there proves no world was loaded.
            Assert.EndsWith("== registered\n", output);
        }

        [Fact]
        public void Content_TenForgeWeaponsAndTheEffectPrefabs()
        {
            using var game = new Game();
            string registered = Game.Part(game.Run(), "registered");
            foreach (var weapon in Weapons)
                Assert.Contains($"item {weapon}: forge level 1, Wood 200 (+20), Stone 200 (+20), Bronze 20 (+15)\n", registered);
            Assert.Equal(10, registered.Split('\n').Count(line => line.StartsWith("item ")));
            foreach (var prefab in new[] { "fx_musou_hit", "fx_Partizan_hit", "fx_Partzan_aoe", "sfx_chikaboom", "vfx_HitChikaboomsparks", "Visions" })
                Assert.Contains($"prefab {prefab}\n", registered);
        }

        [Fact]
        public void RecipeSwitchOff_EachWeaponNeedsSwordCheat()
        {
            using var game = new Game();
            game.WriteConfig("[_General.Toggles]\nWant Recipes? = false\n");
            string registered = Game.Part(game.Run(), "registered");
            // With recipes off each weapon must need 99 SwordCheat, while Stone and Bronze drop to
            // 0 but keep their per-level amounts.
            foreach (var weapon in Weapons)
                Assert.Contains($"item {weapon}: forge level 1, SwordCheat 99 (+0), Stone 0 (+20), Bronze 0 (+15)\n", registered);
        }

        [Fact]
        public void HenriksVision_IsRegisteredWithIconMessagesTooltipAndStartEffect()
        {
            using var game = new Game();
            Assert.Contains("status effect Henriks Vision: icon item_HenriksTestSword, start \"Garnevik grants you hes Vision\", stop \"Henriks Vision Has Ended\", "
                + "tooltip \"Garnevik learned to handle fire... after watching hes servers burn\", start effect Visions\n", game.Run());
        }

        [Fact]
        public void Damages_ComeFromEachSectionOnceThePlayerExists()
        {
            using var game = new Game();
            game.WriteConfig("[Partizan]\nPierce = 33\n[Beatrick]\nBlunt = 14\n");
            string output = game.Run();
            // Before the local player spawns the prefab shows all zeros, so damages are expected
            // to apply only once the player exists.
            Assert.Contains("Megid prefab: slash 0, pierce 0, blunt 0, fire 0, equip none\n", Game.Part(output, "world loaded, no local player"));
            string spawned = Game.Part(output, "local player spawned, connected");
            // The test expects slash -1 for this sword, taken as printed, with fire 5 and the
            // Henriks Vision equip effect.
            Assert.Contains("HenriksTestSword prefab: slash -1, pierce 0, blunt 0, fire 5, equip Henriks Vision\n", spawned);
            Assert.Contains("Megid prefab: slash 45, pierce 0, blunt 0, fire 0, equip none\n", spawned);
            Assert.Contains("Partizan prefab: slash 0, pierce 33, blunt 0, fire 0, equip none\n", spawned);
            Assert.Contains("GarnevikMs prefab: slash 0, pierce 0, blunt 14, fire 0, equip none\n", spawned);
            // The world copy and the carried sword take the section values too, while Wood, which
            // is no plugin item, stays at zero.
            Assert.Contains("Megid(Clone) world: slash 45, pierce 0, blunt 0, fire 0, equip none\n", spawned);
            Assert.Contains("HenriksTestSword inventory: slash -1, pierce 0, blunt 0, fire 5, equip Henriks Vision\n", spawned);
            Assert.Contains("Wood inventory: slash 0, pierce 0, blunt 0, fire 0, equip none\n", spawned);
        }

        [Fact]
        public void Drops_EachWeaponJoinsItsMonster_OnceHoweverOftenAWorldLoads()
        {
            using var game = new Game();
            string output = game.Run("world");
            // After a second world load each monster's full list must match exactly, so a reload
            // that added a weapon again would print it twice and fail.
            Assert.Contains("Eikthyr drops: HenriksTestSword chance 0.01 amount 1-1, Musou_Isshin chance 0.01 amount 1-1\n", Game.Part(output, "world"));
            Assert.Contains("Eikthyr drops: HenriksTestSword chance 0.01 amount 1-1, Musou_Isshin chance 0.01 amount 1-1\n", output);
            Assert.Contains("Bonemass drops: ScuffedSword chance 0.01 amount 1-1, Megid chance 0.01 amount 1-1, Partizan chance 0.01 amount 1-1\n", output);
            Assert.Contains("Dragon drops: SkywardBlade chance 0.01 amount 1-1, JadeCutter chance 0.01 amount 1-1\n", output);
            Assert.Contains("gd_king drops: DarkSword chance 0.01 amount 1-1, TheFlute chance 0.01 amount 1-1\n", output);
            Assert.Contains("Boar drops: GarnevikMs chance 0.05 amount 1-1\n", output);
        }

        [Fact]
        public void Drops_AMonsterThatNoPrefabHasIsSkipped_AndTheSwitchOffAddsNone()
        {
            using var game = new Game();
            // Megid's monster is set to one no prefab has, so Megid leaves Bonemass and its 0.5
            // chance never shows; Partizan moves from Bonemass to Boar, ahead of GarnevikMs.
            game.WriteConfig("[Megid]\nWho Drops it = Nobody\nDropChance 1MAX - 0 MIN = 0.5\n[Partizan]\nWho Drops it = Boar\n");
            string output = game.Run();
            Assert.Contains("Bonemass drops: ScuffedSword chance 0.01 amount 1-1\n", output);
            Assert.Contains("Boar drops: Partizan chance 0.01 amount 1-1, GarnevikMs chance 0.05 amount 1-1\n", output);

            using var off = new Game();
            off.WriteConfig("[_General.Toggles]\nWeaponDrops = false\n");
            // With WeaponDrops off Boar's list prints empty, the trailing space coming from the
            // "drops: " prefix.
            Assert.Contains("Boar drops: \n", off.Run());
        }

        [Fact]
        public void LiveChange_IsSavedAndAppliedByTheWatcher_AsIsAnEditOfTheFile()
        {
            using var game = new Game();
            // Two set steps and one edit in one run; each part is checked for the value applied
            // before the next step, and the file must keep the set values.
            string output = game.Run("set", "Megid", "Slash", "60", "set", "Henriks Sword", "Slash", "61", "edit", "Partizan", "Pierce", "62");
            Assert.Contains("Partizan prefab: slash 0, pierce 62,", Game.Part(output, "edit Partizan Pierce 62"));
            string megid = Game.Part(output, "set Megid Slash 60");
            Assert.Contains("Megid prefab: slash 60,", megid);
            Assert.Contains("Megid(Clone) world: slash 60,", megid);
            // The Henriks Sword section carries the settings of the HenriksTestSword weapon.
            Assert.Contains("HenriksTestSword inventory: slash 61,", Game.Part(output, "set Henriks Sword Slash 61"));
            string config = File.ReadAllText(game.ConfigPath);
            Assert.Contains("[Megid]\n\n## set Slashing Damage\nSlash = 60\n", config);
            Assert.Contains("[Henriks Sword]\n\n## set Slashing Damage\nSlash = 61\n", config);
        }

        [Fact]
        public void ServerSync_AppliesWithoutSaving_AndAdminChangesAreLogged()
        {
            using var game = new Game();
            string output = game.Run("sync", "Megid", "Slash", "70", "admin", "on", "admin", "off");
            // The initial sync runs in the example before the spawn heading, so its log line must
            // come directly before that heading.
            Assert.Contains("[Message:    Jotunn] Initial Config sync event received for SyveVio\n== local player spawned", output);
            string sync = Game.Part(output, "sync Megid Slash 70");
            Assert.Contains("[Message:    Jotunn] Config sync event received for SyveVio\n", sync);
            Assert.Contains("Megid prefab: slash 70,", sync);
            Assert.Contains("Megid(Clone) world: slash 70,", sync);
            // The file keeps the default 45: the synced 70 is applied in memory without saving.
            Assert.Contains("[Megid]\n\n## set Slashing Damage\nSlash = 45\n", File.ReadAllText(game.ConfigPath));
            // Each admin step must produce its own log line within its part of the output.
            Assert.Contains("SyveVio: You're admin now\n", Game.Part(output, "admin on"));
            Assert.Contains("SyveVio: Downvoted, boy\n", Game.Part(output, "admin off"));
        }
    }
}
