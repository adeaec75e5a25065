// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode: no mouse; the host presses keys with Input.PressKey and taps an object with Input.TapObject.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public Vector2 deltaPosition;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        private static float down_frame_time = float.NaN;

        private static Collider tap_target;
        private static bool tap_pending;
        private static Touch[] tap_touches = new Touch[0];
        private static float touch_frame_time = float.NaN;

        // What a ray from the camera hits while the tap lasts: the tapped object's collider.
        internal static Collider TappedCollider
        {
            get { return TouchesOfThisFrame().Length > 0 ? tap_target : null; }
        }

        public static int touchCount
        {
            get { return TouchesOfThisFrame().Length; }
        }

        public static Touch[] touches
        {
            get { return TouchesOfThisFrame(); }
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static Touch GetTouch(int index)
        {
            return TouchesOfThisFrame()[index];
        }

        // The host's part: one finger taps the object with that collider: the touch begins in the next frame and ends,
        // unmoved, in the frame after.
        public static void TapObject(Collider target)
        {
            tap_target = target;
            tap_pending = true;
        }

        private static Touch[] TouchesOfThisFrame()
        {
            if (Time.time != touch_frame_time)
            {
                touch_frame_time = Time.time;
                if (tap_pending)
                {
                    tap_pending = false;
                    tap_touches = new Touch[] { new Touch { phase = TouchPhase.Began } };
                }
                else if (tap_touches.Length > 0 && tap_touches[0].phase == TouchPhase.Began)
                {
                    tap_touches = new Touch[] { new Touch { phase = TouchPhase.Ended } };
                }
                else
                {
                    tap_touches = new Touch[0];
                }
            }
            return tap_touches;
        }

        // The host's part: a key the player presses (e.g. the Android back key, KeyCode.Escape)
        // reads as down through GetKeyDown in the next frame.
        public static void PressKey(KeyCode key)
        {
            pressed.Add(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            // Each frame has its own Time.time: the first read in a new frame takes the keys
            // pressed since the last frame, and they stay down for the whole of that frame.
            if (Time.time != down_frame_time)
            {
                down.Clear();
                down.UnionWith(pressed);
                pressed.Clear();
                down_frame_time = Time.time;
            }
            return down.Contains(key);
        }
    }
}
