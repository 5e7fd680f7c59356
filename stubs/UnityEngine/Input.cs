// Stand-in for the Unity engine: Input (keys, mouse, axes, gyro), fed by the host through Input.Set*.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Escape = 27, Space = 32, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
    }

    public static class Input
    {
        // A press or release made between two frames shows in GetKeyDown/GetKeyUp during the next frame only.
        sealed class Buttons<T>
        {
            readonly HashSet<T> held = new HashSet<T>(), pendingDown = new HashSet<T>(), pendingUp = new HashSet<T>();
            HashSet<T> down = new HashSet<T>(), up = new HashSet<T>();
            public void Set(T b, bool pressed)
            {
                if (pressed ? held.Add(b) : held.Remove(b)) (pressed ? pendingDown : pendingUp).Add(b);
            }
            public void NextFrame()
            {
                down = new HashSet<T>(pendingDown);
                up = new HashSet<T>(pendingUp);
                pendingDown.Clear();
                pendingUp.Clear();
            }
            public bool Held(T b) => held.Contains(b) || down.Contains(b);
            public bool Down(T b) => down.Contains(b);
            public bool Up(T b) => up.Contains(b);
            public void Clear() { held.Clear(); pendingDown.Clear(); pendingUp.Clear(); down.Clear(); up.Clear(); }
        }

        static readonly Buttons<KeyCode> s_keys = new Buttons<KeyCode>();
        static readonly Buttons<int> s_mouse = new Buttons<int>();
        static readonly Dictionary<string, float> s_axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }
        public static Gyroscope gyro { get; } = new Gyroscope();

        public static bool GetKey(KeyCode key) => s_keys.Held(key);
        public static bool GetKeyDown(KeyCode key) => s_keys.Down(key);
        public static bool GetKeyUp(KeyCode key) => s_keys.Up(key);
        public static bool GetMouseButton(int button) => s_mouse.Held(button);
        public static bool GetMouseButtonDown(int button) => s_mouse.Down(button);
        public static bool GetMouseButtonUp(int button) => s_mouse.Up(button);
        // This desktop host has no touch screen: the player's touches come in as the mouse.
        public static int touchCount => 0;
        public static Touch GetTouch(int index) { throw new ArgumentOutOfRangeException(nameof(index)); }
        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float v) ? v : 0f;

        // Host side: what the user does between frames.
        public static void SetKey(KeyCode key, bool pressed) { s_keys.Set(key, pressed); }
        public static void SetMouseButton(int button, bool pressed) { s_mouse.Set(button, pressed); }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }

        internal static void NextFrame() { s_keys.NextFrame(); s_mouse.NextFrame(); }
        internal static void Reset()
        {
            s_keys.Clear();
            s_mouse.Clear();
            s_axes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
