// Stand-in for Spine (spine-csharp): tracks of named animations that last EngineHost.AnimationLengths seconds (1 s by default) and fire Start and Complete.
using System.Collections.Generic;

namespace Spine
{
    public class Animation
    {
        public string Name;
        public float Duration;
    }

    public class TrackEntry
    {
        public int trackIndex;
        public Animation Animation;
        public bool loop;
        public float trackTime;
        internal bool completed;
    }

    public class Skeleton
    {
        /// <summary>
        /// Does nothing here, while spine-csharp resets every bone and slot to its setup pose.
        /// </summary>
        public void SetToSetupPose() { }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Start, Complete;
        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public TrackEntry GetCurrent(int trackIndex) { return trackIndex < tracks.Count ? tracks[trackIndex] : null; }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            float d;
            // An unknown name plays for 1 s here, while spine-csharp throws an ArgumentException
            // when the animation is not found.
            if (!UnityEngine.EngineHost.AnimationLengths.TryGetValue(animationName, out d)) d = 1f;
            var e = new TrackEntry { trackIndex = trackIndex, loop = loop, Animation = new Animation { Name = animationName, Duration = d } };
            while (tracks.Count <= trackIndex) tracks.Add(null);
            tracks[trackIndex] = e;
            if (Start != null) Start(e);
            return e;
        }

        public void ClearTrack(int trackIndex) { if (trackIndex < tracks.Count) tracks[trackIndex] = null; }

        public void ClearTracks() { tracks.Clear(); }

        // Advances every track; Complete fires at the end of a non-loop entry (once) and at each loop end.
        public void Update(float delta)
        {
            foreach (var e in tracks.ToArray())
            {
                if (e == null || e.completed) continue;
                float d = e.Animation.Duration, before = e.trackTime;
                e.trackTime += delta;
                int n;
                if (!e.loop) { n = e.trackTime >= d ? 1 : 0; e.completed = n == 1; }
                else if (d <= 0f) n = 1;
                else n = (int)(e.trackTime / d) - (int)(before / d);
                for (int i = 0; i < n && GetCurrent(e.trackIndex) == e; i++)
                    if (Complete != null) Complete(e);
            }
        }
    }
}

namespace Spine.Unity
{
    using UnityEngine;

    public class SkeletonRenderer : MonoBehaviour
    {
        public Spine.Skeleton skeleton = new Spine.Skeleton();
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public Spine.AnimationState state = new Spine.AnimationState();
        public bool loop;

        public string AnimationName
        {
            get { var e = state.GetCurrent(0); return e == null ? null : e.Animation.Name; }
            set
            {
                if (string.IsNullOrEmpty(value)) state.ClearTrack(0);
                else state.SetAnimation(0, value, loop);
            }
        }

        public virtual void Update() { state.Update(Time.deltaTime); }
    }
}
