// Stand-in for the Unity engine: the player loop, script lifecycle, coroutines, invokes,
// destruction, Instantiate and the scene-loading fill of serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Engine
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, float at, float repeat)> s_Invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly List<(Object obj, float at)> s_DestroyQueue = new List<(Object, float)>();
        static readonly List<Component> s_Held = new List<Component>();
        static int s_Hold;
        internal static readonly object s_OutLock = new object();
        internal static event Action<float> s_OnFrame;
        internal static bool s_Quit;

        const BindingFlags k_All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Out(string line)
        {
            lock (s_OutLock) { Console.Out.WriteLine(line); Console.Out.Flush(); }
        }

        internal static IEnumerable<GameObject> AllObjects() =>
            s_Roots.ToList().SelectMany(r => r.transform.SelfAndDescendants()).Select(t => t.gameObject).Where(g => !g.m_Destroyed);

        internal static IEnumerable<T> Find<T>(bool includeInactive) where T : Object
        {
            foreach (GameObject go in AllObjects().Where(g => includeInactive || g.activeInHierarchy).ToList())
            {
                if (go is T t) yield return t;
                foreach (T c in go.m_Components.OfType<T>())
                    if (includeInactive || !(c is Behaviour b) || b.enabled) yield return c;
            }
        }

        // ---- lifecycle -------------------------------------------------------------------

        internal static Component NewComponent(GameObject go, Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = go;
            go.m_Components.Add(c);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type.IsAbstract) type = Concrete(type);
            Component c = NewComponent(go, type);
            if (c is MonoBehaviour mb)
            {
                s_Behaviours.Add(mb);
                if (s_Hold > 0) { mb.m_Pending = true; s_Held.Add(mb); }
                else if (go.activeInHierarchy) Activate(mb);
            }
            return c;
        }

        internal static void Hold() => s_Hold++;
        internal static List<Component> HeldSnapshot() => s_Held.ToList();
        internal static List<Component> Release()
        {
            if (--s_Hold > 0) return new List<Component>();
            List<Component> held = s_Held.ToList();
            s_Held.Clear();
            foreach (MonoBehaviour mb in held.OfType<MonoBehaviour>()) mb.m_Pending = false;
            foreach (MonoBehaviour mb in held.OfType<MonoBehaviour>())
                if (!mb.m_Destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
            return held;
        }

        static void Activate(MonoBehaviour mb)
        {
            if (mb.m_Pending || mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.m_Enabled && !mb.m_OnEnabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnabled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (mb.m_OnEnabled)
            {
                mb.m_OnEnabled = false;
                Call(mb, "OnDisable");
            }
            StopCoroutines(mb, null);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (was != now) Propagate(go.transform, now);
        }

        static void Propagate(Transform t, bool now)
        {
            foreach (MonoBehaviour mb in t.gameObject.m_Components.OfType<MonoBehaviour>().ToList())
                if (now) Activate(mb); else Deactivate(mb);
            foreach (Transform child in t.m_Children.ToList())
                if (child.gameObject.m_Active) Propagate(child, now);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb.m_Awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled && !mb.m_OnEnabled) { mb.m_OnEnabled = true; Call(mb, "OnEnable"); }
            else if (!mb.m_Enabled && mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
        }

        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static MethodInfo Method(Type type, string name)
        {
            if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(k_All | BindingFlags.DeclaredOnly).FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return s_Methods[(type, name)] = m;
        }

        internal static object CallByName(MonoBehaviour mb, string name)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null) { Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{name} couldn't be called."); return null; }
            try { return m.Invoke(mb, null); }
            catch (TargetInvocationException e) { LogException(e.InnerException); return null; }
        }

        static void Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null) return;
            try
            {
                object r = m.Invoke(mb, null);
                // Any message method that returns an IEnumerator runs as a coroutine here, while
                // Unity does this for Start but not for Awake, Update or the enable and disable
                // messages.
                if (r is IEnumerator e) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        /// <summary>
        /// Only the exception's type, its message and the first line of its stack trace are
        /// printed, where Unity's Debug.LogException logs the whole stack trace.
        /// </summary>
        internal static void LogException(Exception e) => Out("error: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());

        // ---- destruction -----------------------------------------------------------------

        internal static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            lock (s_DestroyQueue) s_DestroyQueue.Add((obj, Time.time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.SelfAndDescendants().Reverse().ToList())
                    foreach (Component c in t.gameObject.m_Components.ToList()) DestroyComponent(c);
                foreach (Transform t in go.transform.SelfAndDescendants().ToList()) t.gameObject.m_Destroyed = true;
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                else s_Roots.Remove(go);
            }
            else if (obj is Component c && !(c is Transform)) { DestroyComponent(c); c.gameObject.m_Components.Remove(c); }
            else obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Call(mb, "OnDisable"); }
                if (mb.m_Awoken) Call(mb, "OnDestroy");
                StopCoroutines(mb, null);
                CancelInvoke(mb, null);
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
        }

        // ---- coroutines and invokes ------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.gameObject.name}' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { m_Owner = owner, m_Routine = routine };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (Coroutine co in s_Coroutines.Where(c => c.m_Owner == (object)owner).ToList())
                if (which == null || co.m_Routine == which || (which is string s && co.m_Routine.GetType().Name.Contains("<" + s + ">")))
                    co.Stop();
        }

        static bool Ready(Coroutine co)
        {
            switch (co.m_Wait)
            {
                case null: return true;
                case float at: return Time.time >= at;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction c: return !c.keepWaiting;
                default: return true;
            }
        }

        static void Step(Coroutine co)
        {
            co.m_Wait = null;
            while (!co.m_Done && co.m_Stack.Count > 0)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { LogException(e); co.Stop(); return; }
                if (co.m_Done) return;
                if (!more) { co.m_Stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case WaitForSeconds w: co.m_Wait = Time.time + w.m_Seconds; return;
                    case CustomYieldInstruction c: if (!c.keepWaiting) continue; co.m_Wait = c; return;
                    case IEnumerator nested: co.m_Stack.Push(nested); continue;
                    case Coroutine other: if (other.m_Done) continue; co.m_Wait = other; return;
                    case AsyncOperation op: if (op.isDone) continue; co.m_Wait = op; return;
                    default: co.m_Wait = null; return;
                }
            }
            if (co.m_Stack.Count == 0) co.Stop();
        }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat) => s_Invokes.Add((mb, method, Time.time + time, repeat));
        internal static void CancelInvoke(MonoBehaviour mb, string method) => s_Invokes.RemoveAll(i => i.owner == (object)mb && (method == null || i.method == method));

        // ---- Instantiate -----------------------------------------------------------------

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            if (original is ScriptableObject so)
            {
                ScriptableObject copy = ScriptableObject.CreateInstance(so.GetType());
                CopyFields(so, copy, new Dictionary<Object, Object>());
                return (T)(Object)copy;
            }
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            Hold();
            GameObject clone = CloneTree(source.transform, parent, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, map);
            Release();
            return (T)map[original];
        }

        static GameObject CloneTree(Transform source, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.gameObject.name, source is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            go.m_Active = source.gameObject.m_Active;
            if (parent != null) go.transform.SetParent(parent, false);
            // Local values are copied even when parent is null, so a clone of a child object is
            // placed at the child's local offset from the world origin, whereas Unity keeps the
            // original's world position.
            go.transform.localPosition = source.localPosition;
            go.transform.localRotation = source.localRotation;
            go.transform.localScale = source.localScale;
            map[source.gameObject] = go;
            map[source] = go.transform;
            foreach (Component c in source.gameObject.m_Components.Where(c => !(c is Transform)))
            {
                Component copy = AddComponent(go, c.GetType());
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                map[c] = copy;
            }
            foreach (Transform child in source.m_Children) CloneTree(child, go.transform, map);
            return go;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                f.SetValue(to, CopyValue(f.GetValue(from), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case string _: return v;
                case Array a:
                    Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList list when v.GetType().IsGenericType:
                    IList copy = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object e in list) copy.Add(CopyValue(e, map));
                    return copy;
            }
            Type t = v.GetType();
            if (t.IsClass && t.IsSerializable && !(v is Delegate) && t.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(t);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(k_All | BindingFlags.DeclaredOnly))
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && !f.IsLiteral
                        && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        yield return f;
            if (type.Assembly == typeof(Engine).Assembly)
                foreach (FieldInfo f in type.GetFields(k_All))
                    if (f.IsDefined(typeof(SerializeField))) yield return f;
        }

        // ---- scene-loading fill ----------------------------------------------------------

        internal static readonly HashSet<(object, string)> s_LeaveUnset = new HashSet<(object, string)>();

        internal static void Fill(List<Component> created)
        {
            for (int i = 0; i < created.Count; i++)
            {
                Component c = created[i];
                if (!c.m_Destroyed && c.GetType().Assembly != typeof(Engine).Assembly) FillFields(c, c.gameObject, created, 0);
            }
            s_LeaveUnset.Clear();
        }

        static void FillFields(object target, GameObject owner, List<Component> created, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
                if (f.GetValue(target) is var v && (v == null || v is Array) && !s_LeaveUnset.Contains((target, f.Name)))
                    f.SetValue(target, FillValue(f.FieldType, f.Name, owner, v, created, depth));
        }

        /// <summary>
        /// Null GameObject, component, ScriptableObject and other asset fields get newly made
        /// objects here. A component type is looked up first on the owner and then anywhere in the
        /// scene. A scene loaded by Unity leaves such unassigned references null. Strings become
        /// empty, arrays and lists are made empty, and serializable classes are instanced, much as
        /// Unity's serializer does.
        /// </summary>
        static object FillValue(Type type, string name, GameObject owner, object current, List<Component> created, int depth)
        {
            if (type == typeof(string)) return current ?? "";
            if (type.IsArray)
            {
                Array a = (Array)current ?? Array.CreateInstance(type.GetElementType(), 0);
                for (int i = 0; i < a.Length; i++)
                    if (a.GetValue(i) == null) a.SetValue(FillValue(type.GetElementType(), name + "_" + i, owner, null, created, depth), i);
                return a;
            }
            if (current != null) return current;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return Blank(name, owner, created, typeof(UI.Image)).gameObject;
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
                Component same = owner.GetComponent(type);
                if (same != null) return same;
                if (type.Assembly != typeof(Engine).Assembly && typeof(MonoBehaviour).IsAssignableFrom(type))
                {
                    Object found = AllObjects().SelectMany(g => g.m_Components).FirstOrDefault(type.IsInstanceOfType);
                    if (found != null) return found;
                }
                Type concrete = Concrete(type);
                Component made = Blank(name, owner, created, concrete == typeof(UI.Button) || concrete == typeof(TMPro.TMP_InputField) ? typeof(UI.Image) : null);
                return made.GetType() == concrete ? made : Track(made.gameObject.AddComponent(concrete), created);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type)) { ScriptableObject so = ScriptableObject.CreateInstance(type); so.name = name; return so; }
            if (typeof(Object).IsAssignableFrom(type) && !type.IsAbstract) { Object asset = (Object)Activator.CreateInstance(type, true); asset.name = name; return asset; }
            // Nesting of serializable classes stops at a depth of 4 here, where Unity's serializer
            // goes down to a depth of 10.
            if (type.IsClass && type.IsSerializable && depth < 4 && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
            {
                object o = Activator.CreateInstance(type);
                FillFields(o, owner, created, depth + 1);
                return o;
            }
            return null;
        }

        static Component Track(Component c, List<Component> created)
        {
            created.Add(c);
            return c;
        }

        static Component Blank(string name, GameObject owner, List<Component> created, Type first)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(owner.transform, false);
            return first == null ? go.transform : Track(go.AddComponent(first), created);
        }

        static Type Concrete(Type type)
        {
            if (!type.IsAbstract) return type;
            if (typeof(TMPro.TextMeshProUGUI).IsSubclassOf(type)) return typeof(TMPro.TextMeshProUGUI);
            if (typeof(UI.Image).IsSubclassOf(type)) return typeof(UI.Image);
            if (typeof(UI.Button).IsSubclassOf(type)) return typeof(UI.Button);
            return type;
        }

        // ---- the frame -------------------------------------------------------------------

        // A behaviour awaiting its Start: as in Unity, input waits until Start has run in the next frame.
        internal static bool StartPending => s_Behaviours.Any(mb => !mb.m_Started && mb.m_Awoken && !mb.m_Destroyed && mb.isActiveAndEnabled);

        internal static void Frame()
        {
            Time.Advance();
            foreach (MonoBehaviour mb in s_Behaviours.ToList())
                if (!mb.m_Started && mb.m_Awoken && !mb.m_Destroyed && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    Call(mb, "Start");
                }
            foreach (MonoBehaviour mb in s_Behaviours.ToList())
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Call(mb, "Update");
            foreach (var inv in s_Invokes.Where(i => i.at <= Time.time).ToList())
            {
                if (!s_Invokes.Remove(inv) || inv.owner.m_Destroyed) continue;
                if (inv.repeat >= 0) s_Invokes.Add((inv.owner, inv.method, inv.at + Math.Max(inv.repeat, 0.001f), inv.repeat));
                CallByName(inv.owner, inv.method);
            }
            foreach (Coroutine co in s_Coroutines.ToList())
                if (!co.m_Done && Ready(co)) Step(co);
            s_OnFrame?.Invoke(Time.deltaTime);
            foreach (MonoBehaviour mb in s_Behaviours.ToList())
                if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Call(mb, "LateUpdate");
            DestroyDue();
            SceneManagement.SceneManager.LoadPending();
            DestroyDue(); // what a new scene destroyed in its Awake is gone before any Start, as in Unity
            Input.EndFrame();
        }

        static void DestroyDue()
        {
            List<(Object obj, float at)> due;
            lock (s_DestroyQueue)
            {
                due = s_DestroyQueue.Where(d => d.at <= Time.time).ToList();
                s_DestroyQueue.RemoveAll(d => d.at <= Time.time);
            }
            foreach (var d in due) DestroyNow(d.obj);
        }

        /// <summary>
        /// Only OnApplicationQuit is sent here. When Unity quits, it then also unloads the scene,
        /// sending OnDisable and OnDestroy to its behaviours.
        /// </summary>
        internal static void Quit()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToList()) if (mb.m_Awoken) Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
            s_Quit = true;
        }
    }
}
