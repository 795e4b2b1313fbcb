// Stand-in for the Unity engine, not Unity: the frame loop, time, input and what the host reads
// back. Host is the stand-in's own door for the program that plays Unity's part, and for tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Steps frames in Unity's order and records what the screen and speakers would show.
    /// </summary>
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly HashSet<(CharacterController, Collider)> touching = new HashSet<(CharacterController, Collider)>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Clip names in the order they were played.</summary>
        public static readonly List<string> Sounds = new List<string>();
        /// <summary>GUI labels drawn in the last frame.</summary>
        public static readonly List<string> Labels = new List<string>();
        /// <summary>Messages given to Debug.LogError.</summary>
        public static readonly List<string> Errors = new List<string>();
        /// <summary>The scene a LoadScene last asked for, or null.</summary>
        public static string LoadedScene;

        /// <summary>
        /// Destroys every object and clears time, input and the records, as a fresh engine.
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in objects) MarkDestroyed(go);
            objects.Clear();
            pendingAwake.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            touching.Clear();
            Sounds.Clear();
            Labels.Clear();
            Errors.Clear();
            LoadedScene = null;
            Time.Reset();
            Input.Reset();
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
            Random.InitState(0);
        }

        public static void Hold(KeyCode key) { if (Input.held.Add(key)) Input.down.Add(key); }
        public static void Release(KeyCode key) => Input.held.Remove(key);
        public static void Press(KeyCode key) { Input.down.Add(key); Input.pressed.Add(key); }
        public static void Click() => Input.mouseDown = true;
        public static void SetMouse(float x, float y) { Input.mouseX = x; Input.mouseY = y; }

        /// <summary>
        /// One frame: Awake and Start, triggers, Update, coroutines, agents, OnGUI, destroys, then
        /// the one-frame input clears.
        /// </summary>
        public static void Step(float seconds)
        {
            Time.Advance(seconds);

            // Awake is sent here, at the start of a stepped frame, including to behaviours queued
            // during this loop. Unity instead runs Awake inside AddComponent on an active object.
            while (pendingAwake.Count > 0)
            {
                List<MonoBehaviour> batch = pendingAwake.ToList();
                pendingAwake.Clear();
                foreach (MonoBehaviour mb in batch) Send(mb, "Awake");
            }
            foreach (MonoBehaviour mb in Live().Where(b => !b.started))
            {
                if (!mb.enabled || !mb.gameObject.activeInHierarchy) continue;
                mb.started = true;
                Send(mb, "Start");
            }

            UpdateTriggers();

            foreach (MonoBehaviour mb in Live())
                if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "Update");

            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.done || c.lastStepFrame == Time.frameCount) continue;
                if (c.waitFor != null && !c.waitFor.done) continue;
                if (Time.time < c.resumeAt) continue;
                Advance(c);
            }
            coroutines.RemoveAll(c => c.done);

            foreach (GameObject go in objects.ToList())
                foreach (UnityEngine.AI.NavMeshAgent agent in go.components.OfType<UnityEngine.AI.NavMeshAgent>())
                    if (agent.enabled && go.activeInHierarchy) agent.Move(Time.deltaTime);

            Labels.Clear();
            foreach (MonoBehaviour mb in Live())
                if (mb.started && mb.enabled && mb.gameObject.activeInHierarchy) Send(mb, "OnGUI");

            foreach (Object obj in destroyQueue.ToList())
            {
                if (obj is GameObject go)
                {
                    go.transform.parent?.children.Remove(go.transform);
                    MarkDestroyed(go);
                }
                else if (obj is Component c)
                {
                    c.gameObject.components.Remove(c);
                    c.destroyed = true;
                }
            }
            destroyQueue.Clear();
            objects.RemoveAll(go => go.destroyed);
            EndInactiveCoroutines();

            Input.EndFrame();
        }

        static List<MonoBehaviour> Live() => objects.SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform child in go.transform.children) MarkDestroyed(child.gameObject);
        }

        /// <summary>
        /// Sends a message found by name, private ones too; an exception is logged, as Unity does.
        /// </summary>
        static void Send(MonoBehaviour target, string message, params object[] args)
        {
            if (!messages.TryGetValue((target.GetType(), message), out MethodInfo method))
            {
                method = target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                messages[(target.GetType(), message)] = method;
            }
            if (method == null || target.destroyed) return;
            try
            {
                method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }

        static void UpdateTriggers()
        {
            List<Collider> colliders = objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<Collider>()).Where(c => c.enabled).ToList();
            var now = new HashSet<(CharacterController, Collider)>();
            foreach (CharacterController cc in colliders.OfType<CharacterController>())
                foreach (Collider trigger in colliders)
                    if (trigger.isTrigger && trigger != cc && cc.Overlaps(trigger)) now.Add((cc, trigger));

            // Enter and exit go only to scripts on the trigger's own object, and only for
            // CharacterController pairs. Unity also sends them to the other collider's object and
            // counts Rigidbody pairs.
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList())
                foreach (MonoBehaviour mb in pair.Item2.gameObject.components.OfType<MonoBehaviour>().ToList())
                    Send(mb, "OnTriggerEnter", pair.Item1);
            foreach (var pair in touching.Where(p => !now.Contains(p)).ToList())
                if (!pair.Item2.destroyed)
                    foreach (MonoBehaviour mb in pair.Item2.gameObject.components.OfType<MonoBehaviour>().ToList())
                        Send(mb, "OnTriggerExit", pair.Item1);
            touching.Clear();
            touching.UnionWith(now);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        /// <summary>
        /// Runs the body to its next yield and notes what it waits for.
        /// </summary>
        static void Advance(Coroutine c)
        {
            c.lastStepFrame = Time.frameCount;
            c.waitFor = null;
            c.resumeAt = Time.time;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                c.done = true;
                return;
            }
            if (c.routine.Current is WaitForSeconds wait) c.resumeAt = Time.time + wait.seconds;
            else if (c.routine.Current is Coroutine inner) c.waitFor = inner;
        }

        internal static void EndInactiveCoroutines()
        {
            foreach (Coroutine c in coroutines)
                if (!c.owner.gameObject.activeInHierarchy) c.done = true;
        }

        internal static void Played(AudioClip clip)
        {
            if (clip != null) Sounds.Add(clip.name);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float seconds)
        {
            frameCount++;
            unscaledDeltaTime = seconds;
            deltaTime = seconds * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = unscaledDeltaTime = time = 0f;
            frameCount = 0;
            timeScale = 1f;
        }
    }

    public enum KeyCode
    {
        None,
        A,
        D,
        E,
        S,
        W,
        Tab,
        LeftShift,
        LeftControl
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        internal static bool mouseDown;
        internal static float mouseX, mouseY;

        public static bool GetKey(KeyCode key) => held.Contains(key) || pressed.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Only the left button is modelled; any other button gives false, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;

        /// <summary>
        /// Horizontal from A and D, Vertical from S and W, unsmoothed; the mouse axes as set for
        /// this frame.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                // Unity's default axes also read the arrow keys and ease toward ±1 over several
                // frames. Here only these letters count, and the value jumps straight to 1, 0 or
                // -1.
                case "Horizontal": return (GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.A) ? 1f : 0f);
                case "Vertical": return (GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.S) ? 1f : 0f);
                case "Mouse X": return mouseX;
                case "Mouse Y": return mouseY;
                // An unknown axis gives 0 here; Unity throws an ArgumentException for an axis that
                // is not set up.
                default: return 0f;
            }
        }

        internal static void EndFrame()
        {
            down.Clear();
            pressed.Clear();
            mouseDown = false;
            mouseX = mouseY = 0f;
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message)
        {
            Host.Errors.Add(message?.ToString());
            Console.Error.WriteLine(message);
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed here; Unity reports the real window or display size.
        /// </summary>
        public static int width { get; } = 1920;
        public static int height { get; } = 1080;
    }

    public enum CursorLockMode
    {
        None,
        Locked
    }

    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Records the name for the host; no scene is loaded.
        /// </summary>
        public static void LoadScene(string sceneName) => Host.LoadedScene = sceneName;
    }
}
