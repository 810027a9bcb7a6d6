// Stand-in for the Unity engine's player loop: object lifetime (Awake/OnEnable/Start/OnDisable/OnDestroy),
// the frame (FixedUpdate and physics, Update, Invoke, coroutines, LateUpdate, OnGUI, end of frame,
// destroys, scene loads), messages found by name, and Instantiate's deep copy. Engine internals, not engine API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class World
    {
        internal static List<GameObject> Objects = new List<GameObject>();
        internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        internal static List<Coroutine> Coroutines = new List<Coroutine>();
        internal static int BuildDepth;
        internal static int AssetDepth;
        internal static bool InFrame;
        internal static bool InFixedStep;
        internal static int Frame;
        internal static string ActiveScene = "";
        internal static Dictionary<string, Action> Scenes = new Dictionary<string, Action>();

        static List<MonoBehaviour> sPendingStart = new List<MonoBehaviour>();
        static List<MonoBehaviour> sDeferred = new List<MonoBehaviour>();
        static List<InvokeCall> sInvokes = new List<InvokeCall>();
        static List<Object> sPendingDestroy = new List<Object>();
        static List<KeyValuePair<Object, double>> sDelayedDestroy = new List<KeyValuePair<Object, double>>();
        static Dictionary<Type, List<Component>> sTracked = new Dictionary<Type, List<Component>>();
        static string sPendingScene;

        class InvokeCall
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
        }

        internal static void Reset()
        {
            foreach (GameObject go in Objects.ToArray())
                if (!go.mIsAsset && !go.mDestroyed && go.mTransform.mParent == null)
                    DestroyNow(go);
            Objects.Clear();
            Behaviours.Clear();
            Coroutines.Clear();
            sPendingStart.Clear();
            sDeferred.Clear();
            sInvokes.Clear();
            sPendingDestroy.Clear();
            sDelayedDestroy.Clear();
            sTracked.Clear();
            sPendingScene = null;
            BuildDepth = AssetDepth = 0;
            InFrame = InFixedStep = false;
            Frame = 0;
            ActiveScene = "";
        }

        // ---- registries ----

        internal static void AddObject(GameObject go) { Objects.Add(go); }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            for (int i = 0; i < Objects.Count; i++)
            {
                GameObject go = Objects[i];
                if (!go.mIsAsset && !go.mDestroyed)
                    yield return go;
            }
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.mComponents.ToArray())
                    if (!c.mDestroyed && type.IsInstanceOfType(c))
                        yield return c;
            }
        }

        internal static void Track<T>(Component c, bool add)
        {
            List<Component> list;
            if (!sTracked.TryGetValue(typeof(T), out list))
                sTracked[typeof(T)] = list = new List<Component>();
            if (add)
                list.Add(c);
            else
                list.Remove(c);
        }

        // Scene components of a kind, in creation order (live ones; the caller checks active/enabled).
        internal static List<Component> Tracked<T>()
        {
            List<Component> list;
            if (!sTracked.TryGetValue(typeof(T), out list))
                sTracked[typeof(T)] = list = new List<Component>();
            return list;
        }

        // ---- life cycle ----

        internal static void BeginBuild() { BuildDepth++; }

        // Awake/OnEnable of what a builder made run when it returns, in creation order.
        internal static void EndBuild()
        {
            BuildDepth--;
            if (BuildDepth > 0)
                return;
            MonoBehaviour[] list = sDeferred.ToArray();
            sDeferred.Clear();
            foreach (MonoBehaviour mb in list)
                if (!mb.mDestroyed && mb.mGameObject.activeInHierarchy)
                    AwakeAndEnable(mb);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c.mGameObject.mIsAsset)
                return;
            c.OnRegister(true);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null)
                return;
            Behaviours.Add(mb);
            if (BuildDepth > 0)
                sDeferred.Add(mb);
            else if (mb.mGameObject.activeInHierarchy)
                AwakeAndEnable(mb);
        }

        static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (!mb.mAwoken)
            {
                mb.mAwoken = true;
                sPendingStart.Add(mb);
                Call(mb, "Awake");
            }
            if (!mb.mDestroyed && mb.mEnabled && !mb.mEnableCalled && mb.mGameObject.activeInHierarchy)
            {
                mb.mEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (go.mIsAsset || go.mDestroyed || BuildDepth > 0)
                return;
            if (active)
                Activate(go);
            else
                Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                if (!go.activeInHierarchy)
                    return;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.mDestroyed)
                    AwakeAndEnable(mb);
            }
            foreach (Transform child in go.mTransform.mChildren.ToArray())
                if (child.mGameObject.mActiveSelf && go.activeInHierarchy)
                    Activate(child.mGameObject);
        }

        // OnDisable down the hierarchy; coroutines stop, as when the engine deactivates an object.
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null)
                    continue;
                if (mb.mEnableCalled)
                {
                    mb.mEnableCalled = false;
                    Call(mb, "OnDisable");
                }
                StopCoroutines(mb);
            }
            foreach (Transform child in go.mTransform.mChildren.ToArray())
                if (child.mGameObject.mActiveSelf)
                    Deactivate(child.mGameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.mGameObject == null || mb.mGameObject.mIsAsset || BuildDepth > 0 || !mb.mAwoken || !mb.mGameObject.activeInHierarchy)
                return;
            if (mb.mEnabled && !mb.mEnableCalled)
            {
                mb.mEnableCalled = true;
                Call(mb, "OnEnable");
            }
            else if (!mb.mEnabled && mb.mEnableCalled)
            {
                mb.mEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj == null)
                return;
            if (t > 0)
                sDelayedDestroy.Add(new KeyValuePair<Object, double>(obj, Time.sTime + t));
            else if (InFrame)
            {
                if (!sPendingDestroy.Contains(obj))
                    sPendingDestroy.Add(obj);
            }
            else
                DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (!go.mIsAsset && go.activeInHierarchy)
                    Deactivate(go);
                SendDestroy(go);
                Transform t = go.mTransform;
                if (t.mParent != null)
                    t.mParent.mChildren.Remove(t);
                t.mParent = null;
                MarkDestroyed(go);
            }
            else if (obj is Transform)
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component c)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    if (mb.mEnableCalled)
                    {
                        mb.mEnableCalled = false;
                        Call(mb, "OnDisable");
                    }
                    StopCoroutines(mb);
                    if (mb.mAwoken)
                        Call(mb, "OnDestroy");
                }
                c.mGameObject.mComponents.Remove(c);
                Unregister(c);
            }
            else
                obj.mDestroyed = true;
        }

        static void SendDestroy(GameObject go)
        {
            foreach (Component c in go.mComponents.ToArray())
                if (c is MonoBehaviour mb && mb.mAwoken && !mb.mDestroyed)
                    Call(mb, "OnDestroy");
            foreach (Transform child in go.mTransform.mChildren.ToArray())
                SendDestroy(child.mGameObject);
        }

        static void MarkDestroyed(GameObject go)
        {
            go.mDestroyed = true;
            foreach (Component c in go.mComponents)
                Unregister(c);
            Objects.Remove(go);
            foreach (Transform child in go.mTransform.mChildren)
                MarkDestroyed(child.mGameObject);
        }

        static void Unregister(Component c)
        {
            if (c.mDestroyed)
                return;
            c.mDestroyed = true;
            if (c.mGameObject.mIsAsset)
                return;
            c.OnRegister(false);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Behaviours.Remove(mb);
                sPendingStart.Remove(mb);
            }
        }

        // ---- scenes ----

        internal static void LoadScene(string name)
        {
            if (name == null || !Scenes.ContainsKey(name))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded: no scene of that name is registered.");
            // Outside a frame the scene loads before LoadScene returns, and inside one it loads at
            // the end of that same frame; Unity's SceneManager.LoadScene completes only in the
            // next frame.
            if (InFrame)
                sPendingScene = name;
            else
                LoadSceneNow(name);
        }

        internal static void LoadSceneNow(string name)
        {
            if (!Scenes.ContainsKey(name))
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded: no scene of that name is registered.");
            foreach (GameObject go in Objects.ToArray())
                if (!go.mIsAsset && !go.mDestroyed && go.mTransform.mParent == null && !go.mDontDestroy)
                    DestroyNow(go);
            ActiveScene = name;
            BeginBuild();
            try
            {
                Scenes[name]();
            }
            finally
            {
                EndBuild();
            }
            SceneManagement.SceneManager.Loaded();
        }

        // ---- the frame ----

        internal static void RunFrame()
        {
            InFrame = true;
            try
            {
                Frame++;
                Time.sDeltaTime = StandIn.FrameTime * Time.timeScale;
                Time.sTime += Time.sDeltaTime;
                Input.BeginFrame();

                RunPendingStarts();
                double step = Time.fixedDeltaTime;
                // Steps run until fixed time catches up with time, however many that takes; Unity
                // caps the catch-up per frame at Time.maximumDeltaTime and lets fixed time fall
                // behind instead.
                while (step > 0 && Time.sFixedTime + step <= Time.sTime + 1e-9)
                {
                    Time.sFixedTime += step;
                    InFixedStep = true;
                    try
                    {
                        CallAll("FixedUpdate");
                        Physics.Step((float)step);
                    }
                    finally
                    {
                        InFixedStep = false;
                    }
                }
                RunPendingStarts();
                CallAll("Update");
                RunInvokes();
                RunCoroutines(false);
                CallAll("LateUpdate");
                GUI.BeginPass();
                // Each script's OnGUI runs once per frame here; Unity calls it at least twice per
                // frame, once for each GUI event such as Layout and Repaint.
                CallAll("OnGUI");
                GUI.EndPass();
                RunCoroutines(true);
                ProcessDestroys();
                if (sPendingScene != null)
                {
                    string s = sPendingScene;
                    sPendingScene = null;
                    LoadSceneNow(s);
                }
                Input.EndFrame();
            }
            finally
            {
                InFrame = false;
            }
        }

        static void ProcessDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<Object> due = new List<Object>();
                for (int i = sDelayedDestroy.Count - 1; i >= 0; i--)
                {
                    if (sDelayedDestroy[i].Value <= Time.sTime)
                    {
                        due.Insert(0, sDelayedDestroy[i].Key);
                        sDelayedDestroy.RemoveAt(i);
                    }
                }
                due.AddRange(sPendingDestroy);
                sPendingDestroy.Clear();
                if (due.Count == 0)
                    return;
                foreach (Object o in due)
                    DestroyNow(o);
            }
        }

        static void RunPendingStarts()
        {
            bool started = true;
            while (started)
            {
                started = false;
                foreach (MonoBehaviour mb in sPendingStart.ToArray())
                {
                    if (mb.mDestroyed || mb.mStarted)
                    {
                        sPendingStart.Remove(mb);
                        continue;
                    }
                    if (!mb.isActiveAndEnabled)
                        continue;
                    mb.mStarted = true;
                    sPendingStart.Remove(mb);
                    Call(mb, "Start");
                    started = true;
                }
            }
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
            {
                if (!mb.mStarted || !mb.isActiveAndEnabled)
                    continue;
                MethodInfo m = Messages.Find(mb.GetType(), message, 0);
                if (m != null)
                    Invoke(mb, m, null);
            }
        }

        internal static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in Behaviours.ToArray())
                if (!mb.mDestroyed && mb.mGameObject.activeInHierarchy)
                    CallWithArg(mb, "OnApplicationPause", paused);
        }

        // ---- messages ----

        internal static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = Messages.Find(mb.GetType(), message, 0);
            if (m != null)
                Invoke(mb, m, null);
        }

        static bool CallWithArg(MonoBehaviour mb, string message, object arg)
        {
            MethodInfo m = Messages.Find(mb.GetType(), message, 1);
            if (m != null)
            {
                Invoke(mb, m, new object[] { arg });
                return true;
            }
            m = Messages.Find(mb.GetType(), message, 0);
            if (m != null)
            {
                Invoke(mb, m, null);
                return true;
            }
            return false;
        }

        // SendMessage: every script on an active object that has the method, enabled or not.
        internal static bool SendMessageTo(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            bool found = false;
            foreach (Component c in go.mComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.mDestroyed)
                    continue;
                MethodInfo m = arg != null ? Messages.Find(mb.GetType(), message, 1) : null;
                if (m == null)
                    m = Messages.Find(mb.GetType(), message, 0) ?? Messages.Find(mb.GetType(), message, 1);
                if (m == null)
                    continue;
                found = true;
                object[] args = null;
                if (m.GetParameters().Length == 1)
                {
                    Type pt = m.GetParameters()[0].ParameterType;
                    args = new object[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
                }
                Invoke(mb, m, args);
            }
            return found;
        }

        internal static object CallByName(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo m = Messages.Find(mb.GetType(), name, hasArg ? 1 : 0);
            if (m == null)
                return null;
            return Invoke(mb, m, hasArg ? new object[] { arg } : null);
        }

        // Like the engine: an exception in a script is logged and the frame goes on.
        static object Invoke(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            object r = null;
            try
            {
                r = m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            IEnumerator routine = r as IEnumerator;
            if (routine != null && m.Name != "StartCoroutine" && m.ReturnType == typeof(IEnumerator) && IsMessage(m.Name))
                StartCoroutine(mb, routine, m.Name);
            return r;
        }

        static bool IsMessage(string name)
        {
            // An Awake or OnEnable that returns IEnumerator is started as a coroutine here; Unity
            // does not run Awake or OnEnable as coroutines, only Start and the collision and
            // trigger messages among these.
            return name == "Start" || name == "Awake" || name == "OnEnable" || name.StartsWith("OnCollision") || name.StartsWith("OnTrigger");
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                return null;
            if (!owner.mGameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine();
            co.mOwner = owner;
            co.mRoutine = routine;
            co.mMethodName = methodName;
            co.mStack.Push(routine);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in Coroutines)
                if (c.mOwner == owner)
                    c.mDone = true;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.
        static void Step(Coroutine co)
        {
            while (!co.mDone)
            {
                if (co.mOwner.mDestroyed || !co.mOwner.mGameObject.activeInHierarchy)
                {
                    co.mDone = true;
                    break;
                }
                IEnumerator top = co.mStack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.mDone = true;
                    break;
                }
                if (co.mDone)
                    break;
                if (!more)
                {
                    co.mStack.Pop();
                    if (co.mStack.Count == 0)
                        co.mDone = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.mStack.Push(nested);
                    continue;
                }
                co.mWait = y;
                co.mWaitFrame = Frame;
                if (y is WaitForSeconds w)
                    co.mResumeAt = Time.sTime + w.mSeconds;
                return;
            }
            Coroutines.Remove(co);
            foreach (Coroutine waiter in Coroutines.ToArray())
                if (!waiter.mDone && waiter.mWait == co)
                    Step(waiter);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in Coroutines.ToArray())
            {
                if (co.mDone)
                {
                    Coroutines.Remove(co);
                    continue;
                }
                object w = co.mWait;
                bool ready;
                if (w is WaitForEndOfFrame)
                    ready = endOfFrame;
                else if (endOfFrame)
                    ready = false;
                else if (w is WaitForSeconds)
                    ready = Frame > co.mWaitFrame && Time.sTime >= co.mResumeAt;
                else if (w is Coroutine other)
                    ready = other.mDone;
                else if (w is CustomYieldInstruction cy)
                    ready = Frame > co.mWaitFrame && !cy.keepWaiting;
                else
                    ready = Frame > co.mWaitFrame;
                if (ready)
                    Step(co);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            InvokeCall c = new InvokeCall();
            c.Owner = owner;
            c.Method = method;
            c.Due = Time.sTime + time;
            sInvokes.Add(c);
        }

        static void RunInvokes()
        {
            foreach (InvokeCall c in sInvokes.ToArray())
            {
                if (c.Owner.mDestroyed)
                {
                    sInvokes.Remove(c);
                    continue;
                }
                if (Time.sTime < c.Due)
                    continue;
                sInvokes.Remove(c);
                MethodInfo m = Messages.Find(c.Owner.GetType(), c.Method, 0);
                if (m == null)
                    Debug.LogError("Trying to Invoke method: " + c.Owner.GetType().Name + "." + c.Method + " couldn't be called.");
                else
                    Invoke(c.Owner, m, null);
            }
        }
    }

    // Methods found by name on a script and its base classes, public or not.
    internal static class Messages
    {
        static Dictionary<string, MethodInfo> sCache = new Dictionary<string, MethodInfo>();

        internal static MethodInfo Find(Type type, string name, int paramCount)
        {
            string key = type.FullName + "|" + name + "|" + paramCount;
            MethodInfo found;
            if (sCache.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            sCache[key] = found;
            return found;
        }
    }

    // Instantiate: a deep copy of the object's tree. References inside the tree point at the copies;
    // scripts copy their public and [SerializeField] fields (the rest keep their initialisers), engine
    // components their whole state.
    internal static class Cloner
    {
        static readonly MethodInfo sMemberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        internal static Object Clone(Object original, bool placed, Vector3 position, Quaternion rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject;
            if (src == null && original is Component comp)
                src = comp.gameObject;
            if (src == null)
            {
                Object copy = (Object)sMemberwise.Invoke(original, null);
                copy.RenewId();
                copy.name = original.name + "(Clone)";
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            World.BeginBuild();
            try
            {
                root = CloneTree(src, null, map);
                root.name = src.name + "(Clone)";
                foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                    if (pair.Key is Component c && !(c is Transform))
                        CopyFields(c, (Component)pair.Value, map);
                if (placed)
                {
                    root.mTransform.mLocalPosition = position;
                    root.mTransform.mLocalRotation = rotation;
                }
            }
            finally
            {
                World.EndBuild();
            }
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, GameObject parent, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name);
            map[src] = go;
            go.tag = src.tag;
            go.layer = src.layer;
            go.mActiveSelf = src.mActiveSelf;
            if (src.mTransform is RectTransform)
                go.UseRectTransform();
            go.mTransform.CopyFrom(src.mTransform);
            map[src.mTransform] = go.mTransform;
            if (parent != null)
            {
                go.mTransform.mParent = parent.mTransform;
                parent.mTransform.mChildren.Add(go.mTransform);
            }
            foreach (Component c in src.mComponents.ToArray())
            {
                if (c is Transform || c.mDestroyed)
                    continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.Attach(go);
                go.mComponents.Add(nc);
                map[c] = nc;
                if (c is Behaviour b)
                    ((Behaviour)nc).mEnabled = b.mEnabled;
                World.ComponentAdded(nc);
            }
            foreach (Transform child in src.mTransform.mChildren.ToArray())
                CloneTree(child.mGameObject, go, map);
            return go;
        }

        static bool IsEngineType(Type t)
        {
            return t.Namespace != null && t.Namespace.StartsWith("UnityEngine");
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engine = IsEngineType(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!engine && !IsSerialized(f))
                        continue;
                    f.SetValue(dst, CloneValue(f.GetValue(src), map, engine, 0));
                }
            }
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true))
                return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum)
                return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializableType(t.GetElementType());
            // A list of lists, a list of arrays or an array of lists counts as serializable here;
            // Unity's serializer does not store such nested collections.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsAbstract || t.IsInterface || t.IsGenericType || typeof(Delegate).IsAssignableFrom(t))
                return false;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CloneValue(object v, Dictionary<object, object> map, bool engine, int depth)
        {
            // A null field whose type is a [Serializable] class stays null in the copy; Unity's
            // serializer never keeps such a field null and gives the copy a new default instance.
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum)
                return v;
            if (v is Object o)
            {
                object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            if (v is Events.UnityEventBase ev)
                return ev.CloneWithListeners();
            if (depth > 10)
                return v;
            Type t = v.GetType();
            if (v is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    na.SetValue(CloneValue(a.GetValue(i), map, engine, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList nl = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v)
                    nl.Add(CloneValue(item, map, engine, depth + 1));
                return nl;
            }
            if (engine && v is IDictionary d)
            {
                IDictionary nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in d)
                    nd[e.Key] = e.Value;
                return nd;
            }
            if (t.IsValueType || !t.IsDefined(typeof(SerializableAttribute), false))
                return v;
            // A [Serializable] class: copied, not shared.
            object copy = sMemberwise.Invoke(v, null);
            bool copyEngine = IsEngineType(t);
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (copyEngine || IsSerialized(f))
                        f.SetValue(copy, CloneValue(f.GetValue(v), map, copyEngine, depth + 1));
            return copy;
        }
    }
}
