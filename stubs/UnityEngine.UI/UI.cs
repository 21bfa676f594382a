// Stands in for Unity UI (uGUI) widgets: Graphic, Image, Text, Selectable, Button, Toggle, ScrollRect. They hold their values and draw nothing.
using System;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => transform as RectTransform;
        // Sets the alpha at once instead of fading over the duration.
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { var c = color; c.a = alpha; color = c; }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite m_Sprite;
        public float m_FillAmount = 1f;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }
    }

    public class Text : MaskableGraphic
    {
        public string m_Text = "";
        public int m_FontSize = 14;
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        // No font metrics: every character is taken as half the font size wide.
        public virtual float preferredWidth => text.Length * fontSize / 2f;
    }

    public class Selectable : Behaviour
    {
        public bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
    }

    public class Button : Selectable { }

    public class Toggle : Selectable
    {
        public bool m_IsOn;
        public bool isOn
        {
            get => m_IsOn;
            set { m_IsOn = value; }
        }
    }

    public class ScrollRect : Behaviour
    {
        public RectTransform m_Content, m_Viewport;
        public float m_VerticalNormalizedPosition = 1f; // 1 = top, 0 = bottom
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public float verticalNormalizedPosition { get => m_VerticalNormalizedPosition; set => m_VerticalNormalizedPosition = value; }
    }
}
