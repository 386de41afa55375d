/*
 * Changes what a Spine SkeletonGraphic wears at runtime. For clothes, ResourceManager loads an
 * atlas text and texture, and ChangeClothes builds a runtime AtlasAsset from them, swaps it onto
 * the SkeletonDataAsset and reinitializes the graphic. The adornment and hair methods build a
 * slot-to-sprite map, where a null sprite clears that slot, and ChangeSlotAttachment turns the
 * sprites into region attachments held in one custom skin that is kept across calls. Both paths
 * end in RepackSkin, which packs the default and custom skins into one texture and replays
 * slotMap. Start caches the original atlas array and OnDestroy puts it back.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using Spine.Unity.Modules.AttachmentTools;

/// <summary>
/// 用于处理avatar的换装
/// </summary>
public class AvatarGraphic : MonoBehaviour {

    public SkeletonGraphic m_Graphic;
    /// <summary>
    /// Template material for the runtime atlas, the sprite regions and the repacking; if it is left
    /// empty, Start takes the first material of the first atlas asset.
    /// </summary>
    public Material sourceMaterial;
    public UnityEngine.U2D.SpriteAtlas m_AvatarAtlas;

    /// <summary>
    /// Both fields are written by GetRepackedSkin in RepackSkin; runtimeAtlas then becomes the
    /// graphic's override texture.
    /// </summary>
    [HeaderAttribute("Do not assign")]
    public Texture2D runtimeAtlas;
    public Material runtimeMaterial;

    private AtlasAsset[] defaultAtlasAssets;
    /// <summary>
    /// Created on the first slot change and kept afterwards, so attachments accumulate across
    /// calls; while it is null, RepackSkin skips repacking.
    /// </summary>
    private Skin customSkin;
    /// <summary>
    /// Maps a slot name to the attachment name last set on it; it supplies a name for slots without
    /// a setup attachment and is replayed after the skeleton returns to setup pose.
    /// </summary>
    private Dictionary<string, string> slotMap = new Dictionary<string, string>();

    // Called automatically by Unity when the script loads.
    void Start()
    {
        defaultAtlasAssets = m_Graphic.SkeletonDataAsset.atlasAssets;
        if (sourceMaterial == null)
        {
            sourceMaterial = m_Graphic.SkeletonDataAsset.atlasAssets[0].materials[0];
        }
    }

    void OnDestroy()
    {
        m_Graphic.SkeletonDataAsset.atlasAssets = defaultAtlasAssets;
    }

    public void OnClothesChanged(TableAvatarClothes table)
    {
        ResourceManager.LoadAvatarClothes(table, ChangeClothes);
    }

    void ChangeClothes(TextAsset atlasText, Texture2D texture)
    {
        var textures = new Texture2D[] { texture };
        var newAtlasAsset = AtlasAsset.CreateRuntimeInstance(atlasText, textures, sourceMaterial, true);
        // Every existing atlas asset is cleared before the swap; null entries and a null array are
        // skipped.
        var oldAtlasAssets = m_Graphic.SkeletonDataAsset.atlasAssets;
        if(oldAtlasAssets != null)
        {
            for (int i = 0; i < oldAtlasAssets.Length; i++)
            {
                if (oldAtlasAssets[i] != null)
                {
                    oldAtlasAssets[i].Clear();
                }
            }
        }
        m_Graphic.SkeletonDataAsset.Clear();
        m_Graphic.OverrideTexture = texture;
        m_Graphic.SkeletonDataAsset.atlasAssets = new AtlasAsset[] { newAtlasAsset };
        // Reinitializing resets the skeleton, so RepackSkin must reapply the custom skin and
        // slotMap; this is how adornments and hair survive a clothes change.
        m_Graphic.Initialize(true);
        RepackSkin();
    }

    /// <summary>
    /// Hair slots are mapped first, then the adornment's side, positive and back slots, and last
    /// every exclusion from the bought adornments. Add throws on a repeated key, so all these slot
    /// names must be distinct.
    /// </summary>
    public void OnAdornmentChanged(TableAvatarAdornment table, TableAvatarHairStyle hair, bool isRemove, List<TableAvatarAdornment> boughts)
    {
        Dictionary<string, Sprite> tmpMap = new Dictionary<string, Sprite>();
        if (hair != null)
        {
            for (int i = 0; i < hair.side.Count; ++i)
            {
                tmpMap.Add(hair.side[i].slot, m_AvatarAtlas.GetSprite(hair.side[i].sprite));
            }
            for (int i = 0; i < hair.positive.Count; ++i)
            {
                tmpMap.Add(hair.positive[i].slot, m_AvatarAtlas.GetSprite(hair.positive[i].sprite));
            }
            for (int i = 0; i < hair.back.Count; ++i)
            {
                tmpMap.Add(hair.back[i].slot, m_AvatarAtlas.GetSprite(hair.back[i].sprite));
            }
        }
        // When isRemove is true, these three slots map to null, which ChangeSlotAttachment treats
        // as clearing them.
        tmpMap.Add(table.side.slot, isRemove ? null : m_AvatarAtlas.GetSprite(table.side.sprite));
        tmpMap.Add(table.positive.slot, isRemove ? null : m_AvatarAtlas.GetSprite(table.positive.sprite));
        tmpMap.Add(table.back.slot, isRemove ? null : m_AvatarAtlas.GetSprite(table.back.sprite));
        // Exclusions win over anything mapped above: a hair slot excluded by a bought adornment is
        // cleared even though a hair sprite was mapped to it.
        for(int i = 0; i < boughts.Count; ++i)
        {
            var t = boughts[i];
            if (t.exclusions != null && t.exclusions.Length > 0)
            {
                for(int j = 0; j < t.exclusions.Length; ++j)
                {
                    if(!string.IsNullOrEmpty(t.exclusions[j]))
                    {
                        if(tmpMap.ContainsKey(t.exclusions[j]))
                        {
                            tmpMap[t.exclusions[j]] = null;
                        }
                        else
                        {
                            tmpMap.Add(t.exclusions[j], null);
                        }
                    }
                }
            }
        }
        ChangeSlotAttachment(tmpMap);
    }

    /// <summary>
    /// The indexer lets later tables overwrite earlier ones. If table A excludes slot "hat" and a
    /// later table B draws on "hat", B's sprite stands; with the order reversed, the slot ends up
    /// cleared.
    /// </summary>
    public void OnAdornmentChanged(List<TableAvatarAdornment> tables)
    {
        Dictionary<string, Sprite> tmpMap = new Dictionary<string, Sprite>();
        for (int i = 0; i < tables.Count; ++i)
        {
            tmpMap[tables[i].side.slot] = m_AvatarAtlas.GetSprite(tables[i].side.sprite);
            tmpMap[tables[i].positive.slot] = m_AvatarAtlas.GetSprite(tables[i].positive.sprite);
            tmpMap[tables[i].back.slot] = m_AvatarAtlas.GetSprite(tables[i].back.sprite);
            if (tables[i].exclusions != null && tables[i].exclusions.Length > 0)
            {
                for(int j = 0; j < tables[i].exclusions.Length; ++j)
                {
                    if (!string.IsNullOrEmpty(tables[i].exclusions[j]))
                    {
                        tmpMap[tables[i].exclusions[j]] = null;
                    }
                }
            }
        }
        ChangeSlotAttachment(tmpMap);
    }

    /// <summary>
    /// A hair slot listed in exclusionSlots maps to null instead of to its sprite; a slot name
    /// repeated across side, positive and back makes Add throw.
    /// </summary>
    public void OnHairChanged(TableAvatarHairStyle table, List<string> exclusionSlots)
    {
        Dictionary<string, Sprite> tmpMap = new Dictionary<string, Sprite>();
        for (int i = 0; i < table.side.Count; ++i)
        {
            if(exclusionSlots.Contains(table.side[i].slot))
            {
                tmpMap.Add(table.side[i].slot, null);
            }
            else
            {
                tmpMap.Add(table.side[i].slot, m_AvatarAtlas.GetSprite(table.side[i].sprite));
            }
        }
        for (int i = 0; i < table.positive.Count; ++i)
        {
            if (exclusionSlots.Contains(table.positive[i].slot))
            {
                tmpMap.Add(table.positive[i].slot, null);
            }
            else
            {
                tmpMap.Add(table.positive[i].slot, m_AvatarAtlas.GetSprite(table.positive[i].sprite));
            }
        }
        for (int i = 0; i < table.back.Count; ++i)
        {
            if (exclusionSlots.Contains(table.back[i].slot))
            {
                tmpMap.Add(table.back[i].slot, null);
            }
            else
            {
                tmpMap.Add(table.back[i].slot, m_AvatarAtlas.GetSprite(table.back[i].sprite));
            }
        }
        ChangeSlotAttachment(tmpMap);
    }

    /// <summary>
    /// Slots the skeleton does not know are skipped. For each other slot, the attachment name comes
    /// from the setup pose, then from slotMap, then falls back to an empty string.
    /// </summary>
    void ChangeSlotAttachment(Dictionary<string, Sprite> slotAttachments)
    {
        customSkin = customSkin ?? new Skin("custom skin");
        Skeleton skeleton = m_Graphic.Skeleton;
        foreach(var pair in slotAttachments)
        {
            string slotName = pair.Key;
            Sprite spr = pair.Value;
            var slot = skeleton.FindSlot(slotName);
            if (slot == null)
                continue;
            string attachmentName = slot.Data.attachmentName;
            int slotIndex = skeleton.FindSlotIndex(slotName);
            if (attachmentName == null)
            {
                if (slotMap.ContainsKey(slotName))
                {
                    attachmentName = slotMap[slotName];
                }
                else
                {
                    attachmentName = string.Empty;
                }
            }

            Attachment att = null;
            // A sprite removes the custom skin's entry under the resolved name and adds a new
            // region attachment under the sprite's own name, which slotMap then records.
            if (spr != null)
            {
                var attachment = customSkin.GetAttachment(slotIndex, attachmentName);
                if (attachment != null)
                {
                    customSkin.RemoveAttachment(slotIndex, attachmentName);
                }
                float scale = m_Graphic.SkeletonDataAsset.scale;
                // The sprite becomes a premultiplied-alpha atlas region using sourceMaterial, and
                // the attachment is scaled by the skeleton data scale so that it matches skeleton
                // units.
                var newRegion = spr.ToAtlasRegionPMAClone(sourceMaterial);
                att = newRegion.ToRegionAttachment(newRegion.name, scale);
                attachmentName = spr.name;
                customSkin.AddAttachment(slotIndex, attachmentName, att);
                if (!slotMap.ContainsKey(slotName))
                {
                    slotMap.Add(slotName, attachmentName);
                }
                else
                {
                    slotMap[slotName] = attachmentName;
                }
            }
            else
            {
                // A null sprite removes the custom skin's entry under the resolved name and
                // forgets the slot. After the setup-pose reset in RepackSkin, the slot shows its
                // setup attachment, or nothing if it has none.
                customSkin.RemoveAttachment(slotIndex, attachmentName);
                slotMap.Remove(slotName);
            }
        }

        RepackSkin();
    }

    void RepackSkin()
    {
        var skeleton = m_Graphic.Skeleton;
        if (customSkin != null)
        {
            // The default skin is appended first and the custom skin after it, and then everything
            // is packed into one texture; runtimeMaterial and runtimeAtlas receive the results.
            var repackedSkin = new Skin("repacked skin");
            repackedSkin.Append(skeleton.Data.DefaultSkin);
            repackedSkin.Append(customSkin);
            repackedSkin = repackedSkin.GetRepackedSkin("repacked skin", sourceMaterial, out runtimeMaterial, out runtimeAtlas);
            skeleton.SetSkin(repackedSkin);
        }
        skeleton.SetToSetupPose();
        foreach (var pair in slotMap)
        {
            skeleton.SetAttachment(pair.Key, pair.Value);
        }
        m_Graphic.Update(0);
        m_Graphic.OverrideTexture = runtimeAtlas;
        Resources.UnloadUnusedAssets();
    }
}
