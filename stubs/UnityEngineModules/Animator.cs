// Stand-in for UnityEngine's Animator: takes the states played and the triggers set; nothing moves.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
        }

        public void SetTrigger(string name)
        {
        }

        public void ResetTrigger(string name)
        {
        }
    }
}
