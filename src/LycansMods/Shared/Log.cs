/*
 * Small shared services for the mods. Log writes through the ManualLogSource passed to Use and
 * drops messages until then. DevMode keeps plugins in "test" status out of release builds,
 * ModRegistry only logs a mod's features, and Achievements keeps per-player counters in memory.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Logging;
using UnityEngine;

namespace LycansMods.Shared
{
    public static class Log
    {
        private static ManualLogSource _source;

        public static void Use(ManualLogSource source) { _source = source; }
        public static void Info(string text) { _source?.LogInfo(text); }
        public static void Warning(string text) { _source?.LogWarning(text); }
    }

    public static class DevMode
    {
        /// <summary>Un plugin en statut "test" ne se charge que dans une version de développement du jeu.</summary>
        public static bool Guard(BaseUnityPlugin plugin, string name, string status)
        {
            // Any other status, or any status in a development build, lets the plugin load.
            if (status != "test" || Debug.isDebugBuild) return true;
            Log.Warning("[DevMode] " + name + " est en test : non chargé hors version de développement.");
            // A plugin that is not loaded runs no frames either.
            plugin.enabled = false;
            return false;
        }
    }

    public static class ModRegistry
    {
        public static void Register(string guid, string[] features) { Log.Info("[ModRegistry] " + guid + " : " + string.Join(", ", features)); }
    }

    public static class Achievements
    {
        private static readonly Dictionary<string, long> Counters = new Dictionary<string, long>();

        public static void ReportTo(PlayerController player, string op, string key, long value)
        {
            // Only "inc" changes a counter; other operations are dropped.
            if (op != "inc") return;
            string id = player.PlayerData.Username + " · " + key;
            long count;
            Counters.TryGetValue(id, out count);
            // Adds to the stored count, which starts at 0: two reports of 1 for the same player
            // and key give 2.
            Counters[id] = count += value;
            Log.Info("[Achievements] " + id + " = " + count);
        }
    }
}
