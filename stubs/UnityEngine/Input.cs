// Stand-in for Unity's Input: the host sets keys, mouse, axes and touches; GetKeyDown and
// GetMouseButtonDown/Up are true only in the first frame after a change.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape, Space,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow, DownArrow, RightArrow, LeftArrow
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        private static HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
        private static readonly bool[] buttons = new bool[3];
        private static readonly bool[] previousButtons = new bool[3];
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; set; }

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        public static void SetMouseButton(int button, bool down)
        {
            buttons[button] = down;
        }

        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        public static void SetTouches(params Touch[] newTouches)
        {
            touches = newTouches;
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key) && !previousKeys.Contains(key);
        }

        public static bool GetKeyDown(string name)
        {
            // The name must match a KeyCode member, case ignored, so Unity key names such as "up"
            // throw here.
            return GetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
        }

        public static bool GetMouseButton(int button)
        {
            return buttons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return buttons[button] && !previousButtons[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !buttons[button] && previousButtons[button];
        }

        public static float GetAxis(string axisName)
        {
            float value;
            return axes.TryGetValue(axisName, out value) ? value : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            // No smoothing exists here, so the raw and smoothed values are the same, unlike Unity.
            return GetAxis(axisName);
        }

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        internal static void EndFrame()
        {
            previousKeys = new HashSet<KeyCode>(keys);
            Array.Copy(buttons, previousButtons, buttons.Length);
        }
    }
}
