/*
 * Sets this object's burst and shot sound volumes once, on Awake, from the global effect settings.
 * Burst sources get 0.2 and shot sources 0.1 of the effect volume, or all are muted when effects
 * are off.
 */
using UnityEngine;

public class BoomEndingParticle : MonoBehaviour
{
    public AudioSource[] audioBurst;
    public AudioSource[] audioShot;

    void Awake()
    {
        Debug.Log("vol : " + g.gl.VolumeEffect);

        if (g.gl.OnEffect == 1)
        {
            // Only indexes 0 to 4 of audioBurst and 0 to 3 of audioShot are set, so the arrays
            // need at least five and four entries.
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
