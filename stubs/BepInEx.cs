// Stand-in for BepInEx 5: the plugin attribute, a console logger and a config kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    public sealed class BepInPlugin : Attribute
    {
        public readonly string Name;
        public BepInPlugin(string guid, string name, string version) { Name = name; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public readonly ManualLogSource Logger;
        public readonly ConfigFile Config = new ConfigFile();
        protected BaseUnityPlugin() { Logger = new ManualLogSource(GetType().GetCustomAttributes(false).OfType<BepInPlugin>().First().Name); }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _name;
        public ManualLogSource(string name) { _name = name; }
        public void LogInfo(object data) { Console.WriteLine("[Info : " + _name + "] " + data); }
        public void LogWarning(object data) { Console.WriteLine("[Warning : " + _name + "] " + data); }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T> { public T Value { get; set; } }

    public class ConfigFile
    {
        private readonly Dictionary<string, object> _entries = new Dictionary<string, object>();

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            object entry;
            // Entries live only in memory, keyed by section and key run together, and description
            // is dropped; BepInEx 5 saves them to the plugin's .cfg file.
            if (!_entries.TryGetValue(section + key, out entry)) _entries[section + key] = entry = new ConfigEntry<T> { Value = defaultValue };
            return (ConfigEntry<T>)entry;
        }
    }
}
