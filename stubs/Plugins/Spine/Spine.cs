// Stands in for the Spine runtime (spine-csharp): Skeleton, SkeletonData, Slot, Skin, Attachment, AtlasRegion,
// AnimationState and TrackEntry. No skeleton file is read: a skeleton has the slots its data asset lists, with no
// setup attachments.
// Slot.Data.attachmentName and Skeleton.flipX are public here (internal in spine-csharp, reached from the same assembly).
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Attachment
    {
        public string Name { get; private set; }
        public Attachment(string name) { Name = name; }
    }

    public class RegionAttachment : Attachment
    {
        public AtlasRegion Region;
        public RegionAttachment(string name) : base(name) { }
    }

    public class AtlasRegion
    {
        public string name;
    }

    public class Skin
    {
        public string Name { get; private set; }
        internal readonly Dictionary<(int, string), Attachment> attachments = new Dictionary<(int, string), Attachment>();

        public Skin(string name) { Name = name; }

        public void AddAttachment(int slotIndex, string name, Attachment attachment) { attachments[(slotIndex, name)] = attachment; }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment a;
            return attachments.TryGetValue((slotIndex, name), out a) ? a : null;
        }
    }

    public class SlotData
    {
        public string name;
        public string attachmentName;
    }

    public class Slot
    {
        public SlotData Data { get; private set; }
        public Attachment Attachment;
        public Slot(SlotData data) { Data = data; }
    }

    public class SkeletonData
    {
        internal readonly List<SlotData> slots = new List<SlotData>();
        public Skin DefaultSkin = new Skin("default");
    }

    public class Skeleton
    {
        public SkeletonData Data { get; private set; }
        public bool flipX;
        public List<Slot> Slots { get; } = new List<Slot>();
        Skin skin;

        public Skeleton(SkeletonData data)
        {
            Data = data;
            foreach (var s in data.slots) Slots.Add(new Slot(s));
            SetToSetupPose();
        }

        public Slot FindSlot(string slotName) { return Slots.Find(s => s.Data.name == slotName); }

        public int FindSlotIndex(string slotName) { return Slots.FindIndex(s => s.Data.name == slotName); }

        /// <summary>
        /// Only the skin is stored here, and slots keep their attachments until SetToSetupPose or
        /// SetAttachment; spine-csharp also attaches the new skin's entries to the slots at once.
        /// </summary>
        public void SetSkin(Skin newSkin) { skin = newSkin; }

        public void SetToSetupPose()
        {
            for (int i = 0; i < Slots.Count; i++)
            {
                string name = Slots[i].Data.attachmentName;
                Slots[i].Attachment = name == null ? null : GetAttachment(i, name);
            }
        }

        Attachment GetAttachment(int slotIndex, string name)
        {
            return skin?.GetAttachment(slotIndex, name) ?? Data.DefaultSkin?.GetAttachment(slotIndex, name);
        }

        public void SetAttachment(string slotName, string attachmentName)
        {
            int i = FindSlotIndex(slotName);
            if (i < 0) throw new Exception("Slot not found: " + slotName);
            Attachment a = null;
            if (attachmentName != null && (a = GetAttachment(i, attachmentName)) == null)
                throw new Exception("Attachment not found: " + attachmentName + ", for slot: " + slotName);
            Slots[i].Attachment = a;
        }
    }

    public class TrackEntry
    {
        public string AnimationName;
        public bool Loop;
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            // Any animation name is accepted here, whereas spine-csharp throws when the skeleton
            // data has no animation of that name.
            return tracks[trackIndex] = new TrackEntry { AnimationName = animationName, Loop = loop };
        }
    }
}
