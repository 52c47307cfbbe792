// Stand-in for the Unity player: runs frames at about 60 a second, loads scenes from the builders
// that the start registers, and takes the typed commands of ../shared/DESIGN.md from stdin.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class PlayerHost
    {
        static readonly BlockingCollection<string> s_Commands = new BlockingCollection<string>();
        static float s_BusyUntil;
        static (GameObject go, PointerEventData data) s_Held;

        public static void Run(string firstScene, IDictionary<string, Action> scenes)
        {
            foreach (var s in scenes) SceneManager.s_Builders[s.Key] = s.Value;
            new Thread(() =>
            {
                string line;
                while ((line = Console.In.ReadLine()) != null) s_Commands.Add(line);
                s_Commands.CompleteAdding();
            }) { IsBackground = true }.Start();
            SceneManager.LoadScene(firstScene);
            SceneManager.LoadPending();
            while (!Engine.s_Quit)
            {
                DateTime start = DateTime.UtcNow;
                while (Time.time >= s_BusyUntil && !Engine.s_Quit && !Engine.StartPending)
                {
                    if (s_Held.go is not null) Release();
                    else if (s_Commands.TryTake(out string cmd)) Run(cmd.Trim());
                    else if (s_Commands.IsCompleted) Engine.Quit();
                    else break;
                }
                if (Engine.s_Quit) break;
                Engine.Frame();
                int left = 16 - (int)(DateTime.UtcNow - start).TotalMilliseconds;
                if (left > 0) Thread.Sleep(left);
            }
            Environment.Exit(0);
        }

        static void Run(string cmd)
        {
            if (cmd.Length == 0) return;
            string[] parts = cmd.Split(' ', 3);
            string verb = parts[0], name = parts.Length > 1 ? parts[1] : "";
            switch (verb)
            {
                case "click":
                case "rclick":
                    Pointer(name, verb == "click" ? PointerEventData.InputButton.Left : PointerEventData.InputButton.Right, true);
                    break;
                case "hold":
                    s_Held = (Pointer(name, PointerEventData.InputButton.Left, false), s_Held.data);
                    s_BusyUntil = Time.time + Seconds(parts[2]);
                    break;
                case "type":
                    TMPro.TMP_InputField field = Named(name)?.GetComponent<TMPro.TMP_InputField>();
                    if (field == null) Engine.Out("warning: no input field " + name);
                    else { EventSystem.current.SetSelectedGameObject(field.gameObject); field.text = parts.Length > 2 ? parts[2] : ""; }
                    break;
                case "key":
                    Input.Press((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
                    break;
                case "wait":
                    s_BusyUntil = Time.time + Seconds(name); // frame time, so even a short wait lets a frame run
                    break;
                case "show":
                    foreach (GameObject go in Engine.AllObjects().Where(g => g.activeInHierarchy)) Engine.Out("show " + Describe(go));
                    Engine.Out("shown");
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Engine.Out("warning: unknown command " + cmd);
                    break;
            }
        }

        /// <summary>Fields that the scene leaves empty (None in the Inspector): the scene-loading fill passes them by.</summary>
        public static void LeaveUnset(Component target, params string[] fields)
        {
            foreach (string f in fields) Engine.s_LeaveUnset.Add((target, f));
        }

        static float Seconds(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static GameObject Named(string name) => Engine.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        static GameObject Pointer(string name, PointerEventData.InputButton button, bool release)
        {
            GameObject go = Named(name);
            if (go == null) { Engine.Out("warning: no active object " + name); return null; }
            PointerEventData data = new PointerEventData(EventSystem.current) { button = button };
            Input.Press(KeyCode.Mouse0 + (int)button);
            EventSystem.current.SetSelectedGameObject(go);
            foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) Safe(() => h.OnPointerDown(data));
            s_Held = (go, data);
            if (release) Release();
            return go;
        }

        static void Release()
        {
            (GameObject go, PointerEventData data) = s_Held;
            s_Held = default;
            if (go == null) return;
            foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) Safe(() => h.OnPointerUp(data));
            if (go == null || !go.activeInHierarchy) return;
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) Safe(() => h.OnPointerClick(data));
        }

        static void Safe(Action a)
        {
            try { a(); } catch (Exception e) { Engine.LogException(e); }
        }

        internal static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        static string Describe(GameObject go)
        {
            string s = PathOf(go);
            TMPro.TMP_Text text = go.GetComponent<TMPro.TMP_Text>();
            if (text != null) s += " text=\"" + text.text?.Replace("\n", "\\n") + "\"";
            TMPro.TMP_InputField input = go.GetComponent<TMPro.TMP_InputField>();
            if (input != null) s += " input=\"" + input.text + "\"";
            UI.Selectable sel = go.GetComponent<UI.Selectable>();
            if (sel != null) s += " interactable=" + sel.interactable.ToString().ToLowerInvariant();
            UI.Image image = go.GetComponent<UI.Image>();
            if (image != null) s += " sprite=" + (image.sprite == null ? "none" : image.sprite.name) + " alpha=" + image.color.a.ToString("0.##", CultureInfo.InvariantCulture) + (image.enabled ? "" : " disabled");
            UI.Graphic graphic = go.GetComponent<UI.Graphic>();
            Color32 rgb = graphic != null ? graphic.color : Color.white;
            if (rgb.r != 255 || rgb.g != 255 || rgb.b != 255) s += $" color={rgb.r:X2}{rgb.g:X2}{rgb.b:X2}";
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null) s += " group=" + group.alpha.ToString("0.##", CultureInfo.InvariantCulture);
            return s;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static string s_Pending;
        static Scene s_Active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => s_Active;
        public static void LoadScene(string sceneName) => s_Pending = sceneName;

        internal static void LoadPending()
        {
            string name = s_Pending;
            s_Pending = null;
            if (name == null) return;
            if (!s_Builders.TryGetValue(name, out Action build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            foreach (GameObject root in Engine.s_Roots.Where(r => !r.m_Persistent).ToList()) Engine.DestroyNow(root);
            s_Active = new Scene { name = name };
            Engine.Hold();
            List<Component> created;
            try { build(); }
            finally
            {
                created = Engine.HeldSnapshot();
                Engine.Fill(created);
                Engine.Release();
            }
            // Adds an EventSystem when the built scene has none, while Unity adds none at runtime,
            // so a Unity scene without one gets no UI events.
            if (EventSystem.current == null) new GameObject("EventSystem", typeof(EventSystem));
            Engine.Out("scene " + name);
            sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
        }
    }
}
