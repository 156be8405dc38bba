// Stand-in for the Unity engine: the scene's objects and the frame loop that the host steps, with
// the clock, the input, the log and the scene loading that the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Holds the scene's objects and steps their frames; the host registers a builder for each
    /// build index and presses the input.
    /// </summary>
    public static class Engine
    {
        class Routine
        {
            public IEnumerator steps;
            public double at;
            public int frame;
        }

        public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();

        internal static readonly List<GameObject> m_Objects = new List<GameObject>();
        internal static double m_Time;

        static int m_Frame;
        static readonly HashSet<MonoBehaviour> m_Awoken = new HashSet<MonoBehaviour>();
        static readonly HashSet<MonoBehaviour> m_Started = new HashSet<MonoBehaviour>();
        static readonly List<Routine> m_Routines = new List<Routine>();
        static readonly List<(MonoBehaviour target, string method, double at)> m_Invokes = new List<(MonoBehaviour, string, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> m_Methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>
        /// Every object of the scene, active or not.
        /// </summary>
        public static IEnumerable<GameObject> objects => m_Objects;

        /// <summary>
        /// One frame: Awake once for what is newly active, Start before the first Update, Update,
        /// then the coroutines and invokes that are due.
        /// </summary>
        public static void Step(float deltaTime)
        {
            m_Time += deltaTime;
            m_Frame++;
            Time.deltaTime = deltaTime;
            Input.NextFrame();

            var behaviours = Live<MonoBehaviour>().ToList();
            foreach (var b in behaviours)
                if (m_Awoken.Add(b)) Call(b, "Awake");
            foreach (var b in behaviours)
                if (b.gameObject.activeInHierarchy && m_Started.Add(b)) Call(b, "Start");
            foreach (var b in behaviours)
                if (b.gameObject.activeInHierarchy) Call(b, "Update");

            foreach (var r in m_Routines.ToArray())
                if (r.frame < m_Frame && r.at <= m_Time && m_Routines.Contains(r)) Resume(r);
            foreach (var i in m_Invokes.ToArray())
                if (i.at <= m_Time && m_Invokes.Remove(i)) Call(i.target, i.method);
        }

        internal static IEnumerable<T> Live<T>()
        {
            return m_Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.m_Components.OfType<T>());
        }

        internal static void StartCoroutine(IEnumerator steps)
        {
            var r = new Routine { steps = steps };
            m_Routines.Add(r);
            Resume(r);
        }

        static void Resume(Routine r)
        {
            if (!r.steps.MoveNext())
            {
                m_Routines.Remove(r);
                return;
            }
            var wait = r.steps.Current as WaitForSeconds;
            r.at = m_Time + (wait != null ? wait.m_Seconds : 0);
            r.frame = m_Frame;
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay)
        {
            m_Invokes.Add((target, method, m_Time + delay));
        }

        /// <summary>
        /// Calls a method without parameters by name, at any access level; false when there is none.
        /// </summary>
        internal static bool Call(object target, string method)
        {
            var key = (target.GetType(), method);
            MethodInfo info;
            if (!m_Methods.TryGetValue(key, out info))
                m_Methods[key] = info = key.Item1.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            info?.Invoke(target, null);
            return info != null;
        }

        /// <summary>
        /// Destroys every object of the scene, with its coroutines and invokes, and builds the scene
        /// registered for index.
        /// </summary>
        internal static void Load(int index)
        {
            Log("LoadScene " + index);
            foreach (var o in m_Objects) o.m_Destroyed = true;
            m_Objects.Clear();
            m_Awoken.Clear();
            m_Started.Clear();
            m_Routines.Clear();
            m_Invokes.Clear();
            scenes[index]();
        }

        /// <summary>
        /// One line of what a player would see or hear, with the time.
        /// </summary>
        internal static void Log(string text)
        {
            Console.WriteLine($"{Time.time,7:0.00}  {text}");
        }
    }

    public static class Time
    {
        public static float time => (float)Engine.m_Time;
        public static float deltaTime { get; internal set; }
    }

    public static class Input
    {
        static bool m_Mouse, m_Key, m_PressedMouse, m_PressedKey;

        public static bool anyKeyDown => m_Key;

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && m_Mouse;
        }

        /// <summary>
        /// The host's press, seen in the next frame: a click is mouse button 0 and a key, a key only a key.
        /// </summary>
        public static void Press(bool mouse)
        {
            m_PressedMouse |= mouse;
            m_PressedKey = true;
        }

        internal static void NextFrame()
        {
            m_Mouse = m_PressedMouse;
            m_Key = m_PressedKey;
            m_PressedMouse = m_PressedKey = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Log(message.ToString());
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            Engine.Log("Application.Quit");
            quitting?.Invoke();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.Load(sceneBuildIndex);
        }
    }
}
