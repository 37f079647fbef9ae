/*
 * Draws one ability panel with IMGUI. Show creates a single shared AbilityHud on first use, stores
 * the current frame number and replaces the drawing closure, so the latest Show in a frame wins.
 * OnGUI draws only in that same frame, so a mod must call Show in each frame it wants the panel
 * seen.
 */
using System;
using UnityEngine;

namespace LycansMods.Shared
{
    public sealed class AbilityHud : MonoBehaviour
    {
        public enum Placement { StaminaRight }

        private static AbilityHud _hud;
        private Action _draw;
        private int _shownFrame;

        public static void Show(string icon, string title, string text, Color color, float fill, string hint, Placement placement)
        {
            if (_hud == null) _hud = new GameObject("AbilityHud").AddComponent<AbilityHud>();
            _hud._shownFrame = Time.frameCount;
            _hud._draw = () =>
            {
                GUI.color = color;
                // StaminaRight: just right of the game's stamina bar, at the bottom centre.
                GUILayout.BeginArea(new Rect(Screen.width / 2f + 160f, Screen.height - 80f, 200f, 80f));
                GUILayout.Label(icon + " " + title);
                GUILayout.Label(text);
                // Fill 0.4 gives an 80 px bar; fill outside 0–1 is clamped first, so 1.5 draws the
                // full 200 px.
                GUI.Box(new Rect(0f, 44f, 200f * Mathf.Clamp(fill, 0f, 1f), 10f), "");
                GUILayout.EndArea();
                GUI.color = Color.white;
            };
        }

        private void OnGUI()
        {
            // Drawn only in the frames where its mod shows it.
            if (_shownFrame == Time.frameCount) _draw();
        }
    }
}
