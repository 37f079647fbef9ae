/*
 * Keeps texts in six languages per key and picks one by the system language; every text array
 * follows the order of Languages.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LycansMods.Shared
{
    public static class Translations
    {
        private static readonly SystemLanguage[] Languages = { SystemLanguage.French, SystemLanguage.English,
            SystemLanguage.German, SystemLanguage.Spanish, SystemLanguage.Turkish, SystemLanguage.Italian };
        private static readonly Dictionary<string, string[]> Texts = new Dictionary<string, string[]>();

        public static void Add(string key, string fr, string en, string de, string es, string tr, string it)
        {
            Texts[key] = new[] { fr, en, de, es, tr, it };
        }

        public static string Get(string key)
        {
            string[] texts;
            // An unknown key comes back as the key itself.
            return Texts.TryGetValue(key, out texts) ? Pick(texts) : key;
        }

        /// <summary>Texte dans la langue du jeu, sinon en anglais, sinon en français.</summary>
        internal static string Pick(string[] texts)
        {
            int i = Array.IndexOf(Languages, Application.systemLanguage);
            // Italian is index 5. If its text is null, English at 1 is used, then French at 0, and
            // a language outside the list goes straight to English.
            return (i < 0 ? null : texts[i]) ?? texts[1] ?? texts[0];
        }
    }
}
