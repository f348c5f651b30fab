// Stand-in for BepInEx, the plugin loader (BepInEx.dll): plugin attributes, paths, the plugin base class,
// config files and log sources as SyveVio and the example call them. The example does the loader's part.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }

        /// <summary>
        /// The version argument is dropped here; BepInEx keeps it as the plugin's Version property.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        // The example loads SyveVio alone, so no load order is worked out.
        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }
    }

    public static class Paths
    {
        // The game folder; the host sets it before it loads any plugin.
        public static string GameRootPath { get; set; }

        public static string ConfigPath => Path.Combine(GameRootPath, "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var info = GetType().GetCustomAttribute<BepInPlugin>();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"));
        }

        public ConfigFile Config { get; }

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDescription
    {
        public string Description { get; }
        public object[] Tags { get; }

        /// <summary>
        /// acceptableValues is dropped here, so nothing is ever clamped; BepInEx keeps it and
        /// applies it.
        /// </summary>
        public ConfigDescription(string description, object acceptableValues, params object[] tags)
        {
            Description = description;
            Tags = tags;
        }
    }

    public class ConfigEntryBase
    {
        internal object value;

        internal ConfigEntryBase(ConfigFile configFile, string section, string key, Type settingType, ConfigDescription description)
        {
            ConfigFile = configFile;
            Section = section;
            Key = key;
            SettingType = settingType;
            Description = description;
        }

        public ConfigFile ConfigFile { get; }
        public string Section { get; }
        public string Key { get; }
        public Type SettingType { get; }
        public ConfigDescription Description { get; }

        public object BoxedValue
        {
            get => value;
            // Saves on every set, even of an unchanged value, and raises no SettingChanged;
            // BepInEx skips unchanged values and raises SettingChanged.
            set
            {
                this.value = value;
                if (ConfigFile.SaveOnConfigSet) ConfigFile.Save();
            }
        }

        // Numbers are read and written in the invariant culture.
        public void SetSerializedValue(string text) => BoxedValue = Parse(text);

        /// <summary>
        /// Text the converter cannot parse throws here; BepInEx's SetSerializedValue instead logs a
        /// warning and keeps the old value.
        /// </summary>
        internal object Parse(string text) => TypeDescriptor.GetConverter(SettingType).ConvertFromInvariantString(text);

        public string GetSerializedValue() => TypeDescriptor.GetConverter(SettingType).ConvertToInvariantString(value);
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        internal ConfigEntry(ConfigFile configFile, string section, string key, ConfigDescription description)
            : base(configFile, section, key, typeof(T), description) { }

        public T Value
        {
            get => (T)BoxedValue;
            set => BoxedValue = value;
        }
    }

    public class ConfigFile
    {
        private readonly Dictionary<(string, string), string> fileValues = new Dictionary<(string, string), string>();
        private readonly Dictionary<(string, string), ConfigEntryBase> entries = new Dictionary<(string, string), ConfigEntryBase>();

        public string ConfigFilePath { get; }
        /// <summary>
        /// False unless set here; in BepInEx it defaults to true.
        /// </summary>
        public bool SaveOnConfigSet { get; set; }

        public ConfigFile(string configPath)
        {
            ConfigFilePath = configPath;
            Reload();
        }

        // Reads the file again; each bound entry takes the value that the file holds for it.
        public void Reload()
        {
            if (!File.Exists(ConfigFilePath)) return;
            string section = "";
            foreach (var line in File.ReadAllLines(ConfigFilePath).Select(l => l.Trim()))
            {
                if (line.StartsWith('[') && line.EndsWith(']')) section = line[1..^1];
                else if (!line.StartsWith('#') && line.Contains('='))
                    fileValues[(section, line[..line.IndexOf('=')].Trim())] = line[(line.IndexOf('=') + 1)..].Trim();
            }
            foreach (var entry in entries.Values) TakeFileValue(entry);
        }

        private void TakeFileValue(ConfigEntryBase entry)
        {
            if (fileValues.TryGetValue((entry.Section, entry.Key), out var text))
                entry.value = entry.Parse(text);
        }

        public ConfigEntryBase this[string section, string key] => entries[(section, key)];

        // The entry takes the value that the file holds for its section and key, else its default.
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            var entry = new ConfigEntry<T>(this, section, key, configDescription) { value = defaultValue };
            // A second Bind of the same section and key replaces the entry here; BepInEx returns
            // the entry already bound.
            entries[(section, key)] = entry;
            TakeFileValue(entry);
            // Saves on every Bind; BepInEx saves here only when SaveOnConfigSet is true.
            Save();
            return entry;
        }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) =>
            Bind(section, key, defaultValue, new ConfigDescription(description, null));

        public void Save()
        {
            var text = new StringBuilder();
            foreach (var section in entries.Values.GroupBy(e => e.Section).OrderBy(g => g.Key, StringComparer.Ordinal))
            {
                text.AppendLine($"[{section.Key}]").AppendLine();
                foreach (var entry in section)
                    text.AppendLine($"## {entry.Description.Description}").AppendLine($"{entry.Key} = {entry.GetSerializedValue()}").AppendLine();
            }
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }
    }
}

namespace BepInEx.Logging
{
    // Prints as BepInEx's console log does: [Level  :    Source] message
    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public void LogInfo(object data) => Log("Info", data);

        public void LogMessage(object data) => Log("Message", data);

        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{SourceName,10}] {data}");
    }
}
