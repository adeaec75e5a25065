/*
 * Gives a three-layer particle burst random bright colours once on wake. It then runs a
 * quarter-second countdown over the red system's duration, which ends by stopping itself.
 */
using UnityEngine;
using System.Collections;

public class ParticleBoom : MonoBehaviour
{
    public ParticleSystem _Particle_Red;
    public ParticleSystem _Particle_Green;
    public ParticleSystem _Particle_Blue;
    private float particle_duration;

    private void Awake()
    {
        setParticle();
    }

    private void setParticle()
    {
        ParticleSystem.MainModule main_red = _Particle_Red.main;
        ParticleSystem.MainModule main_green = _Particle_Green.main;
        ParticleSystem.MainModule main_blue = _Particle_Blue.main;

        // Integer Random.Range excludes its upper bound, so each bright channel is 180 to 249 over
        // 255, about 0.71 to 0.98, with the remaining channel fixed at 0.2.
        main_red.startColor = new Color(Random.Range(180, 250) / 255f, Random.Range(180, 250) / 255f, 0.2f);
        main_green.startColor = new Color(0.2f, Random.Range(180, 250) / 255f, Random.Range(180, 250) / 255f);
        main_blue.startColor = new Color(Random.Range(180, 250) / 255f, 0.2f, Random.Range(180, 250) / 255f);

        particle_duration = main_red.duration;
        StartCoroutine("DestroyParticle");
    }

    IEnumerator DestroyParticle()
    {
        // Example: a 1-second duration drops to 0.75, 0.5, 0.25 and then 0; at 0 it is under 0.1,
        // so StopParticleBoom runs.
        while (particle_duration > 0)
        {
            particle_duration -= 0.25f;
            if (particle_duration < 0.1f)
            {
                StopParticleBoom();
            }
            yield return new WaitForSeconds(0.25f);
        }
    }

    void StopParticleBoom()
    {
        // Stopping by name works because the coroutine was started with the same string.
        StopCoroutine("DestroyParticle");
    }
};
