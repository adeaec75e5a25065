/*
 * Controls a rain effect through the first ParticleSystem found on this object or its children,
 * which Awake caches. Callers play, pause and fast-forward the effect and set its density.
 */
using UnityEngine;

public class RainParticle : MonoBehaviour
{
    Transform tr;
    Transform tr_target;
    Transform tr_particle;
    ParticleSystem _particle;
    float original_rot_x;

    void Awake()
    {
        tr = transform;
        _particle = tr.GetComponentInChildren<ParticleSystem>();
        tr_particle = _particle.transform;
        original_rot_x = tr_particle.localEulerAngles.x;
    }

    void Update()
    {
    }

    public void PlayReplay()
    {
        // Clear removes any existing particles so that the replay starts from empty.
        _particle.Clear();
        _particle.Play();
    }

    public void PauseReplay()
    {
        _particle.Pause();
    }

    public void SetStrength(float strength)
    {
        // Strength is clamped to 0 to 1 and mapped linearly onto 100 to 1000 particles per second,
        // so 0.5 gives 550.
        strength = Mathf.Clamp01(strength);

        ParticleSystem.EmissionModule emission = _particle.emission;
        emission.rateOverTime = Mathf.Lerp(100, 1000, strength);
    }

    public void PauseParticle()
    {
        // Simulate advances the system by one second and leaves it paused.
        _particle.Simulate(1);
    }

    public void PlayParticle()
    {
        _particle.Play();
    }

    public void SimulateParticle(float time)
    {
        _particle.Simulate(time);
        _particle.Play();
    }
}
