using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// The Unity player's part of the program, and no more: it builds each scene the program loads
    /// from Assets/Scenes/&lt;name&gt;.json (its root objects, as views: see the stand-in's ViewLoader),
    /// starts with the scene "Main", runs frames and passes the user's input, one line at a time:
    ///   click &lt;path&gt;          a click on the shown object at that path ("Canvas/Menu/Group"; "Item(Clone)[2]" is the third child so named)
    ///   type &lt;path&gt; &lt;text&gt;    a click on the input field, then the text typed ("quote" a path that has spaces)
    ///   key &lt;KeyCode&gt;         the key pressed and released
    ///   drag &lt;x1&gt; &lt;y1&gt; &lt;x2&gt; &lt;y2&gt;  the left button pressed at a screen point, moved to the other over frames and released
    ///   frames &lt;n&gt;           n frames
    ///   choose &lt;path&gt;         one more file for the next open-file dialog to answer with, a folder for a folder dialog (none: the dialog is cancelled)
    ///   screens &lt;n&gt;          the monitors connected in all (at the start one), side by side
    ///   presenter &lt;button&gt;   a press on the presenter view's window's button: previous, next or close
    ///   quit                   the end (as is the end of the input)
    /// The log (Debug.Log) goes to standard output.
    /// </summary>
    public static class Player
    {
        public const string FIRST_SCENE = "Main";
        public const string SCRIPTS_ASSEMBLY = "Assembly-CSharp";

        private static bool sStarted;

        /// <summary>
        /// The user's choice in the open-file dialog of the Windows stand-in (stubs/Win32, comdlg32.c).
        /// </summary>
        [DllImport("Win32", CharSet = CharSet.Unicode)]
        private static extern void UserChoosesFile(string path);

        /// <summary>
        /// The monitors the user has connected, in the Windows stand-in (stubs/Win32, user32.c).
        /// </summary>
        [DllImport("Win32")]
        private static extern void UserConnectsScreens(int count);

        /// <summary>
        /// The presenter view's window (stubs/PPTPresenterMode), the library the program loaded from the Plugins folder,
        /// reached through the Windows stand-in's loader as the program reaches it.
        /// </summary>
        [DllImport("Win32", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibraryW(string path);

        [DllImport("Win32", CharSet = CharSet.Ansi)]
        private static extern IntPtr GetProcAddress(IntPtr module, string name);

        [DllImport("Win32")]
        private static extern bool FreeLibrary(IntPtr module);

        private delegate void PressDelegate(string button);

        public static int Main(string[] args)
        {
            // One argument names the launcher file the start reads instead of Launcher.config (MobileLauncher.config: the mobile editor).
            if (args.Length > 0)
            {
                FrameworkShell.FrameworkShellBehaviour.LauncherName = args[0];
            }
            Start();
            string line;
            while ((line = Console.ReadLine()) != null && Execute(line))
            {
            }
            PlayerLoopHost.Quit();
            return 0;
        }

        /// <summary>
        /// Starts the player once: the first scene is built, its objects' Awake run.
        /// </summary>
        public static void Start()
        {
            if (sStarted)
            {
                return;
            }
            sStarted = true;
            // The program's scripts, loaded before the start as Unity loads them.
            Assembly.Load(SCRIPTS_ASSEMBLY);
            SceneManager.sceneLoaded += (scene, mode) => BuildScene(scene.name);
            bool loaded = false;
            PlayerLoopHost.Start(() =>
            {
                loaded = true;
                SceneManager.LoadScene(FIRST_SCENE);
            });
            if (!loaded)
            {
                SceneManager.LoadScene(FIRST_SCENE);
            }
        }

        /// <summary>
        /// Makes the scene's root objects in the file's order; a scene without a file stays empty.
        /// </summary>
        private static void BuildScene(string sceneName)
        {
            string path = Path.Combine(Path.Combine(Application.dataPath, "Scenes"), sceneName + ".json");
            if (!File.Exists(path))
            {
                return;
            }
            AssetBundle scene = AssetBundle.LoadFromFile(path);
            foreach (GameObject root in scene.LoadAllAssets<GameObject>())
            {
                GameObject made = Object.Instantiate(root);
                made.name = root.name;
            }
            scene.Unload(false);
        }

        /// <summary>
        /// Carries out one input line; false for quit.
        /// </summary>
        public static bool Execute(string line)
        {
            string trimmed = line.Trim();
            int space = trimmed.IndexOf(' ');
            string command = space < 0 ? trimmed : trimmed.Substring(0, space);
            string argument = space < 0 ? string.Empty : trimmed.Substring(space + 1).Trim();
            try
            {
                switch (command)
                {
                    case "":
                        break;
                    case "quit":
                        return false;
                    case "frames":
                        RunFrames(int.Parse(argument));
                        break;
                    case "click":
                        Click(argument);
                        RunFrames(1);
                        break;
                    case "point":
                        Point(argument);
                        RunFrames(1);
                        break;
                    case "type":
                        Type(argument);
                        break;
                    case "drag":
                        Drag(argument);
                        break;
                    case "choose":
                        UserChoosesFile(argument);
                        break;
                    case "screens":
                        UserConnectsScreens(int.Parse(argument));
                        break;
                    case "presenter":
                        IntPtr presenter = LoadLibraryW(Path.Combine(Path.Combine(Application.dataPath, "Plugins"), "PPTPresenterMode.dll"));
                        Marshal.GetDelegateForFunctionPointer<PressDelegate>(GetProcAddress(presenter, "UserPressesPresenter"))(argument);
                        FreeLibrary(presenter);
                        RunFrames(1);
                        break;
                    case "key":
                        // "LeftShift+F5": the keys before the last are held down with it.
                        string[] keys = argument.Split('+');
                        KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), keys[keys.Length - 1], true);
                        for (int i = 0; i < keys.Length - 1; i++)
                        {
                            PlayerLoopHost.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), keys[i], true), true);
                        }
                        PlayerLoopHost.SetKey(key, true);
                        // The character the key types, as a keyboard sends it with the press.
                        if (key == KeyCode.Return || key == KeyCode.KeypadEnter)
                        {
                            PlayerLoopHost.TypeText("\n");
                        }
                        else if (key == KeyCode.Backspace)
                        {
                            PlayerLoopHost.TypeText("\b");
                        }
                        RunFrames(1);
                        PlayerLoopHost.SetKey(key, false);
                        for (int i = 0; i < keys.Length - 1; i++)
                        {
                            PlayerLoopHost.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), keys[i], true), false);
                        }
                        RunFrames(1);
                        break;
                    default:
                        Debug.LogError("Unknown input: " + line);
                        break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        private static void RunFrames(int count)
        {
            for (int i = 0; i < count && !PlayerLoopHost.hasQuit; i++)
            {
                PlayerLoopHost.RunFrame();
            }
        }

        /// <summary>
        /// The left button pressed at one screen point, the mouse moved to the other over frames, then released there.
        /// </summary>
        private static void Drag(string argument)
        {
            string[] n = argument.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Vector2 from = new Vector2(float.Parse(n[0], CultureInfo.InvariantCulture), float.Parse(n[1], CultureInfo.InvariantCulture));
            Vector2 to = new Vector2(float.Parse(n[2], CultureInfo.InvariantCulture), float.Parse(n[3], CultureInfo.InvariantCulture));
            PlayerLoopHost.SetMousePosition(from.x, from.y);
            RunFrames(1);
            PlayerLoopHost.SetMouseButton(0, true);
            RunFrames(1);
            for (int i = 1; i <= DRAG_STEPS; i++)
            {
                Vector2 at = Vector2.Lerp(from, to, (float)i / DRAG_STEPS);
                PlayerLoopHost.SetMousePosition(at.x, at.y);
                RunFrames(1);
            }
            PlayerLoopHost.SetMouseButton(0, false);
            RunFrames(1);
        }

        private const int DRAG_STEPS = 5;

        private static void Type(string argument)
        {
            string path;
            string text;
            if (argument.StartsWith("\""))
            {
                int end = argument.IndexOf('"', 1);
                path = argument.Substring(1, end - 1);
                text = argument.Substring(end + 1).TrimStart();
            }
            else
            {
                int space = argument.IndexOf(' ');
                path = space < 0 ? argument : argument.Substring(0, space);
                text = space < 0 ? string.Empty : argument.Substring(space + 1);
            }
            // An empty path ("") types to what has the keyboard's focus, with no click first.
            if (path.Length > 0 && !Click(path))
            {
                return;
            }
            RunFrames(1);
            PlayerLoopHost.TypeText(text);
            RunFrames(1);
        }

        /// <summary>
        /// What the input module does when the mouse comes over the object: pointer enter to the handlers at and above it.
        /// </summary>
        private static void Point(string path)
        {
            GameObject target = Find(path);
            if (target == null || !target.activeInHierarchy)
            {
                Debug.LogError("Nothing shown at " + path);
                return;
            }
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, pointer, ExecuteEvents.pointerEnterHandler);
            }
        }

        /// <summary>
        /// What the input module does for a press and release over the object: pointer down, the
        /// selection, pointer up and the click, each to the handler at or above the object.
        /// </summary>
        private static bool Click(string path)
        {
            GameObject target = Find(path);
            if (target == null || !target.activeInHierarchy)
            {
                Debug.LogError("Nothing shown at " + path);
                return false;
            }
            PointerEventData pointer = new PointerEventData(EventSystem.current);
            pointer.button = PointerEventData.InputButton.Left;
            pointer.eligibleForClick = true;
            pointer.clickCount = 1;
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, pointer, ExecuteEvents.pointerDownHandler)
                ?? ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            pointer.pointerPress = pressed;
            pointer.rawPointerPress = target;
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(ExecuteEvents.GetEventHandler<ISelectHandler>(target), pointer);
            }
            ExecuteEvents.Execute(pressed, pointer, ExecuteEvents.pointerUpHandler);
            if (pressed != null && pressed == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
            {
                ExecuteEvents.Execute(pressed, pointer, ExecuteEvents.pointerClickHandler);
            }
            return true;
        }

        /// <summary>
        /// The object at a path of names from a shown root object; "name[i]" is the i-th child of that
        /// name (from 0).
        /// </summary>
        public static GameObject Find(string path)
        {
            Transform current = null;
            foreach (string segment in path.Trim('/').Split('/'))
            {
                string name = segment;
                int index = 0;
                int open = segment.LastIndexOf('[');
                if (open > 0 && segment.EndsWith("]") && int.TryParse(segment.Substring(open + 1, segment.Length - open - 2), out index))
                {
                    name = segment.Substring(0, open);
                }
                if (current == null)
                {
                    GameObject root = GameObject.Find("/" + name);
                    current = root == null ? null : root.transform;
                }
                else
                {
                    Transform found = null;
                    for (int i = 0; i < current.childCount && found == null; i++)
                    {
                        if (current.GetChild(i).name == name && index-- == 0)
                        {
                            found = current.GetChild(i);
                        }
                    }
                    current = found;
                }
                if (current == null)
                {
                    return null;
                }
            }
            return current.gameObject;
        }
    }
}
