// Stand-in for UnityEngine.UI's graphics: Graphic, MaskableGraphic, Text, Image and RawImage. Nothing is drawn;
// they hold what the code sets and reads (text, sprite, texture, colour, material) and size themselves on request.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }
        /// <summary>
        /// Unity falls back to a shared default material; this makes and keeps a new one.
        /// </summary>
        public virtual Material material { get { return m_Material ? m_Material : (m_Material = new Material()); } set { m_Material = value; } }
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
        /// <summary>
        /// Unity measures glyphs; this estimates half the font size per character.
        /// </summary>
        public virtual float preferredWidth { get { return m_Text.Length * m_FontSize * 0.5f; } }
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        public void SetNativeSize()
        {
            if (m_Sprite && rectTransform) rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] Texture m_Texture;

        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
    }
}
