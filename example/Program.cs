// Plays BepInEx's and the game's part for SyveVio on the stand-ins in stubs/.
// dotnet run --project example -- <game folder> [set|edit|sync SECTION KEY VALUE | admin on|off | world]...
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BepInEx;
using Jotunn.Managers;
using UnityEngine;

// args[0] is required. It must be set before the plugins are made below, as BaseUnityPlugin's
// constructor builds the config path from it.
Paths.GameRootPath = Path.GetFullPath(args[0]);
// The monsters that weapons can join as drops. Each needs a CharacterDrop, since Drops() reads its
// m_drops with no null check.
foreach (var monster in new[] { "Eikthyr", "Bonemass", "Dragon", "gd_king", "Boar" })
{
    var prefab = new GameObject(monster);
    prefab.AddComponent<CharacterDrop>();
    ZNetScene.instance.m_prefabs.Add(prefab);
}

// BepInEx: each [BepInPlugin] type of SyveVio.dll on a GameObject of its own.
var plugins = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "SyveVio.dll")).GetTypes()
    .Where(type => type.GetCustomAttribute<BepInPlugin>() != null)
    .Select(type => (BaseUnityPlugin)new GameObject(type.Name).AddComponent(type)).ToList();

Console.WriteLine("== registered");
foreach (var item in ItemManager.Instance.Items)
    Console.WriteLine($"item {item.ItemPrefab.name}: {item.Recipe.CraftingStation} level {item.Recipe.MinStationLevel}, "
        + string.Join(", ", item.Recipe.Requirements.Select(r => $"{r.Item} {r.Amount} (+{r.AmountPerLevel})")));
foreach (var prefab in PrefabManager.Instance.Prefabs.Keys)
    Console.WriteLine($"prefab {prefab}");
foreach (var effect in ItemManager.Instance.StatusEffects.Select(e => e.StatusEffect))
    Console.WriteLine($"status effect {effect.name}: icon {effect.m_icon?.name}, start \"{effect.m_startMessage}\", stop \"{effect.m_stopMessage}\", "
        + $"tooltip \"{effect.m_tooltip}\", start effect {string.Join(", ", effect.m_startEffects.m_effectPrefabs.Select(e => e.m_prefab.name))}");
// With nothing registered, as when the mod switch is off, the run ends here, right after the first
// heading.
if (ItemManager.Instance.Items.Count == 0) return;

// The game: a world loads, a frame passes with no local player, then the player spawns.
PrefabManager.InvokeOnPrefabsRegistered();
// One frame before the player exists; the tests expect the weapons' damages to be still zero at
// this point.
MonoBehaviour.RunFrame(0.5f);
Console.WriteLine("== world loaded, no local player");
Console.Write(Weapons());

Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
var carried = PrefabManager.Instance.GetPrefab("HenriksTestSword");
Player.m_localPlayer.GetInventory().GetAllItems().Add(new ItemDrop.ItemData { m_dropPrefab = carried });
Player.m_localPlayer.GetInventory().GetAllItems().Add(new ItemDrop.ItemData { m_dropPrefab = new GameObject("Wood") });
ItemDrop.m_instances.Add(new GameObject("Megid(Clone)").AddComponent<ItemDrop>());
// Frames run until no coroutine is left; one that never finishes would keep this loop going.
while (MonoBehaviour.RunFrame(0.5f)) { }
var config = plugins[0].Config;
// No values: this only stands for the first, initial sync after connecting.
SynchronizationManager.Instance.ReceiveConfig(config);
Console.WriteLine("== local player spawned, connected");
Console.Write(Weapons());
Console.Write(Drops());

for (int i = 1, count; i < args.Length; i += count)
{
    // Each step is its word plus arguments: world 1, admin 2, set, edit and sync 4. For "set Megid
    // Slash 60 admin on", i goes 1, 5, 7.
    count = args[i] == "world" ? 1 : args[i] == "admin" ? 2 : 4;
    Console.WriteLine("== " + string.Join(" ", args.Skip(i).Take(count)));
    if (args[i] == "world")
    {
        // The player loads into a world again in the same session.
        PrefabManager.InvokeOnPrefabsRegistered();
        while (MonoBehaviour.RunFrame(0.5f)) { }
        Console.Write(Drops());
    }
    else if (args[i] == "admin")
        SynchronizationManager.Instance.ReceiveAdminStatus(args[i + 1] == "on");
    else if (args[i] == "sync")
        SynchronizationManager.Instance.ReceiveConfig(config, (args[i + 1], args[i + 2], args[i + 3]));
    else
    {
        // The configuration manager sets the entry, which saves the file, or a text editor changes the file;
        // the plugin's watcher applies it on a coming frame.
        string before = Weapons();
        if (args[i] == "set")
            config[args[i + 1], args[i + 2]].SetSerializedValue(args[i + 3]);
        else
        {
            string section = "";
            var lines = File.ReadAllLines(config.ConfigFilePath);
            for (int n = 0; n < lines.Length; n++)
            {
                // section holds the whole header line, so only an untrimmed "[SECTION]" matches;
                // the key must be followed by " =", as Save writes it.
                if (lines[n].StartsWith('[')) section = lines[n];
                if (section == $"[{args[i + 1]}]" && lines[n].StartsWith(args[i + 2] + " =")) lines[n] = $"{args[i + 2]} = {args[i + 3]}";
            }
            File.WriteAllLines(config.ConfigFilePath, lines);
        }
        // Waits at most 50 times 100 ms, about 5 s, for the printout to change; a value equal to
        // the old one just waits the time out.
        for (int wait = 0; wait < 50 && Weapons() == before; wait++)
        {
            Thread.Sleep(100);
            MonoBehaviour.RunFrame(0.1f);
        }
    }
    Console.Write(Weapons());
}

// Each weapon's damages and equip effect on its prefab, then on the copies in the world and in the inventory.
static string Weapons() =>
    string.Concat(ItemManager.Instance.Items.Select(item => Damages(item.ItemPrefab.name + " prefab", item.ItemDrop.m_itemData))
        .Concat(ItemDrop.m_instances.Select(drop => Damages(drop.gameObject.name + " world", drop.m_itemData)))
        .Concat((Player.m_localPlayer?.GetInventory().GetAllItems() ?? new()).Select(data => Damages(data.m_dropPrefab.name + " inventory", data))));

static string Drops() =>
    string.Concat(ZNetScene.instance.m_prefabs.Select(monster => $"{monster.name} drops: " + string.Join(", ", monster.GetComponent<CharacterDrop>().m_drops
        .Select(d => $"{d.m_prefab.name} chance {d.m_chance} amount {d.m_amountMin}-{d.m_amountMax}")) + "\n"));

static string Damages(string where, ItemDrop.ItemData data)
{
    var d = data.m_shared.m_damages;
    return $"{where}: slash {d.m_slash}, pierce {d.m_pierce}, blunt {d.m_blunt}, fire {d.m_fire}, equip {data.m_shared.m_equipStatusEffect?.name ?? "none"}\n";
}
