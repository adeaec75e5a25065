/*
 * Plays a ship's docking animation once, forward or backward. SetAnimation looks up the clip state
 * named after the Animation's GameObject, so the clip and the object must share a name. A value of
 * 0 plays it forward from the start and 1 plays it backward from the end; any other value starts
 * at time 0 running backward.
 */
using UnityEngine;

public class ShipAnimationByBulk : MonoBehaviour
{
    public Animation _AnimationBulk;
    public AnimationState _AnimationStateBulk;

    public void SetAnimation(int ani_type)
    {
        // Entering / Leaving
        _AnimationStateBulk = _AnimationBulk[_AnimationBulk.name];
        // ani_type 을 받아와 입항 출항 자동 결정
        if (ani_type == 0) // in
        {
            _AnimationStateBulk.normalizedTime = 0f;
            _AnimationStateBulk.speed = 1;
        }
        else if(ani_type == 1) // out
        {
            _AnimationStateBulk.normalizedTime = 1f;
            _AnimationStateBulk.speed = -1;
        }
        else
        {
            _AnimationStateBulk.normalizedTime = 0f;
            _AnimationStateBulk.speed = -1f;
        }

        _AnimationStateBulk.wrapMode = WrapMode.Once;
        _AnimationBulk.Play();
    }
};
