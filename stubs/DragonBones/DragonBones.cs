// Stand-in for DragonBones (Unity runtime 5.x): an armature component whose named animations last EngineHost.AnimationLengths seconds (1 s by default) and dispatch COMPLETE after their play count.
using System.Collections.Generic;

namespace DragonBones
{
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public class EventObject
    {
        public const string COMPLETE = "complete";
        public string type;
        public AnimationState animationState;
    }

    public class AnimationData
    {
        public string name;
        public float duration;
    }

    public class AnimationState
    {
        public readonly AnimationData animationData;
        public readonly int playTimes;
        float time;

        internal AnimationState(string name, float duration, int playTimes)
        {
            animationData = new AnimationData { name = name, duration = duration };
            this.playTimes = playTimes;
        }

        public string name { get { return animationData.name; } }
        public float totalTime { get { return animationData.duration; } }
        public bool isCompleted { get; private set; }

        // Time inside the current play; the end time once completed.
        public float currentTime
        {
            get
            {
                if (isCompleted || totalTime <= 0f) return totalTime;
                if (playTimes > 0 && time >= totalTime * playTimes) return totalTime;
                return time % totalTime;
            }
            set { time = value < 0f ? 0f : value; }
        }

        // Returns true when this step finished the play count (forward only; loops never finish).
        internal bool Advance(float dt)
        {
            if (isCompleted) return false;
            time += dt;
            if (time < 0f) time = 0f;
            if (playTimes <= 0 || dt < 0f || time < totalTime * playTimes) return false;
            time = totalTime * playTimes;
            return isCompleted = true;
        }
    }

    public class Animation
    {
        public float timeScale = 1f;
        AnimationState last;

        public string lastAnimationName { get { return last == null ? null : last.name; } }

        // playTimes 0 (and -1, the default) loops forever; n > 0 plays n times then completes.
        public AnimationState Play(string animationName = null, int playTimes = -1)
        {
            // A null name with no earlier animation returns null here; the real runtime may fall
            // back to the armature's default animation in that case.
            if (animationName == null) animationName = lastAnimationName;
            return animationName == null ? null : GotoAndPlayByTime(animationName, 0f, playTimes);
        }

        public AnimationState GotoAndPlayByTime(string animationName, float time = 0f, int playTimes = -1)
        {
            float d;
            // An unknown name plays for 1 s here, while the real runtime warns and returns null. A
            // playTimes of -1 loops forever here, while the real runtime reads -1 as the play
            // count set in the animation data.
            if (!UnityEngine.EngineHost.AnimationLengths.TryGetValue(animationName, out d)) d = 1f;
            last = new AnimationState(animationName, d, playTimes < 0 ? 0 : playTimes);
            last.currentTime = time;
            return last;
        }

        public AnimationState GetState(string animationName) { return last != null && last.name == animationName ? last : null; }

        // Returns the state that finished its play count during this step, else null.
        internal AnimationState AdvanceTime(float dt)
        {
            var s = last;
            return s != null && s.Advance(dt * timeScale) ? s : null;
        }
    }

    public class UnityEventDispatcher<T> : UnityEngine.MonoBehaviour
    {
        Dictionary<string, List<ListenerDelegate<T>>> listeners;

        public void AddEventListener(string type, ListenerDelegate<T> listener)
        {
            if (listeners == null) listeners = new Dictionary<string, List<ListenerDelegate<T>>>();
            List<ListenerDelegate<T>> list;
            if (!listeners.TryGetValue(type, out list)) listeners[type] = list = new List<ListenerDelegate<T>>();
            if (!list.Contains(listener)) list.Add(listener);
        }


        public void DispatchEvent(string type, T eventObject)
        {
            List<ListenerDelegate<T>> list;
            if (listeners == null || !listeners.TryGetValue(type, out list)) return;
            foreach (var l in list.ToArray()) l(type, eventObject);
        }
    }

    public class UnityArmatureComponent : UnityEventDispatcher<EventObject>
    {
        readonly Animation anim = new Animation();

        public Animation animation { get { return anim; } }

        public float timeScale { get { return animation.timeScale; } set { animation.timeScale = value; } }

        public virtual void Update()
        {
            var done = animation.AdvanceTime(UnityEngine.Time.deltaTime);
            // Only COMPLETE is ever dispatched here; the real component also dispatches events
            // such as START and LOOP_COMPLETE.
            if (done != null) DispatchEvent(EventObject.COMPLETE, new EventObject { type = EventObject.COMPLETE, animationState = done });
        }
    }
}
