// Stands in for spine-unity (Spine.Unity): SkeletonDataAsset, AtlasAsset, SkeletonAnimator, SkeletonGraphic and the
// [SpineAnimation] attribute. They keep the skeleton, skin and animation state; nothing is drawn. The skeleton file is
// not read: a data asset lists the names of the skeleton's slots (`slots`, set in the prefab).
using System;
using System.Linq;
using UnityEngine;

namespace Spine.Unity
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SpineAnimation : Attribute { }

    public class AtlasAsset : UnityEngine.Object
    {
        public TextAsset atlasFile;
        public Material[] materials;

        public static AtlasAsset CreateRuntimeInstance(TextAsset atlasText, Texture2D[] textures, Material materialPropertySource, bool initialize)
        {
            // Every material is the same source material and no texture is attached, while
            // spine-unity copies the material per texture and reads the atlas text.
            return new AtlasAsset { atlasFile = atlasText, materials = textures.Select(t => materialPropertySource).ToArray() };
        }

        public void Clear() { }
    }

    public class SkeletonDataAsset : UnityEngine.Object
    {
        public AtlasAsset[] atlasAssets;
        public float scale = 0.01f;
        public string[] slots;
        SkeletonData skeletonData;

        public void Clear() { skeletonData = null; }

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData != null) return skeletonData;
            skeletonData = new SkeletonData();
            foreach (string s in slots ?? new string[0]) skeletonData.slots.Add(new SlotData { name = s });
            return skeletonData;
        }
    }

    public abstract class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        protected Skeleton skeleton;

        public SkeletonDataAsset SkeletonDataAsset
        {
            get { return skeletonDataAsset ?? (skeletonDataAsset = new SkeletonDataAsset()); }
        }

        public Skeleton Skeleton
        {
            get { Initialize(false); return skeleton; }
        }

        public virtual void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            skeleton = new Skeleton(SkeletonDataAsset.GetSkeletonData(false));
        }
    }

    public class SkeletonAnimator : SkeletonRenderer
    {
        public void Update() { }
    }

    public class SkeletonGraphic : SkeletonRenderer
    {
        AnimationState state;

        public Texture OverrideTexture { get; set; }

        public AnimationState AnimationState
        {
            get { Initialize(false); return state; }
        }

        public override void Initialize(bool overwrite)
        {
            if (skeleton != null && !overwrite) return;
            base.Initialize(overwrite);
            state = new AnimationState();
        }

        public void Update() { Update(Time.deltaTime); }

        /// <summary>
        /// No animation is advanced or applied here, whereas spine-unity's update steps the
        /// animation state by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { Initialize(false); }
    }
}
