/*
 * Builds the character's look from the saved avatar record and puts it on a Spine skeleton driven
 * by a SkeletonAnimator. Avatar gathers a map from slot name to sprite (hair, accessories, and
 * nulls for parts an accessory hides), then SlotAvatar turns it into a persistent custom skin
 * merged with the default skin. When the outfit's atlas text and texture arrive, TextureAvatar
 * rebuilds the skeleton data on that atlas and reapplies the custom skin. The custom skin and
 * slotMap are kept between calls, so both methods, and repeated calls to Avatar, reuse the same
 * attachments.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity.Modules.AttachmentTools;
using UnityEngine;
using UnityEngine.U2D;

public class AvatarAnimator : MonoBehaviour
{
    [Header("Avatar")]
    public SpriteAtlas m_AvatarAtlas;
    public Material sourceMaterial;
    public Spine.Unity.SkeletonAnimator m_SkeletonAnimator;

    [Header("Do not assign")]
    public Texture2D runtimeAtlas;
    public Material runtimeMaterial;

    /// <summary>
    /// Slot name to the custom attachment name that must be forced onto that slot after each
    /// SetToSetupPose, since setup pose resets slots to their setup attachments.
    /// </summary>
    private Dictionary<string, string> slotMap = new Dictionary<string, string>();
    /// <summary>
    /// Created on the first SlotAvatar call and kept afterwards, so later calls clone and replace
    /// its attachments instead of adding new keys.
    /// </summary>
    private Skin customSkin;

    // Start is called before the first frame update
    void Start()
    {
        Avatar();
    }

    public void Avatar()
    {
        StorageAvatar decoration = StorageManager.Instance.GetStorage().avatar;

        Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();
        TableAvatarHairStyle hair = TableManager.GetAvatarHairStyleByID(decoration.hair);
        if (hair == null)
        {
            // Saved hair ID missing from the table, so fall back to the hairstyle flagged with
            // isDefault == 1.
            hair = TableManager.GetAvatarHairStyle(item => item.isDefault == 1);
        }
        if (hair != null)
        {
            // Slot names must be unique across all hair views, since
            // Dictionary.Add throws on a repeated key.
            for (int i = 0; i < hair.side.Count; i++)
            {
                sprites.Add(hair.side[i].slot, m_AvatarAtlas.GetSprite(hair.side[i].sprite));
            }

            for (int i = 0; i < hair.positive.Count; i++)
            {
                sprites.Add(hair.positive[i].slot, m_AvatarAtlas.GetSprite(hair.positive[i].sprite));
            }

            for (int i = 0; i < hair.back.Count; i++)
            {
                sprites.Add(hair.back[i].slot, m_AvatarAtlas.GetSprite(hair.back[i].sprite));
            }
        }

        for (int i = 0; i < decoration.adorns.Count; i++)
        {
            TableAvatarAdornment adornment = TableManager.GetAvatarAdornmentByID(decoration.adorns[i]);

            if (adornment != null)
            {
                sprites[adornment.side.slot] = m_AvatarAtlas.GetSprite(adornment.side.sprite);
                sprites[adornment.positive.slot] = m_AvatarAtlas.GetSprite(adornment.positive.sprite);
                sprites[adornment.back.slot] = m_AvatarAtlas.GetSprite(adornment.back.sprite);

                // Exclusions run after this accessory's own sprites are added, so they can blank
                // slots filled by hair or earlier accessories. A null value tells SlotAvatar to
                // remove that slot's custom attachment.
                if (adornment.exclusions != null && adornment.exclusions.Length > 0)
                {
                    for (int j = 0; j < adornment.exclusions.Length; j++)
                    {
                        if (!string.IsNullOrEmpty(adornment.exclusions[j]))
                        {
                            if (sprites.ContainsKey(adornment.exclusions[j]))
                            {
                                sprites[adornment.exclusions[j]] = null;
                            }
                            else
                            {
                                sprites.Add(adornment.exclusions[j], null);
                            }
                        }
                    }
                }

            }
        }

        // The skin is applied now with the current atlas; the outfit atlas loads later and
        // TextureAvatar reapplies this skin on top of it.
        SlotAvatar(sprites, m_SkeletonAnimator);

        TableAvatarClothes clothes = TableManager.GetAvatarClothesByID(decoration.clothes);
        if (clothes != null)
        {
            ResourceManager.LoadAvatarClothes(clothes, (atlasText, texture) =>
            {
                TextureAvatar(atlasText, texture);
            });
        }
    }

    private void TextureAvatar(TextAsset atlasText, Texture2D texture)
    {
        Texture2D[] pageTextures = { texture };
        // Builds an atlas asset at runtime from the outfit's atlas text and its single page
        // texture, using sourceMaterial as the material template.
        Spine.Unity.AtlasAsset newAtlasAsset = Spine.Unity.AtlasAsset.CreateRuntimeInstance(atlasText, pageTextures, this.sourceMaterial, true);

        Spine.Unity.AtlasAsset[] currentAtlases = this.m_SkeletonAnimator.SkeletonDataAsset.atlasAssets;

        if (currentAtlases != null)
        {
            for (int i = 0; i < currentAtlases.Length; ++i)
            {
                if (currentAtlases[i] != null)
                    currentAtlases[i].Clear();
            }
        }

        // Old atlases and cached skeleton data are cleared so that Initialize(true) rebuilds the
        // skeleton from the new outfit atlas.
        this.m_SkeletonAnimator.SkeletonDataAsset.Clear();
        this.m_SkeletonAnimator.SkeletonDataAsset.atlasAssets = new Spine.Unity.AtlasAsset[] { newAtlasAsset };

        this.m_SkeletonAnimator.Initialize(true);

        // Initialize replaces the skeleton, so the custom skin from SlotAvatar, which runs before
        // this callback, has to be merged and set again.
        if (customSkin != null)
        {
            Skeleton skeleton = this.m_SkeletonAnimator.Skeleton;
            Skin repackedSkin = new Skin("repacked skin");
            repackedSkin.Append(skeleton.Data.DefaultSkin);
            repackedSkin.Append(customSkin);
            // Repacks all attachments into one texture of at most 1024 pixels with 2 pixels of
            // padding; the resulting material and texture go to runtimeMaterial and runtimeAtlas.
            Material previousMaterial = runtimeMaterial;
            Texture2D previousAtlas = runtimeAtlas;
            repackedSkin = repackedSkin.GetRepackedSkin("repacked skin", sourceMaterial, out runtimeMaterial, out runtimeAtlas, 1024, 2, TextureFormat.RGBA32, false);
            ReleaseRuntimeAssets(previousMaterial, previousAtlas);
            skeleton.SetSkin(repackedSkin);
            skeleton.SetToSetupPose();

            foreach (var kvp in this.slotMap)
            {
                skeleton.SetAttachment(kvp.Key, kvp.Value);
            }

            this.m_SkeletonAnimator.Update();
        };
        
    }


    private void SlotAvatar(Dictionary<string, Sprite> slots, Spine.Unity.SkeletonAnimator skeletonAnimator)
    {
        this.customSkin = this.customSkin ?? new Skin("custom skin");

        var skeleton = skeletonAnimator.Skeleton;
        var defaultSkin = skeleton.Data.DefaultSkin;

        foreach (var kvp in slots)
        {
            var slotName = kvp.Key;
            var targetSprite = kvp.Value;

            var slot = skeleton.FindSlot(slotName);
            // Names with no matching slot in the skeleton are skipped.
            if (slot == null) continue;

            string entryName = slot.Data.attachmentName;
            int slotIndex = skeleton.FindSlotIndex(slotName);

            // Slots with a name recorded earlier in slotMap use that name; slots without a setup
            // attachment otherwise fall back to an empty key.
            if (entryName == null || slotMap.ContainsKey(slotName))
            {
                if (slotMap.ContainsKey(slotName))
                {
                    entryName = slotMap[slotName];
                }
                else
                {
                    entryName = string.Empty;
                }
            }

            Attachment newAttachment = null;

            if (targetSprite != null)
            {
                // If the custom skin already holds an attachment under this key, its shape is kept
                // and only the image is swapped for the new sprite.
                Attachment a = this.customSkin.GetAttachment(slotIndex, entryName);
                if (a != null)
                {
                    newAttachment = a.GetRemappedClone(targetSprite, this.sourceMaterial, true, true, false);
                    this.customSkin.SetAttachment(slotIndex, entryName, newAttachment);
                }
                else
                {
                    // First sprite for this key: a region attachment is made from a
                    // premultiplied-alpha copy of the sprite, scaled like the rest of the skeleton
                    // data and keyed by the sprite's name.
                    float scale = skeletonAnimator.SkeletonDataAsset.scale;
                    AtlasRegion clonedRegion = targetSprite.ToAtlasRegionPMAClone(this.sourceMaterial, TextureFormat.RGBA32, false);
                    newAttachment = clonedRegion.ToRegionAttachment(clonedRegion.name, scale);

                    entryName = targetSprite.name;
                    this.customSkin.AddAttachment(slotIndex, entryName, newAttachment);

                    if(!slotMap.ContainsKey(slotName))
                    {
                        slotMap.Add(slotName, entryName);
                    }
                }
            }
            else
            {
                // A null sprite drops the custom attachment and the mapping, so the loop after
                // SetToSetupPose no longer forces anything onto this slot.
                customSkin.RemoveAttachment(slotIndex, entryName);
                slotMap.Remove(slotName);
            }
        }

        var mergedSkin = new Skin("repacked skin");
        // Default skin first, custom skin second, so custom attachments under the same slot and
        // name take the place of default ones.
        mergedSkin.Append(skeleton.Data.DefaultSkin);
        mergedSkin.Append(this.customSkin);
        Material previousMaterial = runtimeMaterial;
        Texture2D previousAtlas = runtimeAtlas;
        mergedSkin = mergedSkin.GetRepackedSkin("repacked skin", this.sourceMaterial, out runtimeMaterial, out runtimeAtlas, 1024, 2, TextureFormat.RGBA32, false);
        ReleaseRuntimeAssets(previousMaterial, previousAtlas);
        skeleton.SetSkin(mergedSkin);
        skeleton.SetToSetupPose();

        // SetToSetupPose just reset every slot, so mapped slots get their custom attachment back
        // here before the animator updates.
        foreach (var kvp in this.slotMap)
        {
            skeleton.SetAttachment(kvp.Key, kvp.Value);
        }

        skeletonAnimator.Update();

    }

    private void ReleaseRuntimeAssets(Material material, Texture2D atlas)
    {
        if (material != null) Destroy(material);
        if (atlas != null) Destroy(atlas);
    }
}
