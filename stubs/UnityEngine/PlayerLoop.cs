// Stand-in for Unity's engine (UnityEngine), not the engine itself: the frame loop, scenes,
// time, input and the application, driven by the host (the example or a test).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<KeyValuePair<float, Object>> destroys = new List<KeyValuePair<float, Object>>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static bool building;

        // one builder per build index, run by Application.LoadLevel
        public static readonly Dictionary<int, Action> Scenes = new Dictionary<int, Action>();
        public static bool quit;

        internal class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public float resumeAt;
        }

        internal static IEnumerable<GameObject> Live() => objects.Where(g => g.live).ToArray();

        static IEnumerable<MonoBehaviour> Running() =>
            Live().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled && b.on).ToArray();

        // a template outside the scene: no messages, not found, not destroyed by LoadLevel
        public static GameObject Prefab(string name)
        {
            return new GameObject(name) { prefab = true };
        }

        // the scene builder runs with messages held back, then the scene wakes as a whole
        static void Build(Action builder)
        {
            building = true;
            try { builder(); }
            finally { building = false; }
            foreach (var go in Live().Where(g => g.transform.parent == null))
                go.Refresh();
        }

        public static void Frame()
        {
            // Each frame runs exactly one fixed step and deltaTime always equals fixedDeltaTime,
            // whereas in Unity the number of fixed steps and deltaTime follow real time.
            Time.time += Time.fixedDeltaTime;
            StartDue();
            foreach (var b in Running())
                b.Send("FixedUpdate");
            Physics2D.Step();
            StartDue();
            foreach (var b in Running())
                b.Send("Update");
            foreach (var c in coroutines.ToArray())
                if (Time.time >= c.resumeAt)
                {
                    coroutines.Remove(c);
                    Resume(c);
                }
            foreach (var d in destroys.Where(d => d.Key <= Time.time).ToArray())
            {
                destroys.Remove(d);
                Remove(d.Value);
            }
            Input.pressed.Clear();
        }

        // the editor calls only Update of [ExecuteInEditMode] behaviours, without Start
        public static void EditorFrame()
        {
            foreach (var b in Running().Where(b => b.GetType().IsDefined(typeof(ExecuteInEditMode), true)))
                b.Send("Update");
        }

        static void StartDue()
        {
            foreach (var b in Running().Where(b => !b.started))
            {
                b.started = true;
                b.Send("Start");
            }
        }

        internal static void Resume(Coroutine c)
        {
            if (c.owner == null || !c.owner.gameObject.activeInHierarchy)
                return;
            try
            {
                if (!c.routine.MoveNext())
                    return;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(c.owner.GetType().Name + " coroutine: " + e);
                return;
            }
            // Only WaitForSeconds delays a coroutine here; a yielded nested coroutine or other
            // instruction is not waited for, unlike Unity.
            c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
            coroutines.Add(c);
        }

        internal static void Remove(Object obj)
        {
            GameObject go = obj is Component c ? c.gameObject : obj as GameObject;
            if (go == null)
                return;
            go.transform.SetParent(null);
            Disable(go);
            foreach (var g in Hierarchy(go))
            {
                // No OnDestroy message is sent, unlike Unity.
                g.destroyed = true;
                g.components.ForEach(k => k.destroyed = true);
                objects.Remove(g);
            }
        }

        static IEnumerable<GameObject> Hierarchy(GameObject go) =>
            new[] { go }.Concat(go.transform.children.SelectMany(t => Hierarchy(t.gameObject)));

        static void Disable(GameObject go)
        {
            foreach (var b in Hierarchy(go).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.on).ToArray())
            {
                b.on = false;
                b.Send("OnDisable");
            }
        }

        internal static void Load(int index)
        {
            foreach (var go in Live().Where(g => g.transform.parent == null && !g.keep))
                Remove(go);
            Build(Scenes[index]);
        }

        internal static void Quit()
        {
            foreach (var go in Live().Where(g => g.transform.parent == null))
                Disable(go);
            // Unity would also send OnApplicationQuit; this stub only disables behaviours and sets
            // the flag.
            quit = true;
        }
    }

    public static class Application
    {
        public static void LoadLevel(int index) => PlayerLoop.Load(index);
        public static void Quit() => PlayerLoop.Quit();
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
        public static float deltaTime => fixedDeltaTime;
    }

    public enum KeyCode { Space, W, UpArrow }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        // the host presses a key for the next frame
        public static void Press(KeyCode key) => pressed.Add(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
