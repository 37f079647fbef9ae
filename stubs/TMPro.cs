// Stand-in for TextMeshPro: fonts and labels that keep their settings; nothing is rendered.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : Object { }
    public enum TextAlignmentOptions { Center }
    public class TextMeshProUGUI : MonoBehaviour { public TMP_FontAsset font; }
    public static class TMP_Settings { public static TMP_FontAsset defaultFontAsset; }

    public class TextMeshPro : MonoBehaviour
    {
        public TMP_FontAsset font;
        public float fontSize;
        public TextAlignmentOptions alignment;
        public Color color;
        public string text;
    }
}
