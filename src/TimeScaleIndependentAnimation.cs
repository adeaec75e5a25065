/*
 * Plays Animation states by setting their normalizedTime by hand from the base class's deltaTime,
 * rather than letting the Animation component advance them. Play resets the clock and enables the
 * state. Update advances it and, at the end, restarts a looping state or otherwise calls the
 * completion handler once.
 */
using UnityEngine;

public class TimeScaleIndependentAnimation : TimeScaleIndependentUpdate
{
    public bool playOnStart = false;
    public string playOnStartStateName;

    AnimationState currentState;
    System.Action currentCompletionHandler;
    float elapsedTime = 0f;
    bool playing = false;

    Animation animation;

    void Start()
    {
        animation = GetComponent<Animation>();

        if (playOnStart)
        {
            Play(playOnStartStateName);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (playing)
        {
            elapsedTime += deltaTime;
            // Example: 0.5 s into a 2 s state gives 0.25.
            currentState.normalizedTime = elapsedTime / currentState.length;
            if (elapsedTime >= currentState.length)
            {
                playing = false;
                if (currentState.wrapMode == WrapMode.Loop)
                {
                    Play(currentState.name);
                }
                else
                {
                    if (currentCompletionHandler != null)
                        currentCompletionHandler();
                }
            }
        }

    }

    /// <summary>
    /// Needs Start to have run first, since it reads the animation field that Start sets.
    /// </summary>
    public void Play(string stateName, System.Action completionHandler = null)
    {

        elapsedTime = 0f;
        currentState = animation[stateName];
        currentState.normalizedTime = 0f;
        currentState.enabled = true;
        currentState.weight = 1;

        currentCompletionHandler = completionHandler;

        playing = true;
    }
}
