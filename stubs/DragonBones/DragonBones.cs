// Stand-in for DragonBones' Unity runtime: an armature plays named clips of a fixed length (no animation data) and dispatches their events.
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public class EventObject
    {
        public const string LOOP_COMPLETE = "loopComplete";
        public const string COMPLETE = "complete";

        public AnimationState animationState;
    }

    public class AnimationState
    {
        public string name;
        public int playTimes;
        internal float time;
        internal int loops;
    }

    public class Armature
    {
        public readonly Animation animation;
        internal Armature(UnityArmatureComponent owner) { animation = new Animation(owner); }
    }

    public class Animation
    {
        public const float ClipLength = 0.5f, FrameRate = 24f;
        readonly UnityArmatureComponent owner;
        AnimationState state;
        bool playing;

        public float timeScale = 1f;
        public string lastAnimationName { get { return state == null ? null : state.name; } }

        internal Animation(UnityArmatureComponent owner) { this.owner = owner; }

        // playTimes 0 or -1: loop until another clip is played or Stop is called.
        public AnimationState Play(string animationName, int playTimes = -1)
        {
            // Here -1 loops like 0, whereas DragonBones takes -1 to mean the play times set in the
            // animation data.
            state = new AnimationState { name = animationName, playTimes = playTimes };
            playing = true;
            return state;
        }

        public AnimationState GotoAndPlayByFrame(string animationName, uint frame = 0, int playTimes = -1)
        {
            var s = Play(animationName, playTimes);
            s.time = frame / FrameRate % ClipLength;
            return s;
        }

        public void Stop() { playing = false; }

        internal void Advance(float dt)
        {
            if (!playing) return;
            var s = state;
            s.time += dt * timeScale;
            while (playing && state == s && s.time >= ClipLength)
            {
                s.time -= ClipLength;
                bool done = s.playTimes > 0 && ++s.loops >= s.playTimes;
                if (done) playing = false;
                owner.Dispatch(EventObject.LOOP_COMPLETE, s);
                if (done) owner.Dispatch(EventObject.COMPLETE, s);
            }
        }
    }

    public class UnityArmatureComponent : MonoBehaviour, IVisibleRenderer
    {
        readonly Dictionary<string, ListenerDelegate<EventObject>> listeners = new Dictionary<string, ListenerDelegate<EventObject>>();
        Armature _armature;

        public string sortingLayerName = "Default";
        public int sortingOrder;

        public Armature armature { get { return _armature ?? (_armature = new Armature(this)); } }
        public Animation animation { get { return armature.animation; } }

        public void AddEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            ListenerDelegate<EventObject> current;
            listeners.TryGetValue(type, out current);
            listeners[type] = current + listener;
        }

        public void RemoveEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            ListenerDelegate<EventObject> current;
            if (listeners.TryGetValue(type, out current)) listeners[type] = current - listener;
        }

        public bool HasEventListener(string type)
        {
            ListenerDelegate<EventObject> current;
            return listeners.TryGetValue(type, out current) && current != null;
        }

        internal void Dispatch(string type, AnimationState state)
        {
            ListenerDelegate<EventObject> current;
            if (listeners.TryGetValue(type, out current) && current != null) current(type, new EventObject { animationState = state });
        }

        /// <summary>
        /// This advances on unscaled time, while the DragonBones Unity runtime advances its clock
        /// with Time.deltaTime and so follows Time.timeScale.
        /// </summary>
        void Update() { animation.Advance(Time.unscaledDeltaTime); }
    }
}
