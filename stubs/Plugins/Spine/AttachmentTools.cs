// Stands in for spine-unity's Spine.Unity.Modules.AttachmentTools: skin merging and repacking, sprite-to-region
// conversion and attachment remapping. Repacking copies the attachments into a new skin and hands back a blank texture.
using UnityEngine;

namespace Spine.Unity.Modules.AttachmentTools
{
    public static class AttachmentToolsExtensions
    {
        public static void Append(this Skin destination, Skin source)
        {
            foreach (var kv in source.attachments) destination.attachments[kv.Key] = kv.Value;
        }

        public static void SetAttachment(this Skin skin, int slotIndex, string keyName, Attachment attachment)
        {
            skin.attachments[(slotIndex, keyName)] = attachment;
        }

        public static bool RemoveAttachment(this Skin skin, int slotIndex, string keyName)
        {
            return skin.attachments.Remove((slotIndex, keyName));
        }

        public static Skin GetRepackedSkin(this Skin o, string newName, Material materialPropertySource, out Material outputMaterial,
            out Texture2D outputTexture, int maxAtlasSize = 1024, int padding = 2, TextureFormat textureFormat = TextureFormat.RGBA32, bool mipmaps = false)
        {
            var skin = new Skin(newName);
            skin.Append(o);
            // The material comes back as given, not as a new material bound to a packed texture as
            // in spine-unity.
            outputMaterial = materialPropertySource;
            outputTexture = new Texture2D(maxAtlasSize, maxAtlasSize, textureFormat, mipmaps);
            outputTexture.name = newName;
            return skin;
        }

        public static AtlasRegion ToAtlasRegionPMAClone(this Sprite s, Material materialPropertySource,
            TextureFormat textureFormat = TextureFormat.RGBA32, bool mipmaps = false)
        {
            return new AtlasRegion { name = s.name };
        }

        public static RegionAttachment ToRegionAttachment(this AtlasRegion region, string attachmentName, float scale = 0.01f)
        {
            return new RegionAttachment(attachmentName) { Region = region };
        }

        /// <summary>
        /// The clone is always a region attachment here, even for a mesh, which spine-unity clones
        /// as a mesh.
        /// </summary>
        public static Attachment GetRemappedClone(this Attachment o, Sprite sprite, Material sourceMaterial,
            bool premultiplyAlpha = true, bool cloneMeshAsLinked = true, bool useOriginalRegionSize = false)
        {
            return new RegionAttachment(o.Name) { Region = new AtlasRegion { name = sprite.name } };
        }
    }
}
