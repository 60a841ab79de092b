// Stand-in for the Unity engine (UnityEngine): Input state (mouse, touches, keys) fed by the host through FrameLoop.Tap and the touch calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public float pressure { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
        Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public static class Input
    {
        enum Stage { None, Began, Held, Ended }
        static readonly Queue<(Vector3 pos, bool tap)> s_presses = new Queue<(Vector3, bool)>();
        static readonly Queue<KeyCode> s_keys = new Queue<KeyCode>();
        static Stage s_stage;
        static bool s_autoRelease, s_releaseRequested, s_moved;
        static Vector3 s_mousePos, s_lastPos;
        static KeyCode s_key = KeyCode.None; static Stage s_keyStage;
        static Touch[] s_touches = new Touch[0];
        static int s_finger;

        public static Vector3 mousePosition => s_mousePos;

        /// <summary>
        /// Only button 0 can ever report a press here, and only from a queued press or tap. Unity
        /// also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && s_stage == Stage.Began;

        public static int touchCount => s_touches.Length;
        public static Touch[] touches => (Touch[])s_touches.Clone();
        public static Touch GetTouch(int index) => s_touches[index];

        /// <summary>
        /// At most one key is down per frame here, because BeginFrame starts only one queued key at
        /// a time. Unity can report several keys pressed in the same frame.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) => s_keyStage == Stage.Began && s_key == key;

        internal static void QueueTap(Vector3 p) => s_presses.Enqueue((p, true));
        internal static void QueuePress(Vector3 p) => s_presses.Enqueue((p, false));
        internal static void MoveTouch(Vector3 p) { s_mousePos = p; s_moved = true; }
        internal static void QueueRelease() => s_releaseRequested = true;

        /// <summary>Advances began -> held -> ended -> idle and starts the next queued press or key.</summary>
        internal static void BeginFrame()
        {
            if (s_stage == Stage.Began || s_stage == Stage.Held)
            {
                if (s_autoRelease || s_releaseRequested) { s_stage = Stage.Ended; s_releaseRequested = false; }
                else s_stage = Stage.Held;
            }
            else if (s_presses.Count > 0)
            {
                var (p, tap) = s_presses.Dequeue();
                s_stage = Stage.Began; s_autoRelease = tap; s_mousePos = s_lastPos = p; s_moved = false; s_finger = (s_finger + 1) % 10;
            }
            else s_stage = Stage.None;

            if (s_stage == Stage.None) s_touches = new Touch[0];
            else
            {
                var phase = s_stage == Stage.Began ? TouchPhase.Began : s_stage == Stage.Ended ? TouchPhase.Ended : s_moved ? TouchPhase.Moved : TouchPhase.Stationary;
                // tapCount is always 1 here, whereas Unity counts quick taps that follow one
                // another.
                s_touches = new[] { new Touch { fingerId = s_finger, position = s_mousePos, rawPosition = s_mousePos, deltaPosition = (Vector2)(s_mousePos - s_lastPos), deltaTime = Time.unscaledDeltaTime, phase = phase, tapCount = 1, pressure = 1f } };
                s_lastPos = s_mousePos; s_moved = false;
            }

            if (s_keyStage == Stage.Began) s_keyStage = Stage.Ended;
            else if (s_keys.Count > 0) { s_key = s_keys.Dequeue(); s_keyStage = Stage.Began; }
            else { s_keyStage = Stage.None; s_key = KeyCode.None; }
        }
        internal static void ResetAll()
        {
            s_presses.Clear(); s_keys.Clear(); s_stage = Stage.None; s_keyStage = Stage.None; s_key = KeyCode.None;
            s_autoRelease = s_releaseRequested = s_moved = false;
            s_mousePos = s_lastPos = Vector3.zero; s_touches = new Touch[0]; s_finger = 0;
        }
    }
}
