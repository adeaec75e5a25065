// Stand-in for UnityEngine's Input, Touch, TouchPhase and KeyCode: no touches or mouse; the host presses keys with Input.PressKey.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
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

        public static int touchCount
        {
            get { return 0; }
        }

        public static Touch[] touches
        {
            get { return new Touch[0]; }
        }

        public static Vector3 mousePosition
        {
            get { return Vector3.zero; }
        }

        public static Touch GetTouch(int index)
        {
            return new Touch();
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
