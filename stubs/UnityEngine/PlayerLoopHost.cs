// Stands in for Unity's player loop (the engine's main loop, not a Unity API): the Player starts it, runs frames, feeds input and quits through it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoopHost
    {
        private const float MinFrameTime = 1f / 60f;
        private const float MaxFrameTime = 1f / 3f;
        private static bool s_Started;
        private static bool s_FocusSent;
        private static float s_LastFrameRealtime;

        /// <summary>Set by Application.Quit; the loop quits at the end of that frame.</summary>
        public static bool quitRequested { get; internal set; }

        /// <summary>True once Quit has run: the program has ended.</summary>
        public static bool hasQuit { get; private set; }

        /// <summary>Starts the player as Unity does: the [RuntimeInitializeOnLoadMethod(BeforeSceneLoad)] methods of the loaded assemblies,
        /// then loadFirstScene (the Player builds the first scene's objects; their Awake/OnEnable run as they are added),
        /// then the [RuntimeInitializeOnLoadMethod] (AfterSceneLoad) methods. Start runs before the first frame's Update.</summary>
        public static void Start(Action loadFirstScene)
        {
            if (s_Started)
            {
                return;
            }
            s_Started = true;
            Application.mainThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            s_LastFrameRealtime = Time.realtimeSinceStartup;
            List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>> methods = FindInitializeMethods();
            RunInitializeMethods(methods, RuntimeInitializeLoadType.BeforeSceneLoad);
            if (loadFirstScene != null)
            {
                loadFirstScene();
            }
            RunInitializeMethods(methods, RuntimeInitializeLoadType.AfterSceneLoad);
        }

        private static List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>> FindInitializeMethods()
        {
            List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>> found = new List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>>();
            string engine = typeof(Object).Assembly.GetName().Name;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly == typeof(Object).Assembly || !Array.Exists(assembly.GetReferencedAssemblies(), n => n.Name == engine))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = Array.FindAll(e.Types, t => t != null);
                }
                foreach (Type type in types)
                {
                    if (type.ContainsGenericParameters)
                    {
                        continue;
                    }
                    foreach (MethodInfo m in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        RuntimeInitializeOnLoadMethodAttribute attribute = (RuntimeInitializeOnLoadMethodAttribute)Attribute.GetCustomAttribute(m, typeof(RuntimeInitializeOnLoadMethodAttribute));
                        if (attribute != null && m.GetParameters().Length == 0)
                        {
                            found.Add(new KeyValuePair<MethodInfo, RuntimeInitializeLoadType>(m, attribute.loadType));
                        }
                    }
                }
            }
            return found;
        }

        private static void RunInitializeMethods(List<KeyValuePair<MethodInfo, RuntimeInitializeLoadType>> methods, RuntimeInitializeLoadType loadType)
        {
            foreach (KeyValuePair<MethodInfo, RuntimeInitializeLoadType> method in methods)
            {
                if (method.Value != loadType)
                {
                    continue;
                }
                try
                {
                    method.Key.Invoke(null, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogException(e.InnerException ?? e);
                }
            }
        }

        /// <summary>Runs one frame in Unity's order: Start of new scripts, FixedUpdate steps, Update, Invokes, coroutines, LateUpdate, OnRenderObject (once a camera), OnGUI (once an event),
        /// destroys, end-of-frame coroutines. Game time advances by the real time since the last frame, at least 1/60 s and at most 1/3 s (1/Time.captureFramerate when set)
        /// (scaled by Time.timeScale); the loop never sleeps, so a caller that wants real pacing waits between frames itself.</summary>
        public static void RunFrame()
        {
            if (hasQuit)
            {
                return;
            }
            Start(null);
            float now = Time.realtimeSinceStartup;
            float delta = Time.captureFramerate > 0 ? 1f / Time.captureFramerate : Math.Min(Math.Max(now - s_LastFrameRealtime, MinFrameTime), MaxFrameTime);
            s_LastFrameRealtime = now;
            Time.BeginFrame(delta);
            Input.BeginFrame();
            Application.FlushThreadLogs();
            MonoBehaviour.RunStarts();
            if (!s_FocusSent)
            {
                s_FocusSent = true;
                MonoBehaviour.Broadcast("OnApplicationFocus", true);
            }
            while (Time.NextFixedStep())
            {
                Time.inFixedStep = true;
                try
                {
                    MonoBehaviour.RunMessage("FixedUpdate");
                    Coroutine.Run(Coroutine.Phase.FixedUpdate);
                }
                finally
                {
                    Time.inFixedStep = false;
                }
            }
            MonoBehaviour.RunMessage("Update");
            MonoBehaviour.RunInvokes();
            Coroutine.Run(Coroutine.Phase.Update);
            MonoBehaviour.RunMessage("LateUpdate");
            // Rendering draws nothing here, but each enabled camera, lowest depth first, still calls OnRenderObject as it renders.
            Camera[] cameras = Object.FindObjectsOfType<Camera>();
            Array.Sort(cameras, (a, b) => a.depth.CompareTo(b.depth));
            foreach (Camera camera in cameras)
            {
                if (camera.enabled)
                {
                    Camera.current = camera;
                    MonoBehaviour.RunMessage("OnRenderObject");
                }
            }
            Camera.current = null;
            foreach (Event e in Input.GuiEvents())
            {
                Event.current = e;
                MonoBehaviour.RunMessage("OnGUI");
            }
            Object.ProcessDestroys();
            Coroutine.Run(Coroutine.Phase.EndOfFrame);
            Object.ProcessDestroys();
            Input.EndFrame();
            if (quitRequested)
            {
                Quit();
            }
        }

        /// <summary>Ends the program as Unity does: OnApplicationQuit to every script, then every object destroyed (OnDisable, OnDestroy).</summary>
        public static void Quit()
        {
            if (hasQuit)
            {
                return;
            }
            hasQuit = true;
            MonoBehaviour.Broadcast("OnApplicationQuit");
            foreach (Transform root in Transform.Roots())
            {
                Object.DestroyImmediate(root.gameObject);
            }
        }

        /// <summary>A key (or mouse button, KeyCode.Mouse0...) goes down or up; Input reports it from the next frame.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            Input.QueueKey(key, down);
        }

        /// <summary>Mouse button 0 (left), 1 (right) or 2 (middle) goes down or up.</summary>
        public static void SetMouseButton(int button, bool down)
        {
            Input.QueueKey(KeyCode.Mouse0 + button, down);
        }

        /// <summary>The mouse moves to this screen point (pixels, origin at the bottom left).</summary>
        public static void SetMousePosition(float x, float y)
        {
            Input.SetMousePosition(new Vector3(x, y, 0f));
        }

        /// <summary>The mouse wheel turns by this many lines (positive is up) in the next frame.</summary>
        public static void Scroll(float lines)
        {
            Input.QueueScroll(lines);
        }

        /// <summary>Characters typed in the next frame (Input.inputString).</summary>
        public static void TypeText(string text)
        {
            Input.QueueText(text);
        }
    }
}
