// Stand-in for the Unity engine: Time, advanced by the stand-in's frame loop (simulated, so
// runs are repeatable), and Input, set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void BeginFrame(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            realtimeSinceStartup += dt;
        }

        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = realtimeSinceStartup = 0;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        private static readonly bool[] s_mouse = new bool[3], s_mouseDown = new bool[3], s_mouseUp = new bool[3];

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => s_keysDown.Contains(key);
        public static bool GetMouseButton(int button) => s_mouse[button];
        public static bool GetMouseButtonDown(int button) => s_mouseDown[button];
        public static bool GetMouseButtonUp(int button) => s_mouseUp[button];

        /// <summary>
        /// The host's part: a key pressed during the next frame.
        /// </summary>
        public static void PressKey(KeyCode key) => s_keysDown.Add(key);

        /// <summary>
        /// The host's part: the pointer (mouse or touch) goes down, moves or goes up at a screen position.
        /// </summary>
        public static void SetPointer(Vector3 position, bool? down)
        {
            mousePosition = position;
            if (down == true && !s_mouse[0]) s_mouseDown[0] = true;
            if (down == false && s_mouse[0]) s_mouseUp[0] = true;
            if (down.HasValue) s_mouse[0] = down.Value;
        }

        internal static void EndFrame()
        {
            s_keysDown.Clear();
            for (int i = 0; i < 3; i++) s_mouseDown[i] = s_mouseUp[i] = false;
        }

        internal static void Reset()
        {
            EndFrame();
            for (int i = 0; i < 3; i++) s_mouse[i] = false;
            mousePosition = Vector3.zero;
        }
    }
}
