// Stand-in for UnityEngine.Sprite and UnityEngine.U2D.SpriteAtlas: art is missing, so a sprite is a named blank
// rectangle of a blank texture, and an atlas hands out a blank sprite for any name asked.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D m_Texture;

        public Rect rect { get; private set; } = new Rect(0, 0, 100, 100);
        public Texture2D texture { get { return m_Texture ?? (m_Texture = new Texture2D((int)rect.width, (int)rect.height) { name = name }); } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { m_Texture = texture, rect = rect, name = texture != null ? texture.name : "" };
        }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> m_Sprites = new Dictionary<string, Sprite>();

        public Sprite GetSprite(string name)
        {
            if (name == null) return null;
            Sprite s;
            if (!m_Sprites.TryGetValue(name, out s) || !s) m_Sprites[name] = s = new Sprite { name = name };
            return s;
        }
    }
}
