// Stands in for TextMesh Pro: TMP_Text, TextMeshProUGUI (UI) and TextMeshPro (3D) hold their text and font.
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    public class TMP_Text : MaskableGraphic
    {
        public string m_text = "";
        public TMP_FontAsset m_fontAsset;
        public virtual string text { get => m_text; set => m_text = value ?? ""; }
        // TMP falls back to its default font asset when none is set.
        public TMP_FontAsset font { get => m_fontAsset ??= new TMP_FontAsset { name = "LiberationSans SDF" }; }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }
}
