/*
 * Steps the attached ParticleSystem by hand each frame using the base class's deltaTime, including
 * children and without restarting.
 */
using UnityEngine;

public class TimeScaleIndepentParticleSystem : TimeScaleIndependentUpdate
{
    ParticleSystem particleSystem;

    void Start()
    {
        particleSystem = GetComponent<ParticleSystem>();
    }

    protected override void Update()
    {
        base.Update();

        particleSystem.Simulate(deltaTime, true, false);
    }
}
