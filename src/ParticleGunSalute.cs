/*
 * Recolours three particle systems with new random red, yellow and blue start colours every
 * quarter second. This lasts as long as the red system's duration, which a coroutine started in
 * Start counts down.
 */
using UnityEngine;
using System.Collections;

public class ParticleGunSalute : MonoBehaviour
{
    public ParticleSystem _Particle_Red;
    public ParticleSystem _Particle_Green;
    public ParticleSystem _Particle_Blue;
    float particle_duration;

    void Start()
    {
        setParticle();
    }

    void setParticle()
    {
        particle_duration = _Particle_Red.main.duration;
        StartCoroutine("RandomColor");
    }

    IEnumerator RandomColor()
    {
        while (particle_duration > 0)
        {
            // Float Random.Range includes both ends, so each shade stays in its own narrow band
            // and only the listed channels vary.
            float r_color = Random.Range(0.7f, 0.9f);
            float y_color = Random.Range(0.8f, 1.0f);
            float b_color = Random.Range(0.3f, 0.5f);
            ParticleSystem.MainModule red_main = _Particle_Red.main;
            ParticleSystem.MainModule green_main = _Particle_Green.main;
            ParticleSystem.MainModule blue_main = _Particle_Blue.main;
            red_main.startColor = new Color(r_color, 0, 0);
            green_main.startColor = new Color(y_color, y_color, 0);
            blue_main.startColor = new Color(0, b_color, 1);

            // A 2-second duration gives eight recolours before the count reaches 0 and the
            // coroutine is stopped by name.
            particle_duration -= 0.25f;

            if (particle_duration <= 0)
            {
                StopRandomColorCoroutine();
            }

            yield return new WaitForSeconds(0.25f);
        }
    }

    void StopRandomColorCoroutine()
    {
        StopCoroutine("RandomColor");
    }
}
