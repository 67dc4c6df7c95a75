// Stand-in for Spine runtime (Spine, Spine.Unity, Spine.Unity.AttachmentTools): skeletons, skins and animation tracks as plain state; nothing drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation
    {
        public string Name { get; }

        public Animation(string name)
        {
            Name = name;
        }
    }

    public class EventData
    {
        public string Name { get; }

        public EventData(string name)
        {
            Name = name;
        }
    }

    public class Event
    {
        public EventData Data { get; }

        internal Event(EventData data)
        {
            Data = data;
        }
    }

    public class TrackEntry
    {
        internal int TrackIndex { get; }
        public Animation Animation { get; }
        internal bool Loop { get; }
        internal float fTrackTime;
        internal bool bCompleted;

        internal TrackEntry(int trackIndex, Animation animation, bool loop)
        {
            TrackIndex = trackIndex;
            Animation = animation;
            Loop = loop;
        }
    }

    // Keeps the current animation of each track; every animation lasts PlaceholderLength seconds.
    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        public static float PlaceholderLength = 1f;

        readonly SortedDictionary<int, TrackEntry> tracks = new SortedDictionary<int, TrackEntry>();

        public event TrackEntryDelegate Complete;
        /// <summary>
        /// This event is never raised here, because the animations hold no keyed events. The
        /// runtime raises it for each event an animation passes.
        /// </summary>
        public event TrackEntryEventDelegate Event;

        /// <summary>
        /// Any name is accepted and gets a new Animation. The runtime looks the name up in the
        /// skeleton data and throws ArgumentException when it is missing.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry(trackIndex, new Animation(animationName), loop);
            tracks[trackIndex] = entry;
            return entry;
        }

        internal TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            tracks.TryGetValue(trackIndex, out entry);
            return entry;
        }

        internal void ClearTracks()
        {
            tracks.Clear();
        }

        internal void Update(float delta)
        {
            if (PlaceholderLength <= 0f)
                return;
            List<TrackEntry> entries = new List<TrackEntry>(tracks.Values);
            foreach (TrackEntry entry in entries)
            {
                if (entry.bCompleted || GetCurrent(entry.TrackIndex) != entry)
                    continue;
                entry.fTrackTime += delta;
                while (entry.fTrackTime >= PlaceholderLength && GetCurrent(entry.TrackIndex) == entry)
                {
                    if (entry.Loop)
                        entry.fTrackTime -= PlaceholderLength;
                    else
                        entry.bCompleted = true;
                    if (Complete != null)
                        Complete(entry);
                    if (entry.bCompleted)
                        break;
                }
            }
        }
    }

    public class SlotData
    {
        public int Index { get; }
        internal string Name { get; }

        internal SlotData(int index, string name)
        {
            Index = index;
            Name = name;
        }
    }

    public class Attachment
    {
        internal string Name { get; }
        internal Sprite sprite;
        internal Material material;

        internal Attachment(string name)
        {
            Name = name;
        }
    }

    public class Skin
    {
        internal string Name { get; }
        readonly Dictionary<KeyValuePair<int, string>, Attachment> attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();
        // The default skin of a blank skeleton answers for the attachments its art would carry.
        internal bool bPlaceholder;

        public Skin(string name)
        {
            Name = name;
        }

        public void SetAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            KeyValuePair<int, string> key = new KeyValuePair<int, string>(slotIndex, name);
            Attachment attachment;
            if (!attachments.TryGetValue(key, out attachment) && bPlaceholder)
            {
                attachment = new Attachment(name);
                attachments[key] = attachment;
            }
            return attachment;
        }
    }

    public class SkeletonData
    {
        internal string Name { get; }
        readonly List<SlotData> slots = new List<SlotData>();
        readonly List<Skin> skins = new List<Skin>();

        internal SkeletonData(string name)
        {
            Name = name;
            skins.Add(new Skin("default") { bPlaceholder = true });
        }

        /// <summary>
        /// Only the default skin exists here, so any other name gives null. The runtime also finds
        /// every other skin in the exported data.
        /// </summary>
        public Skin FindSkin(string skinName)
        {
            return skins.Find(s => s.Name == skinName);
        }

        // A blank skeleton has whichever slot its art would have: asked slots are added in order.
        public SlotData FindSlot(string slotName)
        {
            SlotData slot = slots.Find(s => s.Name == slotName);
            if (slot == null)
            {
                slot = new SlotData(slots.Count, slotName);
                slots.Add(slot);
            }
            return slot;
        }
    }

    public class Skeleton
    {
        public SkeletonData Data { get; }

        internal Skeleton(SkeletonData data)
        {
            Data = data;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData skeletonData;

        /// <summary>
        /// A blank skeleton named after the asset is built once and kept until Clear. The runtime
        /// loads the asset's exported skeleton data instead.
        /// </summary>
        internal SkeletonData GetSkeletonData()
        {
            if (skeletonData == null)
                skeletonData = new SkeletonData(name);
            return skeletonData;
        }

        public void Clear()
        {
            skeletonData = null;
        }
    }

    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public float timeScale = 1f;

        Spine.AnimationState state;
        Skeleton skeleton;

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (state == null)
                    Initialize(false);
                return state;
            }
        }

        public Skeleton Skeleton
        {
            get
            {
                if (skeleton == null)
                    Initialize(false);
                return skeleton;
            }
        }

        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
        }

        public void Initialize(bool overwrite)
        {
            if (!overwrite && state != null && skeleton != null)
                return;
            // With no skeletonDataAsset this falls back to a blank skeleton named after the
            // object. The runtime leaves the component with no skeleton and no state.
            SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData() : new SkeletonData(name);
            skeleton = new Skeleton(data);
            state = new Spine.AnimationState();
        }

        public void ClearState()
        {
            if (state != null)
                state.ClearTracks();
        }

        void Update()
        {
            if (state != null)
                state.Update(Time.deltaTime * timeScale);
        }
    }
}

namespace Spine.Unity.AttachmentTools
{
    public static class AtlasUtilities
    {
        // Regions made from sprites, kept until ClearCache as the runtime keeps them.
        static readonly Dictionary<Sprite, string> regions = new Dictionary<Sprite, string>();

        static AtlasUtilities()
        {
            PlayerLoop.AddResetHook(ClearCache);
        }

        internal static string ToAtlasRegion(Sprite sprite)
        {
            string region;
            if (!regions.TryGetValue(sprite, out region))
            {
                region = sprite.name;
                regions.Add(sprite, region);
            }
            return region;
        }

        public static void ClearCache()
        {
            regions.Clear();
        }
    }

    public static class AttachmentCloneExtensions
    {
        public static Attachment GetRemappedClone(this Attachment o, Sprite sprite, Material sourceMaterial)
        {
            if (o == null || sprite == null)
                return null;
            AtlasUtilities.ToAtlasRegion(sprite);
            Attachment clone = new Attachment(o.Name);
            clone.sprite = sprite;
            clone.material = sourceMaterial;
            return clone;
        }
    }
}
