/*
 * Builds the F8 settings panel out of per-mod lists of IMGUI drawing steps. RegisterMod adds an
 * entry whose first step is its enable toggle, and Chapter, Wiki and AddFloat append steps and
 * return the entry so calls chain. The single ModConfigPanel flips open on each F8 press, and each
 * OnGUI while it is open draws every mod's steps in registration order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LycansMods.Shared
{
    public static class ModConfigRegistry
    {
        internal static readonly List<ModConfigEntry> Mods = new List<ModConfigEntry>();

        public static ModConfigEntry RegisterMod(string name, Func<bool> getEnabled, Action<bool> setEnabled)
        {
            ModConfigEntry entry = new ModConfigEntry();
            Mods.Add(entry);
            return entry.Draw(() =>
            {
                bool enabled = GUILayout.Toggle(getEnabled(), name);
                // Calls setEnabled only when the toggle differs from the stored value.
                if (enabled != getEnabled()) setEnabled(enabled);
            });
        }
    }

    public sealed class ModConfigEntry : List<Action>
    {
        public ModConfigEntry Chapter(string id, string text) { return Draw(() => GUILayout.Label(text)); }

        public ModConfigEntry Wiki(string fr, string en, string de, string es, string tr, string it)
        {
            string[] texts = { fr, en, de, es, tr, it };
            // The texts stay in the fr, en, de, es, tr, it order that Translations.Pick indexes
            // by.
            return Draw(() => GUILayout.Label(Translations.Pick(texts)));
        }

        public ModConfigEntry AddFloat(string label, Func<float> get, Action<float> set, float min, float max, string tooltip)
        {
            return Draw(() =>
            {
                GUILayout.Label(label);
                // Kept within the range, so a value set out of range in the config is brought back.
                float value = Mathf.Clamp(GUILayout.HorizontalSlider(get(), min, max), min, max);
                // Writes back only on a change: a stored 500 with range 1–120 becomes 120 the
                // first time the panel draws.
                if (value != get()) set(value);
            });
        }

        internal ModConfigEntry Draw(Action part) { Add(part); return this; }
    }

    /// <summary>Panneau des réglages des mods, ouvert et fermé par F8.</summary>
    public sealed class ModConfigPanel : MonoBehaviour
    {
        private static ModConfigPanel _installed;
        private bool _open;

        public static void EnsureInstalled()
        {
            // A second call finds the panel already made, so only one panel reads F8.
            if (_installed == null) _installed = new GameObject("ModConfigPanel").AddComponent<ModConfigPanel>();
        }

        private void Update()
        {
            if (!Input.GetKeyDown(KeyCode.F8)) return;
            // One press flips the panel and the cursor with it: shown and free while the panel is
            // open, hidden and locked while it is closed.
            CursorControl.AnyPanelOpen = Cursor.visible = _open = !_open;
            Cursor.lockState = _open ? CursorLockMode.None : CursorLockMode.Locked;
        }

        private void OnGUI()
        {
            if (_open) ModConfigRegistry.Mods.ForEach(mod => mod.ForEach(part => part()));
        }
    }

    public static class CursorControl
    {
        public static bool AnyPanelOpen { get; internal set; }
    }
}
