// Stand-in for Unity's player loop and its host-facing services (UnityEngine): EngineLoop is
// this stand-in's own entry point, through which the host (the example, the tests) starts a fresh
// world, feeds touches and keys, and runs frames. Time, Input, Screen, Debug and Application are
// what the scripts read.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool buildingAsset;
        public static bool quitRequested;
        /// <summary>The finger ids that the host says are over the UI.</summary>
        public static readonly HashSet<int> pointersOverUI = new HashSet<int>();
        private static Touch[] nextTouches = new Touch[0];
        private static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>();

        /// <summary>Starts a fresh world: no object, coroutine, time, input or cached asset is left.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray()) Object.Destroy(go);
            objects.Clear();
            coroutines.Clear();
            Resources.cache.Clear();
            RenderTexture.active = null;
            Time.deltaTime = Time.time = 0;
            Time.frameCount = 0;
            Input.touches = nextTouches = new Touch[0];
            Input.keysDown.Clear();
            nextKeys.Clear();
            Input.mousePosition = Vector3.zero;
            pointersOverUI.Clear();
            Screen.width = 1920;
            Screen.height = 1080;
            quitRequested = false;
        }

        /// <summary>The touches of the next frame only.</summary>
        public static void SetTouches(params Touch[] touches) { nextTouches = touches; }
        /// <summary>A key that is down on the next frame only.</summary>
        public static void PressKey(KeyCode key) { nextKeys.Add(key); }

        public static void ApplicationFocus(bool hasFocus)
        {
            foreach (MonoBehaviour mb in LiveBehaviours()) mb.Call("OnApplicationFocus", hasFocus);
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            return objects.ToArray().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>One frame: time, input, Start, Update, then coroutines.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Time.frameCount++;
            Input.NextFrame(nextTouches, nextKeys);
            nextTouches = new Touch[0];
            nextKeys.Clear();

            List<MonoBehaviour> pending;
            while ((pending = LiveBehaviours().Where(mb => mb.enabled && !mb.started && !mb.destroyed).ToList()).Count > 0)
                foreach (MonoBehaviour mb in pending) { mb.started = true; mb.Call("Start"); }
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.enabled && mb.started && !mb.destroyed && mb.gameObject.activeInHierarchy) mb.Call("Update");
            foreach (Coroutine co in coroutines.ToArray())
                if (!co.done && co.owner.destroyed) co.done = true;
                else if (!co.done && Time.frameCount >= co.resumeFrame && Time.time >= co.resumeAt) co.Step();
            coroutines.RemoveAll(co => co.done);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
        public static float timeSinceLevelLoad { get { return time; } }
        public static float realtimeSinceStartup { get { return time; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { D, F, G }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return touches.Length; } }
        public static Touch GetTouch(int index) { return touches[index]; }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
        // The mouse is simulated from touch 0, as Unity does on a phone.
        public static bool GetMouseButtonDown(int button) { return button == 0 && touches.Length > 0 && touches[0].phase == TouchPhase.Began; }
        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && touches.Length > 0 && (touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled);
        }

        internal static void NextFrame(Touch[] next, HashSet<KeyCode> keys)
        {
            touches = next;
            if (touches.Length > 0) mousePosition = touches[0].position;
            keysDown.Clear();
            keysDown.UnionWith(keys);
        }
    }

    public static class Screen
    {
        /// <summary>Set by the host; 1920x1080 in a fresh world.</summary>
        public static int width = 1920, height = 1080;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine(message); }
    }

    public static class Application
    {
        public static string dataPath { get { return AppContext.BaseDirectory; } }
        /// <summary>Ends the host's loop: the host reads EngineLoop.quitRequested.</summary>
        public static void Quit() { EngineLoop.quitRequested = true; }
    }
}
