// Stand-in for UnityEngine's Animation, AnimationState and WrapMode: keep play state and per-clip settings; nothing moves.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Once = 1,
        Loop = 2,
        Default = 0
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

        public bool isPlaying { get; private set; }

        public AnimationState this[string name]
        {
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

        public bool Play()
        {
            return Play(name);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            state.enabled = true;
            state.weight = 1f;
            state.normalizedTime = 0f;
            isPlaying = true;
            return true;
        }
    }
}
