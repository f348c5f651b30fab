/*
 * Builds a Valheim plugin on BepInEx and Jotunn that loads weapon prefabs, hit-effect prefabs and
 * one status effect from an embedded asset bundle, registers the weapons as forge recipes, and
 * then writes configured damage values and monster drops onto them. Awake binds every config entry
 * first. Only when the Enable toggle is on does it load the bundle, build the status effect and
 * items, start a file watcher, release the bundle and apply Harmony patches. Damages and drops are
 * applied later by a coroutine once a local player exists. After that, SetupDamages runs again
 * whenever the config file changes on disk or a non-initial server sync arrives, so edited damage
 * values reach prefabs, world items and the player's inventory without a restart.
 */
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;
using static BepInEx.BepInDependency;

namespace SyveVio {
    /// <summary>
    /// With EveryoneMustHaveMod and Minor strictness, Jotunn requires every peer to run this mod
    /// with matching major and minor parts of PluginVersion, so changing those parts affects who
    /// can connect.
    /// </summary>
    [BepInPlugin(PluginGUID, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid, DependencyFlags.HardDependency)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    class SyveVio : BaseUnityPlugin
    {
        public const string PluginGUID = "com.jotunn.SyveVio";
        public const string PluginName = "SyveVio";
        public const string PluginVersion = "0.0.6";

        /// <summary>
        /// GUID plus ".cfg" is the file name BepInEx gives this plugin's Config, so the watcher and
        /// the path check below react to edits of that exact file.
        /// </summary>
        static string ConfigFileName = PluginGUID + ".cfg";
        static string ConfigFileFullPath = Path.Combine(BepInEx.Paths.ConfigPath, ConfigFileName);
        /// <summary>
        /// Usable only inside Awake, between LoadAssetBundle and UnloadAssetBundle; after
        /// Unload(false) the assets already loaded stay alive but the bundle can load no new ones.
        /// </summary>
        private AssetBundle hweps;
        public static CustomRPC UselessRPC;
        /// <summary>
        /// Each damage entry feeds one prefab key in SetupDamages; PartizanPierce is written as
        /// pierce damage, BeatrickBlunt as blunt damage on the GarnevikMs prefab, and the rest as
        /// slash damage.
        /// </summary>
        public ConfigEntry<float> HenriksSwordSlash;
        public ConfigEntry<float> ScuffedSwordSlash;
        public ConfigEntry<float> MegidSlash;
        public ConfigEntry<float> MusouIsshinSlash;
        public ConfigEntry<float> PartizanPierce;
        public ConfigEntry<float> SkywardBladeSlash;
        public ConfigEntry<float> DarkSwordSlash;
        public ConfigEntry<float> JadeCutterSlash;
        public ConfigEntry<float> TheFluteSlash;
        public ConfigEntry<float> BeatrickBlunt;
        /// <summary>
        /// Holds a monster prefab name that SetupDrops looks up through PrefabManager; a name that
        /// finds no prefab means that weapon gets no drop.
        /// </summary>
        public ConfigEntry<string> HenriksSwordDropFrom;
        public ConfigEntry<string> ScuffedSwordDropFrom;
        public ConfigEntry<string> MegidDropFrom;
        public ConfigEntry<string> MusouIsshinDropFrom;
        public ConfigEntry<string> PartizanDropFrom;
        public ConfigEntry<string> SkywardBladeDropFrom;
        public ConfigEntry<string> DarkSwordDropFrom;
        public ConfigEntry<string> JadeCutterDropFrom;
        public ConfigEntry<string> TheFluteDropFrom;
        public ConfigEntry<string> GarnevikMsDropFrom;
        /// <summary>
        /// Passed unchanged as the CharacterDrop chance for the matching weapon; the bound defaults
        /// are 0.01, or 0.05 for GarnevikMs.
        /// </summary>
        public ConfigEntry<float> HenriksSwordDropChance;
        public ConfigEntry<float> ScuffedSwordDropChance;
        public ConfigEntry<float> MegidDropChance;
        public ConfigEntry<float> MusouIsshinDropChance;
        public ConfigEntry<float> PartizanDropChance;
        public ConfigEntry<float> SkywardBladeDropChance;
        public ConfigEntry<float> DarkSwordDropChance;
        public ConfigEntry<float> JadeCutterDropChance;
        public ConfigEntry<float> TheFluteDropChance;
        public ConfigEntry<float> GarnevikMsDropChance;
        private ConfigEntry<string> configGreeting;
        /// <summary>
        /// Read only when the player-polling coroutine finishes; the reload path in Update and the
        /// sync handler call SetupDamages alone, so drop settings do not change mid-session.
        /// </summary>
        private ConfigEntry<bool> WantDrop;
        /// <summary>
        /// Read by AddItem during Awake only, so it picks between the two recipe costs at startup
        /// and never removes an item.
        /// </summary>
        private ConfigEntry<bool> WantRecipes;
        /// <summary>
        /// Checked once in Awake; the sync handlers bound in configsetup still run when it is
        /// false, but SetupDamages then finds no weapon prefabs and changes nothing.
        /// </summary>
        public ConfigEntry<bool> ModEnable;
        /// <summary>
        /// Created in AddStatusEffects and read by SetupDamages when it equips HenriksTestSword, so
        /// SetupDamages relies on AddStatusEffects having run first.
        /// </summary>
        public CustomStatusEffect HenriksEffect;
        private FileSystemWatcher watcher;
        /// <summary>
        /// Volatile because the watcher sets it on its own thread while Update reads and clears it
        /// on the game's thread.
        /// </summary>
        private volatile bool configFileChanged;
        

        void Awake()
        {
            // Bindings must exist before ModEnable, WantRecipes and the damage values are read
            // below and in the later callbacks.
            configsetup();
            if (ModEnable.Value){
            // Loading comes first and unloading comes after AddStatusEffects and AddRecipes,
            // because both of those read assets from hweps.
            LoadAssetBundle();
            AddStatusEffects();
            AddRecipes();
            SetupWatcher();
            UnloadAssetBundle();
            new Harmony(PluginGUID).PatchAll();
            // Each time Jotunn raises this event, a new coroutine starts waiting for the local
            // player before damages and drops are written.
            PrefabManager.OnPrefabsRegistered += () => StartCoroutine(CheckLocalPlayer());
            Logger.LogInfo(configGreeting.Value);
            }
        }

        /// <summary>
        /// Polls once a second until Player.m_localPlayer exists, then applies damages and, if
        /// WantDrop is on, drops, and ends; with no player it keeps polling indefinitely.
        /// </summary>
        private IEnumerator CheckLocalPlayer()
        {
          
            while (true)
            {
                // Unity's bool conversion treats a destroyed player object as false as well as a
                // null one.
                if (Player.m_localPlayer)
                {
                    SetupDamages();
                    if(WantDrop.Value){SetupDrops();}
                   
                    yield break;
                }
                yield return new WaitForSeconds(1.0f);
            }
        }

        private void SetupWatcher()
        {
            // The filter is the file name alone, so only changes to this plugin's config file in
            // the BepInEx config folder raise events.
            watcher = new FileSystemWatcher(Paths.ConfigPath, ConfigFileName);
            watcher.Changed += new FileSystemEventHandler(OnConfigFileChanged);
            watcher.EnableRaisingEvents = true;
        }

        private void OnConfigFileChanged(object source, FileSystemEventArgs e)
        {
            // Only flags the change here; config reloads and prefab edits are left to Update on
            // the game's thread.
            if (e.FullPath == ConfigFileFullPath)
            {
                configFileChanged = true;
            }
        }

        // The watcher raises its events on a thread of its own; the change is read and applied on the game's thread.
        private void Update()
        {
            if (configFileChanged)
            {
                // Clearing before the reload means a write that lands during Config.Reload sets
                // the flag again and gets its own pass on a later frame.
                configFileChanged = false;
                Config.Reload();
                // Damages are written only while a player exists, since SetupDamages also edits
                // that player's inventory; drop tables are not rebuilt here.
                if (Player.m_localPlayer)
                {
                    SetupDamages();
                }
            }
        }

        private void LoadAssetBundle(){
            // Logs every embedded resource name, which shows whether the bundle resource below is
            // actually embedded under that name.
            Jotunn.Logger.LogInfo("Embedded resources: " + string.Join(",", typeof(SyveVio).Assembly.GetManifestResourceNames()));
            hweps = AssetUtils.LoadAssetBundleFromResources("henrikstestsword", typeof(SyveVio).Assembly);
        }

        private void UnloadAssetBundle() {
            hweps.Unload(false);
        }

        /// <summary>
        /// Builds a table from weapon prefab name to configured damage, then writes each value in
        /// three places: the registered prefab, every ItemDrop in ItemDrop.m_instances whose object
        /// name contains the key, and every inventory item whose drop prefab name contains the key.
        /// Items already in the world or in the bag are updated along with the prefab. A key whose
        /// prefab is not registered is skipped entirely.
        /// </summary>
        public void SetupDamages()
        {
            
            Dictionary<string, float> weaponDamage = new Dictionary<string, float>();
            weaponDamage["HenriksTestSword"] =  HenriksSwordSlash.Value;
            weaponDamage["ScuffedSword"] =  ScuffedSwordSlash.Value;
            weaponDamage["Megid"] = MegidSlash.Value;
            weaponDamage["Musou_Isshin"] = MusouIsshinSlash.Value;
            weaponDamage["Partizan"] = PartizanPierce.Value;
            weaponDamage["SkywardBlade"] = SkywardBladeSlash.Value;
            weaponDamage["DarkSword"] = DarkSwordSlash.Value;
            weaponDamage["JadeCutter"] = JadeCutterSlash.Value;
            weaponDamage["TheFlute"] = TheFluteSlash.Value;
            weaponDamage["GarnevikMs"] = BeatrickBlunt.Value;
            
            foreach (KeyValuePair<string, float> kvp in weaponDamage)
            {
                GameObject weapon = PrefabManager.Instance.GetPrefab(kvp.Key);
                if (weapon != null)
                {
                    // GarnevikMs takes blunt and Partizan takes pierce; every other key takes
                    // slash, and HenriksTestSword also gets the Henriks status effect on equip and
                    // a fixed 5 fire damage that no config entry controls.
                    switch(kvp.Key)
                    {
                        case "GarnevikMs":
                            weapon.GetComponent<ItemDrop>().m_itemData.m_shared
                            .m_damages.m_blunt = kvp.Value;
                            break;

                        case "Partizan":
                            weapon.GetComponent<ItemDrop>().m_itemData.m_shared
                            .m_damages.m_pierce = kvp.Value;
                            break;
                        default:
                            weapon.GetComponent<ItemDrop>().m_itemData.m_shared
                            .m_damages.m_slash = kvp.Value;
                            if(kvp.Key == "HenriksTestSword")
                            {
                                weapon.GetComponent<ItemDrop>().m_itemData.m_shared
                                .m_equipStatusEffect = HenriksEffect.StatusEffect;

                                weapon.GetComponent<ItemDrop>().m_itemData.m_shared
                                .m_damages.m_fire = 5f;
                            }
                            break;
                    }
                    // Matching is by substring, so a spawned copy named "Megid(Clone)" matches the
                    // key "Megid", as would any other object whose name contains it.
                    foreach (ItemDrop item in ItemDrop.m_instances)
                    {
                        if (item.gameObject.name.Contains(kvp.Key))
                        {
                            switch(kvp.Key)
                            {
                            case "GarnevikMs":
                                item.m_itemData.m_shared
                                .m_damages.m_blunt = kvp.Value;
                                break;

                            case "Partizan":
                                item.m_itemData.m_shared
                                .m_damages.m_pierce = kvp.Value;
                                break;
                            default:
                                item.m_itemData.m_shared
                                .m_damages.m_slash = kvp.Value;
                                if(kvp.Key == "HenriksTestSword")
                                {
                                     
                                    item.m_itemData.m_shared
                                .m_equipStatusEffect = HenriksEffect.StatusEffect;
                                    item.m_itemData.m_shared
                                    .m_damages.m_fire = 5f;
                                }
                                break;
                            }
                        }
                    }
                    
                }

                // Re-checks the player because SetupDamages is also called from the sync handler,
                // which does not wait for a player to exist.
                if (weapon != null && Player.m_localPlayer)
                {
                    List<ItemDrop.ItemData> items = Player.m_localPlayer.GetInventory().GetAllItems();
                    foreach (ItemDrop.ItemData item in items)
                    {
                        // m_dropPrefab names the source prefab, so an item from the Partizan
                        // prefab matches "Partizan" and gets pierce damage.
                        if (item.m_dropPrefab.name.Contains(kvp.Key))
                        {
                            if(kvp.Key ==  "GarnevikMs")
                             {
                           item.m_shared.m_damages.m_blunt = kvp.Value; 
                            }
                            else if(kvp.Key ==  "Partizan")
                            {
                                 item.m_shared.m_damages.m_pierce = kvp.Value;

                            }
                            else
                            {
                            item.m_shared.m_damages.m_slash = kvp.Value;
                                
                                if(kvp.Key == "HenriksTestSword")
                                {
                                    item.m_shared.m_equipStatusEffect = HenriksEffect.StatusEffect;
                                    
                                    item.m_shared.m_damages.m_fire = 5f;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Pairs each weapon prefab name with its configured monster and chance, and for each pair
        /// where both prefabs resolve it replaces that weapon's entry in the monster's
        /// CharacterDrop list with a single new one.
        /// </summary>
        public void SetupDrops()
        {
            Dictionary<string, KeyValuePair<string, float>> weaponDrops = new Dictionary<string, KeyValuePair<string, float>>{
                {"HenriksTestSword", new KeyValuePair<string, float>(HenriksSwordDropFrom.Value, HenriksSwordDropChance.Value)},
                {"ScuffedSword", new KeyValuePair<string, float>(ScuffedSwordDropFrom.Value, ScuffedSwordDropChance.Value)},
                {"Megid", new KeyValuePair<string, float>(MegidDropFrom.Value, MegidDropChance.Value)},
                {"Musou_Isshin", new KeyValuePair<string, float>(MusouIsshinDropFrom.Value, MusouIsshinDropChance.Value)},
                {"Partizan", new KeyValuePair<string, float>(PartizanDropFrom.Value, PartizanDropChance.Value)},
                {"SkywardBlade", new KeyValuePair<string, float>(SkywardBladeDropFrom.Value, SkywardBladeDropChance.Value)},
                {"DarkSword", new KeyValuePair<string, float>(DarkSwordDropFrom.Value, DarkSwordDropChance.Value)},
                {"JadeCutter", new KeyValuePair<string, float>(JadeCutterDropFrom.Value, JadeCutterDropChance.Value)},
                {"TheFlute", new KeyValuePair<string, float>(TheFluteDropFrom.Value, TheFluteDropChance.Value)},
                {"GarnevikMs", new KeyValuePair<string, float>(GarnevikMsDropFrom.Value, GarnevikMsDropChance.Value)}
            };
            // Iterates over a copied key list while the lambda indexes back into the dictionary
            // for the monster and chance.
            weaponDrops.Keys.ToList().ForEach(weaponName =>
            {
                string monster = weaponDrops[weaponName].Key;
                float chance = weaponDrops[weaponName].Value;
                var weapon = PrefabManager.Instance.GetPrefab(weaponName);
                var monsterPrefab = PrefabManager.Instance.GetPrefab(monster);
                if (weapon != null && monsterPrefab != null)
                {
                    Logger.LogInfo(weaponName);
                    Logger.LogInfo(chance.ToString() + "  Drops From: " + monster);
                    
                    // Removing first keeps repeated calls from stacking entries: running
                    // SetupDrops twice leaves Bonemass with one Megid drop, not two. Only the
                    // monster configured now is cleaned; a monster named before keeps its entry
                    // for the session.
                    monsterPrefab.GetComponent<CharacterDrop>().m_drops.RemoveAll(drop => drop.m_prefab == weapon);
                    // Adds exactly one weapon per successful roll at the configured chance, with
                    // amount 1 to 1, not scaled by monster level and not one per player.
                    monsterPrefab.GetComponent<CharacterDrop>().m_drops.Add(new CharacterDrop.Drop()
                        {
                            m_prefab = weapon,
                            m_chance = chance,
                            m_amountMin = 1,
                            m_amountMax = 1,
                            m_onePerPlayer = false,
                            m_levelMultiplier = false
                        });
                }
                
            });
            
            
        }
        /// <summary>
        /// Binds the monster and chance entries in the same per-weapon sections as the damage
        /// entries; IsAdminOnly marks them for Jotunn's server sync so only admins can change them.
        /// Every default is Eikthyr, Bonemass, Dragon, gd_king or Boar at 0.01, except Beatrick at
        /// 0.05 from Boar.
        /// </summary>
        private void weapondropssetup(){
        HenriksSwordDropChance = Config.Bind("Henriks Sword", "DropChance 1MAX - 0 MIN", 0.01f, new ConfigDescription("Set the chance of the drop to happen (0.01 for lowest chance, 1 for highest chance)", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            HenriksSwordDropFrom = Config.Bind<string>("Henriks Sword", "Who Drops it", "Eikthyr", new ConfigDescription("Put the ID of the monster who drops it here", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            ScuffedSwordDropChance = Config.Bind("Scuffed Sword", "DropChance 1MAX - 0 MIN", 0.01f, new ConfigDescription("Set the chance of the drop to happen (0.01 for lowest chance, 1 for highest chance)", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            ScuffedSwordDropFrom = Config.Bind<string>("Scuffed Sword", "Who Drops it", "Bonemass", new ConfigDescription("Put the ID of the monster who drops it here", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            MegidDropChance = Config.Bind("Megid", "DropChance 1MAX - 0 MIN", 0.01f, new ConfigDescription("Set the chance of the drop to happen (0.01 for lowest chance, 1 for highest chance)", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            MegidDropFrom = Config.Bind<string>("Megid", "Who Drops it", "Bonemass", new ConfigDescription("Put the ID of the monster who drops it here", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            MusouIsshinDropChance = Config.Bind("Musou Isshin", "DropChance 1MAX - 0 MIN", 0.01f, new ConfigDescription("Set the chance of the drop to happen (0.01 for lowest chance, 1 for highest chance)", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            MusouIsshinDropFrom = Config.Bind<string>("Musou Isshin", "Who Drops it", "Eikthyr", new ConfigDescription("Put the ID of the monster who drops it here", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            PartizanDropChance = Config.Bind("Partizan", "DropChance 1MAX - 0 MIN", 0.01f, new ConfigDescription("Set the chance of the drop to happen (0.01 for lowest chance, 1 for highest chance)", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            PartizanDropFrom = Config.Bind<string>("Partizan", "Who Drops it", "Bonemass", new ConfigDescription("Put the ID of the monster who drops it here", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            SkywardBladeDropChance = Config.Bind("Skyward Blade", "DropChance 1MAX - 0 MIN", 0.01f, new ConfigDescription("Set the chance of the drop to happen (0.01 for lowest chance, 1 for highest chance)", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            SkywardBladeDropFrom = Config.Bind<string>("Skyward Blade", "Who Drops it", "Dragon", new ConfigDescription("Put the ID of the monster who drops it here", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            DarkSwordDropChance = Config.Bind("The Black Sword", "DropChance 1MAX - 0 MIN", 0.01f, new ConfigDescription("Set the chance of the drop to happen (0.01 for lowest chance, 1 for highest chance)", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            DarkSwordDropFrom = Config.Bind<string>("The Black Sword", "Who Drops it", "gd_king", new ConfigDescription("Put the ID of the monster who drops it here", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            JadeCutterDropChance = Config.Bind("Primordial Jade Cutter", "DropChance 1MAX - 0 MIN", 0.01f, new ConfigDescription("Set the chance of the drop to happen (0.01 for lowest chance, 1 for highest chance)", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            JadeCutterDropFrom = Config.Bind<string>("Primordial Jade Cutter", "Who Drops it", "Dragon", new ConfigDescription("Put the ID of the monster who drops it here", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            TheFluteDropChance = Config.Bind("The Flute", "DropChance 1MAX - 0 MIN", 0.01f, new ConfigDescription("Set the chance of the drop to happen (0.01 for lowest chance, 1 for highest chance)", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            TheFluteDropFrom = Config.Bind<string>("The Flute", "Who Drops it", "gd_king", new ConfigDescription("Put the ID of the monster who drops it here", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            GarnevikMsDropChance = Config.Bind("Beatrick", "DropChance 1MAX - 0 MIN", 0.05f, new ConfigDescription("Set the chance of the drop to happen (0.01 for lowest chance, 1 for highest chance)", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
            GarnevikMsDropFrom = Config.Bind<string>("Beatrick", "Who Drops it", "Boar", new ConfigDescription("Put the ID of the monster who drops it here", null, new ConfigurationManagerAttributes { IsAdminOnly = true }));
        
        }
        /// <summary>
        /// Uses the same section names as weapondropssetup, so the "Megid" section, for example,
        /// holds Slash 45 together with that weapon's drop chance and monster.
        /// </summary>
        private void weaponconfigsetup(){
        HenriksSwordSlash = Config.Bind("Henriks Sword", "Slash", -1f,
                new ConfigDescription("set Slashing Damage", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
            ScuffedSwordSlash = Config.Bind("Scuffed Sword", "Slash", 25f,
                new ConfigDescription("set Slashing Damage", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
            MegidSlash = Config.Bind("Megid", "Slash", 45f,
                new ConfigDescription("set Slashing Damage", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
            MusouIsshinSlash = Config.Bind("Musou Isshin", "Slash", 35f,
                new ConfigDescription("set Slashing Damage", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
            PartizanPierce = Config.Bind("Partizan", "Pierce", 30f,
                new ConfigDescription("set Piercing Damage", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
            SkywardBladeSlash = Config.Bind("Skyward Blade", "Slash", 30f,
                new ConfigDescription("set Slashing Damage", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
            DarkSwordSlash = Config.Bind("The Black Sword", "Slash", 40f,
                new ConfigDescription("set Slashing Damage", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
            JadeCutterSlash = Config.Bind("Primordial Jade Cutter", "Slash", 20f,
                new ConfigDescription("set Slashing Damage", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
            TheFluteSlash = Config.Bind("The Flute", "Slash", 20f,
                new ConfigDescription("set Slashing Damage", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
            BeatrickBlunt = Config.Bind("Beatrick", "Blunt", 12f,
                new ConfigDescription("set Blunt Damage", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
        }
        private void configsetup(){

            // Writes every value set at runtime, including those pushed by a server sync, straight
            // back to the config file.
            Config.SaveOnConfigSet = true;
            configGreeting = Config.Bind("_General", "GreetingText", "OOOOOODDDDDDDIIIIIIINNNNNNN!!!!!!!!", "A greeting text to show when the game is launched");
            WantDrop = Config.Bind("_General.Toggles", "WeaponDrops", true,
                new ConfigDescription("Enable Or disable all MonsterDrops", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
            WantRecipes = Config.Bind("_General.Toggles", "Want Recipes?", true,
                new ConfigDescription("Enable Or disable all Recipes, you can still upgrade the Weapon", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));
            // Admin-only like the others, but since it is read only in Awake, a synced value takes
            // effect at the next launch.
            ModEnable = Config.Bind("_Enable or Disable the Mod", "Enable", true, new ConfigDescription("waaaa", null,
                new ConfigurationManagerAttributes { IsAdminOnly = true }));


            // Both helpers bind entries that SetupDamages and SetupDrops read later, so they must
            // run before those callbacks can fire.
            weaponconfigsetup();
            weapondropssetup();
            

            // The first sync only logs, since damages are then written by the player-polling
            // coroutine; each later sync rewrites damages right away so server-pushed values
            // replace local ones.
            SynchronizationManager.OnConfigurationSynchronized += (obj, attr) =>
            {
                if (attr.InitialSynchronization)
                {
                    Jotunn.Logger.LogMessage($"Initial Config sync event received for SyveVio");
                }
                else
                {
                    Jotunn.Logger.LogMessage($"Config sync event received for SyveVio");
                    SetupDamages();
                }
            };


            // Set up a handler for the administrator status change event
            SynchronizationManager.OnAdminStatusChanged += () =>
            {
                // Only logs the new admin state; no setting or item is changed here.
                Jotunn.Logger.LogMessage($"Admin status sync event received, SyveVio: {(SynchronizationManager.Instance.PlayerIsAdmin ? "You're admin now" : "Downvoted, boy")}");
            };
        }
        /// <summary>
        /// Registers the Visions prefab, then builds an SE_Garnevik instance with its name, icon,
        /// centre-screen start and stop messages and tooltip, attaches the Visions prefab as its
        /// start effect, and registers it through ItemManager. It reads assets from hweps, so it
        /// must run before the bundle is unloaded.
        /// </summary>
        public void AddStatusEffects()
        {

            CustomPrefab visionPrefab = new CustomPrefab(hweps.LoadAsset<GameObject>("Assets/_CustomItems/TestSword/Visions.prefab"), true);
            PrefabManager.Instance.AddPrefab(visionPrefab);

            SE_Garnevik Henriks = ScriptableObject.CreateInstance<SE_Garnevik>();
            Henriks.name = "Henriks Vision";
            Henriks.m_name = "Henriks Vision";
            Henriks.m_icon = hweps.LoadAsset<Sprite>("Assets/_CustomItems/TestSword/item_HenriksTestSword.png");
            Henriks.m_startMessageType = MessageHud.MessageType.Center;
            Henriks.m_startMessage = "Garnevik grants you hes Vision";
            Henriks.m_stopMessageType = MessageHud.MessageType.Center;
            Henriks.m_stopMessage = "Henriks Vision Has Ended";
            Henriks.m_tooltip = "Garnevik learned to handle fire... after watching hes servers burn";
            Henriks.m_startEffects.m_effectPrefabs = new EffectList.EffectData[]
            {
                new EffectList.EffectData
                {
                    // Uses the prefab of the CustomPrefab registered above, attached to the
                    // character when the effect starts.
                    m_prefab = visionPrefab.Prefab,
                    m_attach = true,
                    m_enabled = true
                }
            };

            // Stored in HenriksEffect so SetupDamages can put its StatusEffect on
            // HenriksTestSword's equip slot.
            HenriksEffect = new CustomStatusEffect(Henriks, false);
            ItemManager.Instance.AddStatusEffect(HenriksEffect);
        }
        /// <summary>
        /// Registers five hit and effect prefabs, then ten weapon items whose file names match the
        /// keys that SetupDamages and SetupDrops look up through PrefabManager; a renamed prefab
        /// would make those lookups return null and the weapon would be skipped.
        /// </summary>
        private void AddRecipes()
        {
            AddPrefab("Assets/_CustomItems/musou/fx_musou_hit.prefab", true);
            AddPrefab("Assets/_CustomItems/Partizan/fx_Partizan_hit.prefab", true);
            AddPrefab("Assets/_CustomItems/Partizan/fx_Partzan_aoe.prefab", true);
            AddPrefab("Assets/_CustomItems/TestSword/sfx_chikaboom.prefab", true);
            AddPrefab("Assets/_CustomItems/TestSword/vfx_HitChikaboomsparks.prefab", true);
            AddItem("Assets/_CustomItems/TestSword/HenriksTestSword.prefab");
            AddItem("Assets/_CustomItems/MasterSword/ScuffedSword.prefab");
            AddItem("Assets/_CustomItems/Megid/Megid.prefab");
            AddItem("Assets/_CustomItems/musou/Musou_Isshin.prefab");
            AddItem("Assets/_CustomItems/Partizan/Partizan.prefab");
            AddItem("Assets/_CustomItems/skyward_blade/SkywardBlade.prefab");
            AddItem("Assets/_CustomItems/TheDarkSword/DarkSword.prefab");
            AddItem("Assets/_CustomItems/JadeCutter/JadeCutter.prefab");
            AddItem("Assets/_CustomItems/TheFlute/TheFlute.prefab");
            AddItem("Assets/_CustomItems/GarnevikM/GarnevikMs.prefab");
            


        }

        /// <summary>
        /// The flag is passed on as CustomPrefab's second argument; the path must exist in hweps,
        /// and the call must happen before the bundle is unloaded.
        /// </summary>
        private void AddPrefab(string prefabPath, bool persist = true)
        {
            GameObject prefab = hweps.LoadAsset<GameObject>(prefabPath);
            PrefabManager.Instance.AddPrefab(new CustomPrefab(prefab, persist));
        }

        /// <summary>
        /// Registers the weapon as a forge item in both branches, so WantRecipes changes only the
        /// cost, not whether the item exists.
        /// </summary>
        private void AddItem(string itemPath)
        {
            GameObject item = hweps.LoadAsset<GameObject>(itemPath);
            if (WantRecipes.Value){   
            ItemManager.Instance.AddItem(new CustomItem(item, false, new ItemConfig
            {
                Amount = 1,
                CraftingStation = "forge",
                MinStationLevel = 1,
                Requirements = new[]
                {
                    new RequirementConfig 
                    { 
                        // Crafting costs 200 wood, 200 stone and 20 bronze at forge level 1;
                        // Valheim charges the per-level amounts times (quality minus 1) for
                        // upgrades, so upgrading to quality 3 costs 40 wood, 40 stone and 30
                        // bronze.
                        Item = "Wood", 
                        Amount = 200, 
                        AmountPerLevel = 20
                    },
                     new RequirementConfig 
                    { 
                        Item = "Stone", 
                        Amount = 200, 
                        AmountPerLevel = 20
                    },
                    new RequirementConfig 
                    { 
                        Item = "Bronze", 
                        Amount = 20, 
                        AmountPerLevel = 15
                    }
                }
            }));
            }
            else
            {
                ItemManager.Instance.AddItem(new CustomItem(item, false, new ItemConfig
            {
                Amount = 1,
                CraftingStation = "forge",
                MinStationLevel = 1,
                Requirements = new[]
                {
                    new RequirementConfig 
                    { 
                        // Crafting needs 99 SwordCheat with no stone or bronze, while upgrades
                        // need no SwordCheat but 20 stone and 15 bronze per level, which leaves
                        // upgrading open as the toggle's description says.
                        Item = "SwordCheat", 
                        Amount = 99, 
                        AmountPerLevel = 0
                    },
                     new RequirementConfig 
                    { 
                        Item = "Stone", 
                        Amount = 0, 
                        AmountPerLevel = 20
                    },
                    new RequirementConfig 
                    { 
                        Item = "Bronze", 
                        Amount = 0, 
                        AmountPerLevel = 15
                    }
                }
            }));
            }
        }
    }
}
