/*
 * Uses the same volume setup as the ending burst: on Awake, five burst sources get 0.2 and four
 * shot sources 0.1 of the global effect volume, or all are muted when effects are off. An effect
 * volume of 0.5 gives 0.1 and 0.05.
 */
using UnityEngine;

public class BoomOpenBranch : MonoBehaviour
{
    public AudioSource[] audioBurst;
    public AudioSource[] audioShot;

    void Awake()
    {
        if (g.gl.OnEffect == 1)
        {
            for (int i = 0; i < 5; i++)
                audioBurst[i].volume = g.gl.VolumeEffect * 0.2f;

            for (int i = 0; i < 4; i++)
                audioShot[i].volume = g.gl.VolumeEffect * 0.1f;
        }
        else
        {
            for (int i = 0; i < 5; i++)
                audioBurst[i].volume = 0;

            for (int i = 0; i < 4; i++)
                audioShot[i].volume = 0;
        }
    }
}
