// The start: plays BepInEx's and the game's part for SyveVio on the stand-ins in stubs/.
// dotnet run --project example -- <game folder> [set SECTION KEY VALUE | sync SECTION KEY VALUE | admin on|off]...
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using BepInEx;
using Jotunn.Managers;
using UnityEngine;

Paths.GameRootPath = Path.GetFullPath(args[0]);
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
if (ItemManager.Instance.Items.Count == 0) return;

// The game: a world loads, a frame passes with no local player, then the player spawns.
PrefabManager.InvokeOnPrefabsRegistered();
MonoBehaviour.RunFrame(0.5f);
Console.WriteLine("== world loaded, no local player");
Console.Write(Weapons());

Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
var carried = PrefabManager.Instance.GetPrefab("HenriksTestSword");
Player.m_localPlayer.GetInventory().GetAllItems().Add(new ItemDrop.ItemData { m_dropPrefab = carried });
Player.m_localPlayer.GetInventory().GetAllItems().Add(new ItemDrop.ItemData { m_dropPrefab = new GameObject("Wood") });
ItemDrop.m_instances.Add(new GameObject("Megid(Clone)").AddComponent<ItemDrop>());
while (MonoBehaviour.RunFrame(0.5f)) { }
var config = plugins[0].Config;
SynchronizationManager.Instance.ReceiveConfig(config);
Console.WriteLine("== local player spawned, connected");
Console.Write(Weapons());
foreach (var monster in ZNetScene.instance.m_prefabs)
    Console.WriteLine($"{monster.name} drops: " + string.Join(", ", monster.GetComponent<CharacterDrop>().m_drops
        .Select(d => $"{d.m_prefab.name} chance {d.m_chance} amount {d.m_amountMin}-{d.m_amountMax}")));

for (int i = 1; i < args.Length; i += args[i] == "admin" ? 2 : 4)
{
    Console.WriteLine("== " + string.Join(" ", args.Skip(i).Take(args[i] == "admin" ? 2 : 4)));
    if (args[i] == "admin")
        SynchronizationManager.Instance.ReceiveAdminStatus(args[i + 1] == "on");
    else if (args[i] == "sync")
        SynchronizationManager.Instance.ReceiveConfig(config, (args[i + 1], args[i + 2], args[i + 3]));
    else
    {
        // The configuration manager sets the entry, which saves the file; the plugin's watcher applies it.
        string before = Weapons();
        config[args[i + 1], args[i + 2]].SetSerializedValue(args[i + 3]);
        for (int wait = 0; wait < 50 && Weapons() == before; wait++) Thread.Sleep(100);
        Thread.Sleep(100);
    }
    Console.Write(Weapons());
}

// Each weapon's damages and equip effect on its prefab, then on the copies in the world and in the inventory.
static string Weapons() =>
    string.Concat(ItemManager.Instance.Items.Select(item => Damages(item.ItemPrefab.name + " prefab", item.ItemDrop.m_itemData))
        .Concat(ItemDrop.m_instances.Select(drop => Damages(drop.gameObject.name + " world", drop.m_itemData)))
        .Concat((Player.m_localPlayer?.GetInventory().GetAllItems() ?? new()).Select(data => Damages(data.m_dropPrefab.name + " inventory", data))));

static string Damages(string where, ItemDrop.ItemData data)
{
    var d = data.m_shared.m_damages;
    return $"{where}: slash {d.m_slash}, pierce {d.m_pierce}, blunt {d.m_blunt}, fire {d.m_fire}, equip {data.m_shared.m_equipStatusEffect?.name ?? "none"}\n";
}
