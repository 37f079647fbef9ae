/*
 * Creates TextMeshPro labels placed in the 3D world under a given parent. The font is found once
 * and cached in a static field. The first choice is the game's action-shortcut hint font, then the
 * TMP default font, then any loaded font asset. If none is found the field stays null and the next
 * call searches again.
 */
using System;
using TMPro;
using UnityEngine;

namespace LycansMods.Shared
{
    /// <summary>Texte 3D dans le monde.</summary>
    public static class WorldText
    {
        private static TMP_FontAsset _font;

        /// <summary>Crée un texte enfant, désactivé puis activé après réglage du framework.</summary>
        public static TextMeshPro Create(Transform parent, Vector3 localPosition, float size, Color color, string text)
        {
            // Declared outside the try so the catch can destroy a half-built object.
            GameObject go = null;
            try
            {
                TMP_FontAsset font = Font();
                // Without a font no object is created, and callers must handle null.
                if (font == null) return null;

                go = new GameObject("WorldText");
                // The object stays inactive while its components are set up, and is only activated
                // once the label is complete.
                go.SetActive(false);
                go.transform.SetParent(parent, false);
                go.transform.localPosition = localPosition;
                TextMeshPro label = go.AddComponent<TextMeshPro>();
                label.font = font;
                label.fontSize = size;
                label.alignment = TextAlignmentOptions.Center;
                label.color = color;
                label.text = text;
                go.SetActive(true);
                return label;
            }
            catch (Exception e)
            {
                Log.Warning("[WorldText] Texte impossible : " + e.Message);
                if (go != null) UnityEngine.Object.Destroy(go);
                return null;
            }
        }

        /// <summary>Police déjà utilisée par les indices du jeu, sinon police TMP chargée.</summary>
        private static TMP_FontAsset Font()
        {
            if (_font != null) return _font;

            GameUI ui = GameManager.Instance != null ? GameManager.Instance.gameUI : null;
            TextMeshProUGUI hint = ui != null && ui.actionShortcut != null
                ? ui.actionShortcut.GetComponent<TextMeshProUGUI>()
                : null;
            _font = hint != null ? hint.font : null;
            if (_font == null) _font = TMP_Settings.defaultFontAsset;
            if (_font == null)
            {
                TMP_FontAsset[] fonts = Resources.FindObjectsOfTypeAll<TMP_FontAsset>();
                // Takes whichever loaded font asset Unity returns first, whatever it is.
                _font = fonts.Length > 0 ? fonts[0] : null;
            }
            return _font;
        }
    }
}
