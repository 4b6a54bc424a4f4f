// Stand-in for the Unity engine: the frame loop. Not Unity API: the start program and the tests step frames
// with Step, touch the screen with Finger and clear everything between runs with Reset. Messages are found by
// name, private ones too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.AI;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Drives Unity-style messages, invokes, coroutines, triggers, destroys and Instantiate over
    /// static lists that last until Reset, with Step as the only clock. It is simpler than Unity in
    /// ways that game code can notice: FixedUpdate runs once per stepped frame, UpdateTriggers
    /// reports only entering and leaving, destroyed components get no OnDisable, and a clone shares
    /// public references that Unity would not copy.
    /// </summary>
    public static class EngineDriver
    {
        class PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float due;
            public float repeat;
        }

        class TimedDestroy
        {
            public Object target;
            public float due;
        }

        static List<GameObject> m_Objects = new List<GameObject>();
        static List<Component> m_Behaviours = new List<Component>();
        static List<MonoBehaviour> m_PendingStarts = new List<MonoBehaviour>();
        static List<PendingInvoke> m_Invokes = new List<PendingInvoke>();
        static List<Coroutine> m_Coroutines = new List<Coroutine>();
        static List<Object> m_Destroys = new List<Object>();
        static List<TimedDestroy> m_TimedDestroys = new List<TimedDestroy>();
        static HashSet<(Collider, Collider)> m_Touching = new HashSet<(Collider, Collider)>();
        static Dictionary<(Type, string, int), MethodInfo> m_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static string m_PendingScene;

        public static bool QuitRequested { get; set; }
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static void Register(GameObject go)
        {
            m_Objects.Add(go);
        }

        internal static List<GameObject> LiveObjects()
        {
            return m_Objects.FindAll(go => !go.m_Destroyed);
        }

        static MethodInfo Find(Type type, string name, int argc)
        {
            MethodInfo found;
            if (m_Methods.TryGetValue((type, name, argc), out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == argc)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            m_Methods[(type, name, argc)] = found;
            return found;
        }

        internal static object Send(Component c, string message, params object[] args)
        {
            if (!(c is MonoBehaviour)) return null;
            MethodInfo m = Find(c.GetType(), message, args.Length);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Exception inner = e.InnerException ?? e;
                Errors.Add(inner);
                Console.WriteLine("Exception in " + c.GetType().Name + "." + message + ": " + inner);
                return null;
            }
        }

        internal static void Wake(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour)
                {
                    m_Behaviours.Add(c);
                    m_PendingStarts.Add((MonoBehaviour)c);
                }
                Send(c, "Awake");
            }
            if (c is Behaviour && ((Behaviour)c).m_Enabled && !c.m_Destroyed) Send(c, "OnEnable");
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float repeat)
        {
            m_Invokes.Add(new PendingInvoke { target = target, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvokes(MonoBehaviour target, string method)
        {
            m_Invokes.RemoveAll(i => i.target == (object)target && i.method == method);
        }

        static void StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            m_Coroutines.Add(co);
            Advance(co);
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Errors.Add(e);
                    Console.WriteLine("Exception in coroutine of " + co.owner.GetType().Name + ": " + e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator)
                {
                    co.stack.Push((IEnumerator)top.Current);
                    continue;
                }
                // Any yielded value that is not an IEnumerator resumes on the next Step, whatever
                // it asks for, unlike Unity, where yield instructions wait for their time or
                // condition.
                return;
            }
            co.done = true;
        }

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) m_TimedDestroys.Add(new TimedDestroy { target = obj, due = Time.time + t });
            else if (!m_Destroys.Contains(obj)) m_Destroys.Add(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> subtree = new List<GameObject>();
                go.CollectSubtree(subtree);
                foreach (GameObject g in subtree)
                {
                    foreach (Component c in g.m_Components.ToArray()) DestroyComponent(c);
                    g.m_Destroyed = true;
                }
                if (go.transform.parent != null) go.transform.parent.m_Children.Remove(go.transform);
                return;
            }
            Component comp = obj as Component;
            if (comp != null && !(comp is Transform))
            {
                DestroyComponent(comp);
                if (comp.gameObject != null) comp.gameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            // Only OnDestroy is sent, unlike Unity, which first sends OnDisable to an enabled
            // component on an active object.
            if (c.m_Awoken) Send(c, "OnDestroy");
            c.m_Destroyed = true;
            m_Behaviours.Remove(c);
            m_PendingStarts.Remove(c as MonoBehaviour);
            m_Invokes.RemoveAll(i => i.target == (object)c);
            m_Coroutines.RemoveAll(co => co.owner == (object)c);
        }

        static bool Runs(Component c)
        {
            return !c.m_Destroyed && ((MonoBehaviour)c).m_Started && ((Behaviour)c).isActiveAndEnabled;
        }

        static void SendToAll(string message)
        {
            foreach (Component c in m_Behaviours.ToArray())
            {
                if (Runs(c)) Send(c, message);
            }
        }

        // One frame: Starts due, FixedUpdate and trigger enter/exit (not while time stands still), Update, agents,
        // due Invokes, coroutines, LateUpdate, touches' phases, end-of-frame destroys, then a pending scene load.
        public static void Step(float dt)
        {
            // Unlike Unity, the scaled delta is not capped by a maximum delta time, so one long
            // step moves time, agents and due invokes by the whole amount.
            Time.unscaledTime += dt;
            Time.deltaTime = dt * Time.timeScale;
            Time.time += Time.deltaTime;

            foreach (MonoBehaviour mb in m_PendingStarts.ToArray())
            {
                if (mb.m_Destroyed || !mb.isActiveAndEnabled) continue;
                m_PendingStarts.Remove(mb);
                mb.m_Started = true;
                object result = Send(mb, "Start");
                if (result is IEnumerator) StartCoroutine(mb, (IEnumerator)result);
            }

            // FixedUpdate and the trigger check run once per Step whatever Time.fixedDeltaTime
            // holds, unlike Unity, which runs as many fixed steps as the elapsed time needs,
            // possibly none or several.
            if (Time.deltaTime > 0f)
            {
                SendToAll("FixedUpdate");
                UpdateTriggers();
            }
            SendToAll("Update");

            foreach (GameObject go in LiveObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (NavMeshAgent agent in go.GetComponents<NavMeshAgent>())
                {
                    if (agent.enabled) agent.Move(Time.deltaTime);
                }
            }

            foreach (PendingInvoke inv in m_Invokes.ToArray())
            {
                while (inv.due <= Time.time && m_Invokes.Contains(inv) && !inv.target.m_Destroyed)
                {
                    if (inv.repeat > 0f) inv.due += inv.repeat;
                    else m_Invokes.Remove(inv);
                    Send(inv.target, inv.method);
                }
            }

            foreach (Coroutine co in m_Coroutines.ToArray())
            {
                if (co.done || co.owner.m_Destroyed || !co.owner.gameObject.activeInHierarchy) continue;
                Advance(co);
            }
            m_Coroutines.RemoveAll(co => co.done);

            SendToAll("LateUpdate");
            Input.m_Touches.RemoveAll(t => t.phase == TouchPhase.Ended);
            for (int i = 0; i < Input.m_Touches.Count; i++)
            {
                Touch held = Input.m_Touches[i];
                held.phase = TouchPhase.Stationary;
                Input.m_Touches[i] = held;
            }

            foreach (TimedDestroy td in m_TimedDestroys.ToArray())
            {
                if (td.due <= Time.time)
                {
                    m_TimedDestroys.Remove(td);
                    m_Destroys.Add(td.target);
                }
            }
            while (m_Destroys.Count > 0)
            {
                Object obj = m_Destroys[0];
                m_Destroys.RemoveAt(0);
                DestroyNow(obj);
            }
            m_Objects.RemoveAll(go => go.m_Destroyed);

            if (m_PendingScene != null)
            {
                string scene = m_PendingScene;
                m_PendingScene = null;
                foreach (GameObject go in LiveObjects())
                {
                    if (go.transform.parent == null && !go.m_DontDestroyOnLoad) DestroyNow(go);
                }
                m_Objects.RemoveAll(go => go.m_Destroyed);
                m_TimedDestroys.RemoveAll(td => td.target.m_Destroyed);
                SceneManager.Loaded(scene);
            }
        }

        // Puts a finger down at a screen point in pixels, moves it there while it is held, or lifts it.
        public static void Finger(int fingerId, Vector2 position, bool held)
        {
            int i = Input.m_Touches.FindIndex(t => t.fingerId == fingerId);
            if (i < 0)
            {
                if (held) Input.m_Touches.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
                return;
            }
            Touch touch = Input.m_Touches[i];
            touch.position = position;
            if (!held) touch.phase = TouchPhase.Ended;
            else if (touch.phase != TouchPhase.Began) touch.phase = TouchPhase.Moved;
            Input.m_Touches[i] = touch;
        }

        // Trigger messages go to both objects when a trigger collider starts or stops overlapping another
        // collider and one of the two has a Rigidbody.
        static void UpdateTriggers()
        {
            // OnTriggerStay is never sent here, unlike Unity, which sends it each physics step
            // while the pair overlaps.
            List<Collider> live = new List<Collider>(Physics.LiveColliders(Physics.AllLayers));
            HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (!a.isTrigger && !b.isTrigger) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra == null && rb == null) continue;
                    if (a.gameObject == b.gameObject || (ra != null && ra == rb)) continue;
                    if (Collider.Overlap(a, b)) now.Add((a, b));
                }
            }
            foreach ((Collider, Collider) pair in now)
            {
                if (!m_Touching.Contains(pair)) SendTrigger(pair, "OnTriggerEnter");
            }
            foreach ((Collider, Collider) pair in m_Touching)
            {
                if (!now.Contains(pair) && pair.Item1.IsLive && pair.Item2.IsLive) SendTrigger(pair, "OnTriggerExit");
            }
            m_Touching = now;
        }

        static void SendTrigger((Collider, Collider) pair, string message)
        {
            SendTriggerTo(pair.Item1, pair.Item2, message);
            SendTriggerTo(pair.Item2, pair.Item1, message);
        }

        static void SendTriggerTo(Collider self, Collider other, string message)
        {
            List<GameObject> targets = new List<GameObject> { self.gameObject };
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject) targets.Add(body.gameObject);
            foreach (GameObject go in targets)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    // Disabled scripts are skipped, unlike Unity, which also sends trigger
                    // messages to disabled MonoBehaviours.
                    if (c is MonoBehaviour && ((MonoBehaviour)c).isActiveAndEnabled) Send(c, message, other);
                }
            }
        }

        // Instantiate: clones the object with its children and components, points references inside the
        // clone at the clone's own parts, then wakes it.
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
            if (source == null) throw new ArgumentException("Only GameObjects and components can be instantiated here.");
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> sources = new List<GameObject>();
            source.CollectSubtree(sources);
            foreach (GameObject s in sources)
            {
                GameObject copy = new GameObject(s == source ? s.name + "(Clone)" : s.name);
                copy.layer = s.layer;
                copy.tag = s.tag;
                copy.m_ActiveSelf = s.m_ActiveSelf;
                if (s.transform is RectTransform) copy.ReplaceTransform(new RectTransform());
                map[s] = copy;
                map[s.transform] = copy.transform;
                if (s != source) copy.transform.SetParent((Transform)map[s.transform.parent], false);
                copy.transform.localPosition = s.transform.localPosition;
                copy.transform.localRotation = s.transform.localRotation;
                copy.transform.localScale = s.transform.localScale;
                foreach (Component c in s.m_Components)
                {
                    if (c is Transform || c.m_Destroyed) continue;
                    Component cc = (Component)Activator.CreateInstance(c.GetType());
                    cc.m_GameObject = copy;
                    copy.m_Components.Add(cc);
                    map[c] = cc;
                }
            }
            GameObject root = (GameObject)map[source];
            root.transform.position = position ?? source.transform.position;
            root.transform.rotation = rotation ?? source.transform.rotation;
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
            }
            List<GameObject> copies = new List<GameObject>();
            root.CollectSubtree(copies);
            foreach (GameObject go in copies)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_Components.ToArray()) Wake(c);
            }
            return map[original];
        }

        // Unity's serializer leaves no public string, array or list of a script null: they start empty.
        internal static void InitSerializedFields(Component c)
        {
            for (Type t = c.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly) return;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (f.GetValue(c) != null || f.IsInitOnly) continue;
                    Type ft = f.FieldType;
                    if (ft == typeof(string)) f.SetValue(c, "");
                    else if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                }
            }
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
        }

        // Like Unity, a clone gets the serialized state: the public fields of the game's scripts and all of the
        // engine components' own state.
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
            for (Type t = from.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Private fields marked SerializeField are not copied here, unlike Unity's
                    // Instantiate, while every public field is, whatever its type.
                    if (!engineType && (!f.IsPublic || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly)) continue;
                    f.SetValue(to, CopyValue(f.GetValue(from), map));
                }
            }
            if (from is Behaviour) ((Behaviour)to).m_Enabled = ((Behaviour)from).m_Enabled;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType) return value;
            Object uo = value as Object;
            if (uo != null)
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = (Array)array.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
                return copy;
            }
            Type type = value.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value) list.Add(CopyValue(item, map));
                return list;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null)
            {
                object copy = Activator.CreateInstance(type);
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    f.SetValue(copy, CopyValue(f.GetValue(value), map));
                }
                return copy;
            }
            // Any other reference, such as a Dictionary or a class without [Serializable], is
            // shared with the original, unlike Unity, where a field it does not serialize keeps
            // the clone's own initial value.
            return value;
        }

        // Clears the engine between runs: destroys every object (OnDestroy runs), then resets time, settings
        // and recordings.
        public static void Reset()
        {
            foreach (GameObject go in LiveObjects())
            {
                if (go.transform.parent == null) DestroyNow(go);
            }
            m_Objects.Clear();
            m_Behaviours.Clear();
            m_PendingStarts.Clear();
            m_Invokes.Clear();
            m_Coroutines.Clear();
            m_Destroys.Clear();
            m_TimedDestroys.Clear();
            m_Touching.Clear();
            Input.m_Touches.Clear();
            m_PendingScene = null;
            SceneManager.ClearHandlers();
            Time.time = Time.deltaTime = Time.unscaledTime = 0f;
            Time.m_TimeScale = 1f;
            Time.m_FixedDeltaTime = 0.02f;
            QualitySettings.m_Level = 5;
            Screen.m_Width = 1920;
            Screen.m_Height = 1080;
            Physics.gravity = new Vector3(0, -9.81f, 0);
            Social.Active = new UnityEngine.SocialPlatforms.Local();
            AudioSource.clipsPlayedAtPoint.Clear();
            Random.InitState(0);
            QuitRequested = false;
            Errors.Clear();
        }
    }
}
