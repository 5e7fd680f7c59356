// Stand-in for the Unity engine: Input (keys, mouse, touches, axes, gyro), fed by the host through Input.Set*.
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
        // The host's fingers as this frame sees them (phases and deltas as Unity computes them).
        public static int touchCount => s_frameTouches.Count;
        public static Touch GetTouch(int index) => s_frameTouches[index];
        public static float GetAxis(string axisName) => s_axes.TryGetValue(axisName, out float v) ? v : 0f;

        // Host side: what the user does between frames.
        public static void SetKey(KeyCode key, bool pressed) { s_keys.Set(key, pressed); }
        public static void SetMouseButton(int button, bool pressed) { s_mouse.Set(button, pressed); }
        public static void SetMousePosition(Vector3 position) { mousePosition = position; }
        public static void SetAxis(string axisName, float value) { s_axes[axisName] = value; }
        // Puts finger fingerId down at position, or moves it there while it is down; down false lifts it.
        public static void SetTouch(int fingerId, Vector2 position, bool down)
        {
            Finger f = s_fingers.Find(x => x.id == fingerId);
            if (f == null && down) s_fingers.Add(f = new Finger { id = fingerId, pos = position, framePos = position, began = true });
            if (f == null) return;
            f.pos = down ? position : f.pos;
            f.lifted |= !down;
        }

        sealed class Finger { public int id; public Vector2 pos, framePos; public bool began, lifted; }
        static readonly List<Finger> s_fingers = new List<Finger>();
        static readonly List<Touch> s_frameTouches = new List<Touch>();

        // A finger put down shows Began for one frame, then Moved (by its delta since the last
        // frame) or Stationary, and Ended in the frame after it is lifted.
        static void NextTouches()
        {
            s_frameTouches.Clear();
            foreach (Finger f in s_fingers.ToArray())
            {
                TouchPhase phase = f.began ? TouchPhase.Began : f.lifted ? TouchPhase.Ended : f.pos == f.framePos ? TouchPhase.Stationary : TouchPhase.Moved;
                s_frameTouches.Add(new Touch { fingerId = f.id, position = f.pos, deltaPosition = f.began ? Vector2.zero : f.pos - f.framePos, phase = phase });
                f.framePos = f.pos;
                if (phase == TouchPhase.Ended) s_fingers.Remove(f);
                f.began = false;
            }
        }

        internal static void NextFrame() { s_keys.NextFrame(); s_mouse.NextFrame(); NextTouches(); }
        internal static void Reset()
        {
            s_keys.Clear();
            s_mouse.Clear();
            s_axes.Clear();
            s_fingers.Clear();
            s_frameTouches.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
