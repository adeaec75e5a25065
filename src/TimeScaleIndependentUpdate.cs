using UnityEngine;

/// <summary>
/// Base for components that advance on real time: deltaTime is the realtimeSinceStartup step
/// since the previous Update.
/// </summary>
public class TimeScaleIndependentUpdate : MonoBehaviour
{
    float previousTimeSinceStartup;

    public float deltaTime { get; private set; }

    void Awake()
    {
        previousTimeSinceStartup = Time.realtimeSinceStartup;
    }

    protected virtual void Update()
    {
        float realtimeSinceStartup = Time.realtimeSinceStartup;
        deltaTime = realtimeSinceStartup - previousTimeSinceStartup;
        previousTimeSinceStartup = realtimeSinceStartup;
    }
}
