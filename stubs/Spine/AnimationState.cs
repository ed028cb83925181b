// Stand-in for the Spine runtime's animation state (Spine.Animation, Spine.AnimationState,
// Spine.TrackEntry): which animation plays on which track, looping, its speed, and the entries
// queued behind it, advanced by Update(delta). Nothing is posed or drawn. An animation is a name and
// a duration (from the SkeletonDataAsset's data). A queued entry starts when the entry before it has
// played for its start delay; a delay of 0 or less counts from the end of that entry's animation.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public Animation(string name, float duration)
        {
            Name = name;
            Duration = duration;
        }

        public string Name { get; private set; }
        public float Duration { get; private set; }

        public override string ToString() { return Name; }
    }

    public class TrackEntry
    {
        internal TrackEntry m_Next;

        public Animation Animation { get; internal set; }
        public int TrackIndex { get; internal set; }
        public bool Loop { get; set; }
        public float TimeScale { get; set; } = 1f;
        public float Delay { get; set; }
        public float TrackTime { get; set; }

        public override string ToString() { return Animation == null ? "<none>" : Animation.Name; }
    }

    public class AnimationState
    {
        static readonly Animation s_EmptyAnimation = new Animation("<empty>", 0f);

        readonly List<TrackEntry> m_Tracks = new List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < m_Tracks.Count ? m_Tracks[trackIndex] : null;
        }

        // Replaces the track's current entry and drops the entries queued behind it.
        public TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException("animation", "animation cannot be null.");
            var entry = new TrackEntry { Animation = animation, TrackIndex = trackIndex, Loop = loop };
            while (m_Tracks.Count <= trackIndex) m_Tracks.Add(null);
            m_Tracks[trackIndex] = entry;
            return entry;
        }

        // Queues an entry behind the track's last one, or sets it at once on an empty track.
        public TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException("animation", "animation cannot be null.");
            var last = GetCurrent(trackIndex);
            if (last == null) return SetAnimation(trackIndex, animation, loop);
            while (last.m_Next != null) last = last.m_Next;
            if (delay <= 0f) delay += last.Animation.Duration;
            var entry = new TrackEntry { Animation = animation, TrackIndex = trackIndex, Loop = loop, Delay = delay };
            last.m_Next = entry;
            return entry;
        }

        public TrackEntry SetEmptyAnimation(int trackIndex, float mixDuration)
        {
            return SetAnimation(trackIndex, s_EmptyAnimation, false);
        }

        public void ClearTracks()
        {
            m_Tracks.Clear();
        }

        public void Update(float delta)
        {
            for (int i = 0; i < m_Tracks.Count; i++)
            {
                var entry = m_Tracks[i];
                if (entry == null) continue;
                entry.TrackTime += delta * entry.TimeScale;
                // Hands over to each queued entry whose start has come, carrying the time left over.
                while (entry.m_Next != null && entry.TrackTime >= entry.m_Next.Delay)
                {
                    var next = entry.m_Next;
                    next.TrackTime = (entry.TrackTime - next.Delay) * next.TimeScale / (entry.TimeScale == 0f ? 1f : entry.TimeScale);
                    entry = next;
                }
                m_Tracks[i] = entry;
            }
        }
    }
}
