// Stand-in for UnityEngine's Animation, AnimationState and WrapMode: keep per-clip settings; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2
    }

    public class AnimationState
    {
        public bool enabled;
        public float length = 1f;
        public string name;
        public float normalizedTime;
        public float speed = 1f;
        public float weight;
        public WrapMode wrapMode;
    }

    public class Animation : Behaviour
    {
        private readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            // An unknown name creates and stores a new state here, unlike Unity, which returns
            // null.
            get
            {
                AnimationState state;
                if (!states.TryGetValue(name, out state))
                {
                    state = new AnimationState();
                    state.name = name;
                    states.Add(name, state);
                }
                return state;
            }
        }

        // Plays the clip named after the object, from its start.
        public bool Play()
        {
            AnimationState state = this[name];
            state.enabled = true;
            state.weight = 1f;
            state.normalizedTime = 0f;
            return true;
        }
    }
}
