// Stand-in for Jötunn, the Valheim modding library (Jotunn.dll): the managers, entities, configs and utilities
// that SyveVio calls, and the calls by which the example plays the game and its server.
// Network compatibility is carried only: enforcing it takes a game server, which is not rebuilt.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using Jotunn.Configs;
using Jotunn.Entities;
using UnityEngine;

public class ConfigurationManagerAttributes
{
    public bool? IsAdminOnly;
}

namespace Jotunn
{
    public class Main
    {
        public const string ModGuid = "com.jotunn.jotunn";
    }

    public static class Logger
    {
        private static readonly ManualLogSource source = new ManualLogSource("Jotunn");

        public static void LogInfo(object data) => source.LogInfo(data);

        public static void LogMessage(object data) => source.LogMessage(data);
    }
}

namespace Jotunn.Configs
{
    public class ItemConfig
    {
        public int Amount { get; set; }
        public string CraftingStation { get; set; }
        public int MinStationLevel { get; set; }
        public RequirementConfig[] Requirements { get; set; }
    }

    public class RequirementConfig
    {
        public string Item { get; set; }
        public int Amount { get; set; }
        public int AmountPerLevel { get; set; }
    }
}

namespace Jotunn.Entities
{
    public class CustomRPC { }

    public class CustomPrefab
    {
        public GameObject Prefab { get; }

        /// <summary>
        /// fixReference is ignored here; Jötunn uses it to replace mock references with the game's
        /// own objects.
        /// </summary>
        public CustomPrefab(GameObject prefab, bool fixReference) => Prefab = prefab;
    }

    public class CustomItem
    {
        public GameObject ItemPrefab { get; }
        public ItemDrop ItemDrop { get; }
        public ItemConfig Recipe { get; }

        /// <summary>
        /// fixReference is ignored here too, and the ItemConfig is kept as given rather than being
        /// turned into a recipe as Jötunn does.
        /// </summary>
        public CustomItem(GameObject prefab, bool fixReference, ItemConfig itemConfig)
        {
            ItemPrefab = prefab;
            ItemDrop = prefab.GetComponent<ItemDrop>();
            Recipe = itemConfig;
        }
    }

    public class CustomStatusEffect
    {
        public StatusEffect StatusEffect { get; }

        public CustomStatusEffect(StatusEffect statusEffect, bool fixReference) => StatusEffect = statusEffect;
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel { EveryoneMustHaveMod }

    public enum VersionStrictness { Minor }

    [AttributeUsage(AttributeTargets.Class)]
    public class NetworkCompatibilityAttribute : Attribute
    {
        public CompatibilityLevel EnforceModOnClients { get; }
        public VersionStrictness EnforceSameVersion { get; }

        public NetworkCompatibilityAttribute(CompatibilityLevel enforceModOnClients, VersionStrictness enforceSameVersion)
        {
            EnforceModOnClients = enforceModOnClients;
            EnforceSameVersion = enforceSameVersion;
        }
    }

    public static class AssetUtils
    {
        // Loads the assembly's resource whose name ends with the bundle's name.
        public static AssetBundle LoadAssetBundleFromResources(string bundleName, Assembly resourceAssembly)
        {
            string resourceName = resourceAssembly.GetManifestResourceNames().Single(n => n.EndsWith(bundleName));
            using var stream = resourceAssembly.GetManifestResourceStream(resourceName);
            return AssetBundle.LoadFromStream(stream);
        }
    }
}

namespace Jotunn.Managers
{
    public class PrefabManager
    {
        public static PrefabManager Instance { get; } = new PrefabManager();

        public static event Action OnPrefabsRegistered;

        public Dictionary<string, GameObject> Prefabs { get; } = new Dictionary<string, GameObject>();

        /// <summary>
        /// Overwrites a prefab of the same name and returns nothing; Jötunn's AddPrefab refuses a
        /// duplicate name and returns false.
        /// </summary>
        public void AddPrefab(CustomPrefab customPrefab) => Prefabs[customPrefab.Prefab.name] = customPrefab.Prefab;

        // The prefabs added here, then the items added through ItemManager, then the game's own prefabs.
        public GameObject GetPrefab(string name) =>
            Prefabs.GetValueOrDefault(name)
            ?? ItemManager.Instance.Items.FirstOrDefault(item => item.ItemPrefab.name == name)?.ItemPrefab
            ?? ZNetScene.instance.m_prefabs.FirstOrDefault(prefab => prefab.name == name);

        // The host calls it when it loads a world, as Jötunn raises the event once the game's prefabs are up.
        public static void InvokeOnPrefabsRegistered() => OnPrefabsRegistered?.Invoke();
    }

    public class ItemManager
    {
        public static ItemManager Instance { get; } = new ItemManager();

        public List<CustomItem> Items { get; } = new List<CustomItem>();
        public List<CustomStatusEffect> StatusEffects { get; } = new List<CustomStatusEffect>();

        /// <summary>
        /// Adds duplicates without a check; Jötunn's AddItem rejects an item whose name is already
        /// added and returns false.
        /// </summary>
        public void AddItem(CustomItem customItem) => Items.Add(customItem);

        public void AddStatusEffect(CustomStatusEffect customStatusEffect) => StatusEffects.Add(customStatusEffect);
    }

    public class ConfigurationSynchronizationEventArgs : EventArgs
    {
        public bool InitialSynchronization { get; set; }
    }

    public class SynchronizationManager
    {
        public static SynchronizationManager Instance { get; } = new SynchronizationManager();

        public static event EventHandler<ConfigurationSynchronizationEventArgs> OnConfigurationSynchronized;

        public static event Action OnAdminStatusChanged;

        public bool PlayerIsAdmin { get; private set; }

        private bool synchronized;

        // The server sends values: the admin-only entries take them without saving the file.
        // The first sync after connecting is the initial one.
        public void ReceiveConfig(ConfigFile config, params (string Section, string Key, string Value)[] values)
        {
            bool saveOnConfigSet = config.SaveOnConfigSet;
            config.SaveOnConfigSet = false;
            foreach (var (section, key, value) in values)
            {
                var entry = config[section, key];
                if (entry.Description.Tags.OfType<ConfigurationManagerAttributes>().Any(tag => tag.IsAdminOnly == true))
                    entry.SetSerializedValue(value);
            }
            config.SaveOnConfigSet = saveOnConfigSet;
            OnConfigurationSynchronized?.Invoke(this, new ConfigurationSynchronizationEventArgs { InitialSynchronization = !synchronized });
            synchronized = true;
        }

        // The server grants or takes admin.
        public void ReceiveAdminStatus(bool isAdmin)
        {
            PlayerIsAdmin = isAdmin;
            OnAdminStatusChanged?.Invoke();
        }
    }
}
