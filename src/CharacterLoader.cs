/*
 * Holds inspector references for a skeleton, an atlas, textures, materials and a hat sprite and
 * slot; Start and Update do nothing.
 */
using UnityEngine;

public class CharacterLoader : MonoBehaviour
{
    public TextAsset skeletonJson;
    public Material materialPropertySource;

    public TextAsset atlasText;
    public Texture2D[] textures;
    public Material sourceMaterial;

    public string m_HatSlot;
    public Sprite m_Hat;

    void Start()
    {
    }

    void Update()
    {
    }
}
