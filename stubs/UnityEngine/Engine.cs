// Stand-in for Unity's engine (UnityEngine): the player's side that the host drives: frames, messages, coroutines, scenes, prefabs, copies, input and records.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Engine
    {
        #region State

        sealed class Invocation
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Time;
            public float Rate;
        }

        static readonly List<GameObject> _objects = new List<GameObject>();
        static readonly Dictionary<int, Action> _scenes = new Dictionary<int, Action>();
        static readonly List<Coroutine> _routines = new List<Coroutine>();
        static readonly List<Invocation> _invokes = new List<Invocation>();
        static readonly List<KeyValuePair<Object, double>> _destroys = new List<KeyValuePair<Object, double>>();
        static readonly List<MonoBehaviour> _starts = new List<MonoBehaviour>();
        static readonly List<AsyncOperation> _loadOps = new List<AsyncOperation>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static int _pendingLevel = -1;
        static bool _building;

        internal static readonly List<WWW> _requests = new List<WWW>();
        internal static readonly List<string> _guiClicks = new List<string>();
        internal static List<string> _guiTexts;
        internal static string _dataPath = DataFolder();

        public static List<string> Records { get; } = new List<string>();

        static string DataFolder() => Environment.GetEnvironmentVariable("WOF_DATA") is string d && d.Length > 0
            ? d
            : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".wrath-of-fighters");

        #endregion

        #region Host API

        public static void Reset()
        {
            foreach (var go in _objects)
            {
                go._destroyed = true;
                foreach (var c in go._components) c._destroyed = true;
            }
            _objects.Clear();
            _scenes.Clear();
            _routines.Clear();
            _invokes.Clear();
            _destroys.Clear();
            _starts.Clear();
            _loadOps.Clear();
            _requests.Clear();
            _guiClicks.Clear();
            _guiTexts = null;
            _pendingLevel = -1;
            _building = false;
            Records.Clear();
            Time._time = Time._unscaledTime = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Input._axes.Clear();
            Input._pressed.Clear();
            Input._touches.Clear();
            Screen.width = 1280;
            Screen.height = 720;
            Application.loadedLevel = 0;
            _dataPath = DataFolder();
            PlayerPrefs.Load();
        }

        public static void Scene(int level, Action builder) => _scenes[level] = builder;

        public static void Load(int level)
        {
            Application.LoadLevel(level);
            Step(1f / 60);
        }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds * 60 - 1e-3);
            for (int i = 0; i < frames; i++) Step(1f / 60);
        }

        public static GameObject Prefab(GameObject go)
        {
            go._asset = true;
            Unlist(go);
            return go;
        }

        static void Unlist(GameObject go)
        {
            _objects.Remove(go);
            foreach (var child in go.transform._children) Unlist(child._go);
        }

        public static void SetAxis(string name, float value) => Input._axes[name] = value;

        public static void Press(string name) => Input._pressed.Add(name);

        public static void Touch(Vector2 screenPos, TouchPhase phase, int fingerId = 0) =>
            Input._touches.Add(new UnityEngine.Touch { position = screenPos, phase = phase, fingerId = fingerId });

        public static void Pause(bool paused)
        {
            foreach (var b in Behaviours(false)) Send(b, "OnApplicationPause", paused);
        }

        public static List<string> DrawGui()
        {
            var texts = _guiTexts = new List<string>();
            foreach (var b in Behaviours(true))
                if (b._onEnabled) Send(b, "OnGUI", null);
            _guiTexts = null;
            _guiClicks.Clear();
            return texts;
        }

        public static void ClickGui(string label) => _guiClicks.Add(label);

        public static void Record(string line) => Records.Add(line);

        #endregion

        #region Frame

        /// <summary>
        /// One call is one frame: FixedUpdate and the physics step run exactly once with the scaled
        /// frame time, and deltaTime is never capped. Unity instead runs FixedUpdate zero or more
        /// times per frame on its fixed timestep and limits deltaTime by Time.maximumDeltaTime.
        /// </summary>
        public static void Step(float seconds)
        {
            AwaitRequests();
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time._time += Time.deltaTime;
            Time._unscaledTime += seconds;

            RunStarts();
            if (Time.deltaTime > 0)
            {
                Broadcast("FixedUpdate");
                Rigidbody2D.Simulate(Time.deltaTime);
            }
            Broadcast("Update");
            RunRoutines(false);
            RunInvokes();
            Broadcast("LateUpdate");
            // OnGUI runs only in frames with a queued click, and then once per behaviour. Unity
            // calls it every frame, several times per frame, for its layout, repaint and input
            // events.
            if (_guiClicks.Count > 0) DrawGui();
            RunRoutines(true);
            EndOfFrame();
            Input._pressed.Clear();
            Input._touches.Clear();
        }

        static void AwaitRequests()
        {
            if (_requests.Count == 0) return;
            var tasks = _requests.ConvertAll(r => (Task)r._task);
            // Blocks for up to five seconds on the pending WWW requests before the frame advances.
            // In Unity, requests progress in the background across frames without stalling a
            // frame.
            Task.WhenAll(tasks).ContinueWith(_ => { }).Wait(TimeSpan.FromSeconds(5));
            foreach (var r in _requests.ToArray())
                if (r._task.IsCompleted)
                {
                    _requests.Remove(r);
                    r.Finish();
                }
        }

        static List<MonoBehaviour> Behaviours(bool enabledOnly)
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in _objects.ToArray())
                if (!go._destroyed && go.activeInHierarchy && !go.IsAsset)
                    foreach (var c in go._components)
                        if (c is MonoBehaviour b && !b._destroyed && (!enabledOnly || b._onEnabled)) list.Add(b);
            return list;
        }

        static void Broadcast(string message)
        {
            foreach (var b in Behaviours(true))
                if (b._onEnabled && b._started && !b._destroyed) Send(b, message, null);
        }

        static void RunStarts()
        {
            while (_starts.Count > 0)
            {
                var batch = _starts.ToArray();
                _starts.Clear();
                foreach (var b in batch)
                {
                    b._startQueued = false;
                    if (b._destroyed || b._started || b._go.IsAsset) continue;
                    if (!b._onEnabled) continue;
                    b._started = true;
                    Send(b, "Start", null);
                }
            }
        }

        static void RunInvokes()
        {
            foreach (var inv in _invokes.ToArray())
            {
                if (!_invokes.Contains(inv) || Time._time < inv.Time - 1e-6) continue;
                if (inv.Owner._destroyed) { _invokes.Remove(inv); continue; }
                if (!inv.Owner._go.activeInHierarchy) continue;
                if (inv.Rate > 0) inv.Time += inv.Rate;
                else _invokes.Remove(inv);
                CallMethod(inv.Owner, inv.Method, null, out _);
            }
        }

        static void EndOfFrame()
        {
            for (;;)
            {
                int i = _destroys.FindIndex(d => d.Value <= Time._time + 1e-6);
                if (i < 0) break;
                var obj = _destroys[i].Key;
                _destroys.RemoveAt(i);
                DestroyNow(obj);
            }
            if (_pendingLevel >= 0) LoadNow();
        }

        #endregion

        #region Scenes and activation

        internal static void RequestLoad(int level, AsyncOperation op = null)
        {
            _pendingLevel = level;
            if (op != null) _loadOps.Add(op);
        }

        static void LoadNow()
        {
            int level = _pendingLevel;
            _pendingLevel = -1;
            foreach (var go in _objects.ToArray())
                if (!go._destroyed && go.transform._parent is null && !go._keep) DestroyNow(go);
            Application.loadedLevel = level;
            if (_scenes.TryGetValue(level, out var builder))
            {
                _building = true;
                try { builder(); }
                finally { _building = false; }
                foreach (var go in _objects.ToArray())
                    if (go.transform._parent is null) Refresh(go);
            }
            foreach (var op in _loadOps) op._done = true;
            _loadOps.Clear();
        }

        internal static void Register(GameObject go) => _objects.Add(go);

        internal static List<GameObject> Objects() => _objects.FindAll(g => !g._destroyed && !g.IsAsset);

        internal static List<Object> Live(Type type)
        {
            var list = new List<Object>();
            foreach (var go in Objects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go._components)
                    if (!c._destroyed && type.IsInstanceOfType(c)) list.Add(c);
            }
            return list;
        }

        internal static void Keep(Object target)
        {
            var go = target as GameObject ?? (target as Component)?._go;
            if (go is not null) go.transform.root._go._keep = true;
        }

        internal static Component NewComponent(Type type) => (Component)New(type);

        // A fresh instance: its constructor and field initializers run when it has a parameterless constructor.
        static object New(Type type)
        {
            try { return Activator.CreateInstance(type, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(type); }
        }

        // Sends Awake / OnEnable / OnDisable as the object's (or one component's) state now requires.
        internal static void Refresh(GameObject go, Component only = null)
        {
            if (_building || go._destroyed || go.IsAsset) return;
            if (only != null)
            {
                if (only is MonoBehaviour one) Activate(one);
                return;
            }
            foreach (var c in go._components.ToArray())
                if (c is MonoBehaviour b) Activate(b);
            foreach (var child in go.transform._children.ToArray()) Refresh(child._go);
        }

        static void Activate(MonoBehaviour b)
        {
            if (b._destroyed) return;
            if (b._go.activeInHierarchy && !b._awoken)
            {
                b._awoken = true;
                Send(b, "Awake", null);
            }
            bool active = b._go.activeInHierarchy;
            bool run = active && b.enabled && !b._destroyed;
            if (run && !b._onEnabled)
            {
                b._onEnabled = true;
                if (!b._started && !b._startQueued)
                {
                    b._startQueued = true;
                    _starts.Add(b);
                }
                Send(b, "OnEnable", null);
            }
            else if (!run && b._onEnabled)
            {
                b._onEnabled = false;
                Send(b, "OnDisable", null);
            }
            if (!active) StopRoutines(b, c => true);
        }

        #endregion

        #region Destroy

        internal static void Destroy(Object obj, float t)
        {
            if (obj) _destroys.Add(new KeyValuePair<Object, double>(obj, Time._time + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj._destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    Kill(go);
                    go.transform._parent?._children.Remove(go.transform);
                    break;
                case Transform t:
                    DestroyNow(t._go);
                    break;
                case Component c:
                    Kill(c);
                    c._go._components.Remove(c);
                    break;
                default:
                    obj._destroyed = true;
                    break;
            }
        }

        static void Kill(GameObject go)
        {
            foreach (var c in go._components.ToArray())
                if (!(c is Transform)) Kill(c);
            foreach (var child in go.transform._children.ToArray()) Kill(child._go);
            go.transform._destroyed = true;
            go._destroyed = true;
            _objects.Remove(go);
        }

        static void Kill(Component c)
        {
            if (c._destroyed) return;
            if (c is MonoBehaviour b)
            {
                if (b._onEnabled)
                {
                    b._onEnabled = false;
                    Send(b, "OnDisable", null);
                }
                if (b._awoken) Send(b, "OnDestroy", null);
                StopRoutines(b, r => true);
                CancelInvokes(b, null);
            }
            c._destroyed = true;
        }

        #endregion

        #region Messages

        static MethodInfo FindMethod(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && found == null; t = t.BaseType)
                foreach (var m in t.GetMethods(flags))
                    if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
            return _methods[(type, name)] = found;
        }

        // Calls a method by name (any access, declared on the class or a base class); found = whether it exists.
        internal static object CallMethod(MonoBehaviour b, string name, object arg, out bool found)
        {
            var m = FindMethod(b.GetType(), name);
            found = m != null;
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                object[] args = null;
                if (ps.Length == 1)
                {
                    var pt = ps[0].ParameterType;
                    if (arg != null && !pt.IsInstanceOfType(arg) && arg is IConvertible) arg = Convert.ChangeType(arg, pt);
                    args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                return m.Invoke(b, args);
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException t && t.InnerException != null ? t.InnerException : e);
                return null;
            }
        }

        // A message: a method returning IEnumerator runs as a coroutine, as Unity does.
        internal static bool Send(MonoBehaviour b, string name, object arg)
        {
            var result = CallMethod(b, name, arg, out bool found);
            // Any message whose method returns IEnumerator becomes a coroutine here, Update and
            // OnGUI included. Unity allows this only for Start and some event messages, and
            // reports an error for Update.
            if (result is IEnumerator routine) StartRoutine(b, routine, null);
            return found;
        }

        #endregion

        #region Coroutines and invokes

        internal static Coroutine StartRoutine(MonoBehaviour b, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (b._destroyed || !b._go.activeInHierarchy || b._go.IsAsset)
            {
                Debug.LogWarning("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { _owner = b, _routine = routine, _name = name };
            _routines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            object y;
            try
            {
                if (!c._routine.MoveNext())
                {
                    End(c);
                    return;
                }
                y = c._routine.Current;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                End(c);
                return;
            }
            if (c._done) return;
            c._frame = Time.frameCount;
            if (y is IEnumerator nested) y = StartRoutine(c._owner, nested, null);
            c._wait = y;
            if (y is WaitForSeconds w) c._until = Time._time + w._seconds;
            else if (y is Coroutine child)
            {
                if (child._done) c._wait = null;
                else child._waiters.Add(c);
            }
        }

        static void End(Coroutine c)
        {
            c._done = true;
            _routines.Remove(c);
            var waiters = c._waiters.ToArray();
            c._waiters.Clear();
            foreach (var w in waiters)
                if (!w._done) Advance(w);
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (var c in _routines.ToArray())
            {
                if (c._done) continue;
                bool ready;
                if (endOfFrame) ready = c._wait is WaitForEndOfFrame;
                else if (Time.frameCount <= c._frame) ready = false;
                else
                    switch (c._wait)
                    {
                        case WaitForEndOfFrame _: ready = false; break;
                        case Coroutine _: ready = false; break;
                        case WaitForSeconds _: ready = Time._time >= c._until - 1e-6; break;
                        case AsyncOperation op: ready = op.isDone; break;
                        case WWW www: ready = www.isDone; break;
                        default: ready = true; break;
                    }
                if (ready) Advance(c);
            }
        }

        internal static void StopRoutines(MonoBehaviour b, Predicate<Coroutine> match)
        {
            foreach (var c in _routines.ToArray())
                if (ReferenceEquals(c._owner, b) && match(c))
                {
                    c._done = true;
                    _routines.Remove(c);
                }
        }

        internal static void AddInvoke(MonoBehaviour b, string method, float time, float rate) =>
            _invokes.Add(new Invocation { Owner = b, Method = method, Time = Time._time + time, Rate = rate });

        internal static void CancelInvokes(MonoBehaviour b, string method) =>
            _invokes.RemoveAll(i => ReferenceEquals(i.Owner, b) && (method == null || i.Method == method));


        #endregion

        #region Instantiate

        static readonly Assembly EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original)
        {
            if (original is null) throw new ArgumentException("The Object you want to instantiate is null.");
            var source = original as GameObject ?? (original as Component)?._go;
            if (source is null)
            {
                var copy = original.MemberwiseCopy();
                copy._destroyed = false;
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CopyTree(source, null, map);
            root.name = source.name + "(Clone)";
            root.transform._localPosition = source.transform.position;
            root.transform._localRotation = source.transform.rotation;
            // The clone's root takes the source's world (lossy) scale as its local scale, whereas
            // Unity's Instantiate without a parent keeps the source's local scale.
            root.transform._localScale = source.transform.lossyScale;
            foreach (var pair in map)
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, c.GetType(), map, 0);
                    if (c is Behaviour b) ((Behaviour)pair.Value)._disabled = b._disabled;
                }
            Refresh(root);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name) { layer = source.layer, tag = source.tag, _activeSelf = source._activeSelf };
            var t = go.transform;
            var st = source.transform;
            map[source] = go;
            map[st] = t;
            t._localPosition = st._localPosition;
            t._localRotation = st._localRotation;
            t._localScale = st._localScale;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
            }
            foreach (var c in source._components)
                if (!(c is Transform) && !c._destroyed)
                {
                    var n = NewComponent(c.GetType());
                    n._go = go;
                    go._components.Add(n);
                    map[c] = n;
                }
            foreach (var child in st._children.ToArray()) CopyTree(child._go, t, map);
            return go;
        }

        // Types of this assembly (the engine's own) copy all their fields; scripts copy what Unity serializes.
        static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map, int depth)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool all = t.Assembly == EngineAssembly;
                foreach (var f in t.GetFields(flags))
                    if (all || Serialized(f)) f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
            }
        }

        static bool Serialized(FieldInfo f) =>
            !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType);

        static bool SerializableType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || CustomSerializable(t);
        }

        static bool CustomSerializable(Type t) =>
            t.IsClass && !t.IsAbstract && !t.IsGenericType && !typeof(Delegate).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t)
            && t.Assembly != typeof(object).Assembly && (t.Attributes & TypeAttributes.Serializable) != 0;

        static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out var m) ? m : o;
                case string _:
                    return v;
                case Array a:
                    var array = (Array)a.Clone();
                    if (a.Rank == 1)
                        for (int i = 0; i < a.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map, depth), i);
                    return array;
            }
            var type = v.GetType();
            // Past eight nested levels the clone shares the original object instead of copying it.
            // Unity's serializer stops at a depth limit of ten and does not keep the reference.
            if (type.IsValueType || depth > 8) return v;
            if (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(List<>) || v is IDictionary))
            {
                var copy = Activator.CreateInstance(type);
                if (v is IDictionary d)
                    foreach (DictionaryEntry e in d) ((IDictionary)copy)[CopyValue(e.Key, map, depth)] = CopyValue(e.Value, map, depth);
                else
                    foreach (var e in (IList)v) ((IList)copy).Add(CopyValue(e, map, depth));
                return copy;
            }
            if (v is Delegate || !(CustomSerializable(type) || (type.Assembly == EngineAssembly && !type.IsAbstract))) return v;
            var n = New(type);
            CopyFields(v, n, type, map, depth + 1);
            return n;
        }

        #endregion
    }
}
