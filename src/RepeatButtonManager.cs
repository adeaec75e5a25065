/*
 * Fires a UnityEvent at once on press and again on a timer while the button is held, optionally
 * shortening the gap each time; release or destruction stops it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using System.Collections;

public class RepeatButtonManager : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public float _RepeatInterval = 0.1f;
    public bool _RepeatAcceleration;
    public UnityEvent _Event;
    private float repeat_speed;
    private bool is_repeat;

    public void OnPointerDown(PointerEventData eventData)
    {
        // The flag keeps a second press from starting a parallel coroutine.
        if (!is_repeat)
        {
            is_repeat = true;
            repeat_speed = _RepeatInterval;
            StartCoroutine("OnRepeat");
        }
    }

    IEnumerator OnRepeat()
    {
        while (true)
        {
            _Event.Invoke();
            // With acceleration, 0.1 becomes 0.09, then 0.081 and so on; shrinking stops once the
            // interval is at or below 0.02, which the last step can undershoot slightly.
            if (_RepeatAcceleration && repeat_speed > 0.02f)
                repeat_speed *= 0.9f;
            yield return new WaitForSeconds(repeat_speed);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        is_repeat = false;
        StopCoroutine("OnRepeat");
    }

    void OnDestroy()
    {
        StopCoroutine("OnRepeat");
    }
}
