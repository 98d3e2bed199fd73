// Stand-in for Unity (not the engine): the host's part. It loads a scene (Awake once the scene's
// fields are set) and runs the player loop: Start before Update in creation order, then the
// engine's own animations and sounds; and it hands the application messages to every script.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        internal static List<Component> components = new List<Component>();
        static bool loading;
        static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

        // A new scene: what is created until EndScene waits for its Awake.
        public static void BeginScene()
        {
            components.Clear();
            loading = true;
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            Input.touches = new Touch[0];
            Input.acceleration = Vector3.zero;
            AudioListener.pause = false;
            AndroidJavaObject.mediaPlayers.Clear();
        }

        // The scene's fields are set: Awake runs on every script in creation order.
        public static void EndScene()
        {
            loading = false;
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && c)
                {
                    Awaken((MonoBehaviour)c);
                }
            }
        }

        // A prefab lives outside the scene: it never gets Awake, Start or Update itself.
        public static void MakePrefab(GameObject root)
        {
            foreach (Component c in root.GetComponentsInChildren<Component>())
            {
                components.Remove(c);
            }
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            if (!loading && !mb.awoken)
            {
                mb.awoken = true;
                Invoke(mb, "Awake", null);
            }
        }

        // One frame of the player loop.
        public static void Frame()
        {
            Time.deltaTime = FrameTime * Time.timeScale;
            for (int i = 0; i < components.Count; i++)
            {
                MonoBehaviour mb = components[i] as MonoBehaviour;
                if (mb && !mb.started && mb.enabled && mb.gameObject.active)
                {
                    mb.started = true;
                    Invoke(mb, "Start", null);
                }
            }
            int count = components.Count;
            for (int i = 0; i < count; i++)
            {
                MonoBehaviour mb = components[i] as MonoBehaviour;
                if (mb && mb.started && mb.enabled && mb.gameObject.active)
                {
                    Invoke(mb, "Update", null);
                }
            }
            foreach (Component c in components.ToArray())
            {
                if (c && c.gameObject.active)
                {
                    c.EngineUpdate();
                }
            }
            components.RemoveAll(c => !c);
        }

        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - FrameTime * 0.5f; t += FrameTime)
            {
                Frame();
            }
        }

        // OnApplicationPause, OnApplicationFocus and OnApplicationQuit go to every script.
        public static void SendToAll(string methodName, object value)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour && c)
                {
                    Invoke((MonoBehaviour)c, methodName, value);
                }
            }
        }

        // Calls a script's method by name, public or not, with its one argument if it takes one.
        internal static bool Invoke(MonoBehaviour mb, string methodName, object value)
        {
            string key = mb.GetType().FullName + "." + methodName;
            MethodInfo method;
            if (!methods.TryGetValue(key, out method))
            {
                for (Type t = mb.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (m.Name == methodName && m.GetParameters().Length <= 1)
                        {
                            method = m;
                            break;
                        }
                    }
                }
                methods[key] = method;
            }
            if (method == null)
            {
                return false;
            }
            try
            {
                method.Invoke(mb, method.GetParameters().Length == 1 ? new object[] { value } : null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }
    }
}
