// Stand-in for the Unity engine's object model: Object (destroyed objects compare equal to null),
// GameObject, Component, Behaviour and the Transform hierarchy, with the attributes scripts carry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        /// <summary>
        /// Only the one-type form exists here, unlike Unity's attribute, which also has
        /// constructors taking two or three required component types.
        /// </summary>
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public enum Space { World, Self }

    public class Object
    {
        static int sNextId;
        int mId = ++sNextId;
        string mName = "";
        internal bool mDestroyed;

        public virtual string name { get { return mName; } set { mName = value ?? ""; } }
        public int GetInstanceID() { return mId; }
        internal void RenewId() { mId = ++sNextId; }

        static bool IsNull(Object o) { return (object)o == null || o.mDestroyed; }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && o == null)
                return false;
            return this == o;
        }
        public override int GetHashCode() { return mId; }
        public override string ToString() { return IsNull(this) ? "null" : name + " (" + GetType().FullName + ")"; }

        // Destroy takes effect at the end of the frame (at once outside a frame).
        public static void Destroy(Object obj) { World.Destroy(obj, 0); }
        public static void Destroy(Object obj, float t) { World.Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component c)
                go = c.gameObject;
            if (go != null)
                go.transform.root.gameObject.mDontDestroy = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original, false, Vector3.zero, Quaternion.identity); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, true, position, rotation);
        }
        public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        // Active scene objects only, as the engine finds them.
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in World.FindObjects(type))
                return o;
            return null;
        }
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    public sealed class GameObject : Object
    {
        internal List<Component> mComponents = new List<Component>();
        internal Transform mTransform;
        internal bool mActiveSelf = true;
        internal bool mIsAsset;
        internal bool mDontDestroy;
        string mTag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            mIsAsset = World.AssetDepth > 0;
            mTransform = new Transform();
            mTransform.Attach(this);
            mComponents.Add(mTransform);
            World.AddObject(this);
            if (components != null)
                foreach (Type t in components)
                    AddComponent(t);
        }

        public Transform transform { get { return mTransform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any string is accepted as a tag here, and null becomes "Untagged", unlike Unity, which
        /// throws when the tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get { return mTag; } set { mTag = value ?? "Untagged"; } }
        /// <summary>
        /// Any value is stored as the layer here, unlike Unity, which logs an error for a layer
        /// outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf { get { return mActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = mTransform; t != null; t = t.mParent)
                    if (!t.mGameObject.mActiveSelf)
                        return false;
                return true;
            }
        }
        public bool CompareTag(string tag) { return mTag == tag; }
        /// <summary>
        /// Every object reports the active scene here, unlike Unity, which gives the scene the
        /// object actually belongs to.
        /// </summary>
        public SceneManagement.Scene scene { get { return SceneManagement.SceneManager.GetActiveScene(); } }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
                return;
            bool was = activeInHierarchy;
            mActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now)
                World.ActiveChanged(this, now);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform))
                return mTransform;
            if (type == typeof(RectTransform))
                return UseRectTransform();
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (rc.m_Type0 != null && GetComponent(rc.m_Type0) == null)
                    AddComponent(rc.m_Type0);
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(this);
            mComponents.Add(c);
            World.ComponentAdded(c);
            return c;
        }

        // UI objects carry a RectTransform in place of the plain Transform, as in the engine.
        internal RectTransform UseRectTransform()
        {
            RectTransform rt = mTransform as RectTransform;
            if (rt != null)
                return rt;
            Transform old = mTransform;
            rt = new RectTransform();
            rt.Attach(this);
            rt.mLocalPosition = old.mLocalPosition;
            rt.mLocalRotation = old.mLocalRotation;
            rt.mLocalScale = old.mLocalScale;
            rt.mParent = old.mParent;
            if (old.mParent != null)
                old.mParent.mChildren[old.mParent.mChildren.IndexOf(old)] = rt;
            rt.mChildren = old.mChildren;
            foreach (Transform child in rt.mChildren)
                child.mParent = rt;
            old.mChildren = new List<Transform>();
            old.mParent = null;
            old.mDestroyed = true;
            mTransform = rt;
            mComponents[0] = rt;
            return rt;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (!c.mDestroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (Component c in mComponents)
                if (!c.mDestroyed && c.GetType().Name == type)
                    return c;
            return null;
        }
        public T[] GetComponents<T>() { return ToArray<T>(Collect(typeof(T), false, true, false)); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            List<Component> list = Collect(typeof(T), true, includeInactive, true);
            return list.Count > 0 ? (T)(object)list[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return ToArray<T>(Collect(typeof(T), true, includeInactive, false)); }

        public T GetComponentInParent<T>() { return GetComponentInParent<T>(false); }
        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = mTransform; t != null; t = t.mParent)
            {
                if (!includeInactive && !t.mGameObject.activeInHierarchy)
                    continue;
                Component c = t.mGameObject.GetComponent(typeof(T));
                if (c != null)
                    return (T)(object)c;
            }
            return default(T);
        }
        // Depth first from this object; inactive objects only when asked.
        List<Component> Collect(Type type, bool children, bool includeInactive, bool firstOnly)
        {
            List<Component> list = new List<Component>();
            CollectInto(list, type, children, includeInactive, firstOnly);
            return list;
        }
        void CollectInto(List<Component> list, Type type, bool children, bool includeInactive, bool firstOnly)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in mComponents)
            {
                if (!c.mDestroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                    if (firstOnly)
                        return;
                }
            }
            if (!children)
                return;
            foreach (Transform child in mTransform.mChildren.ToArray())
            {
                child.mGameObject.CollectInto(list, type, true, includeInactive, firstOnly);
                if (firstOnly && list.Count > 0)
                    return;
            }
        }
        static T[] ToArray<T>(List<Component> list)
        {
            T[] a = new T[list.Count];
            for (int i = 0; i < a.Length; i++)
                a[i] = (T)(object)list[i];
            return a;
        }

        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!World.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool received = false;
            foreach (Transform t in mTransform.GetComponentsInChildren<Transform>())
                received |= World.SendMessageTo(t.mGameObject, methodName, parameter);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        // Active scene objects only; a path "a/b" walks children.
        public static GameObject Find(string name)
        {
            if (name == null)
                return null;
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in World.SceneObjects())
            {
                if (go.name != parts[0] || !go.activeInHierarchy || (parts.Length > 1 && go.transform.parent != null))
                    continue;
                Transform t = go.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                    t = t.Find(parts[i]);
                if (t != null && t.gameObject.activeInHierarchy)
                    return t.gameObject;
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined just gives null here, unlike Unity, which throws for a tag
        /// missing from the project's tag list.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (GameObject go in World.SceneObjects())
                if (go.mTag == tag && go.activeInHierarchy)
                    return go;
            return null;
        }
        /// <summary>
        /// A tag that is not defined just gives an empty array here, unlike Unity, which throws for
        /// a tag missing from the project's tag list.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in World.SceneObjects())
                if (go.mTag == tag && go.activeInHierarchy)
                    list.Add(go);
            return list.ToArray();
        }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;

        internal virtual void Attach(GameObject go) { mGameObject = go; }

        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.mTransform; } }
        public string tag { get { return mGameObject.tag; } set { mGameObject.tag = value; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public bool CompareTag(string tag) { return mGameObject.CompareTag(tag); }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
        public Component GetComponent(string type) { return mGameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return mGameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return mGameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return mGameObject.GetComponentInParent<T>(); }

        public void SendMessage(string methodName) { mGameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { mGameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { mGameObject.SendMessage(methodName, value, options); }

        // Engine side: kept in the stand-in's registries while the component is in the scene.
        internal virtual void OnRegister(bool add) { }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                    return;
                mEnabled = value;
                OnEnabledChanged();
            }
        }
        public bool isActiveAndEnabled { get { return mEnabled && !mDestroyed && mGameObject.activeInHierarchy; } }
        internal virtual void OnEnabledChanged() { }
    }

    public class Transform : Component, IEnumerable
    {
        internal Vector3 mLocalPosition = Vector3.zero;
        internal Quaternion mLocalRotation = Quaternion.identity;
        internal Vector3 mLocalScale = Vector3.one;
        internal Transform mParent;
        internal List<Transform> mChildren = new List<Transform>();

        internal Transform() { }

        // Hierarchy links are the cloner's business; this copies the local state.
        internal virtual void CopyFrom(Transform other)
        {
            mLocalPosition = other.mLocalPosition;
            mLocalRotation = other.mLocalRotation;
            mLocalScale = other.mLocalScale;
        }

        public Transform parent { get { return mParent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
        public int childCount { get { return mChildren.Count; } }
        public Transform GetChild(int index) { return mChildren[index]; }
        public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

        public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
        public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value.normalized; } }
        public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = (mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value).normalized; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        public Vector3 lossyScale
        {
            get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = mLocalRotation * Vector3.Scale(mLocalScale, p) + mLocalPosition;
            return mParent == null ? v : mParent.TransformPoint(v);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = mParent == null ? p : mParent.InverseTransformPoint(p);
            v = Quaternion.Inverse(mLocalRotation) * (v - mLocalPosition);
            return new Vector3(Div(v.x, mLocalScale.x), Div(v.y, mLocalScale.y), Div(v.z, mLocalScale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }
        public Vector3 TransformDirection(Vector3 d) { return rotation * d; }
        public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

        public void Translate(Vector3 translation) { Translate(translation, Space.Self); }
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += relativeTo == Space.World ? translation : TransformDirection(translation);
        }
        public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
        public void Translate(float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }

        public void Rotate(Vector3 eulers) { Rotate(eulers, Space.Self); }
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
                localRotation = mLocalRotation * q;
            else
                rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z), Space.Self); }
        public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z), relativeTo); }

        public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.sqrMagnitude > 1e-12f)
                rotation = Quaternion.LookRotation(d, worldUp);
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == mParent)
                return;
            for (Transform t = p; t != null; t = t.mParent)
                if (t == this)
                    return;
            bool wasActive = mGameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (mParent != null)
                mParent.mChildren.Remove(this);
            mParent = p;
            if (p != null)
                p.mChildren.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                mLocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowActive = mGameObject.activeInHierarchy;
            if (wasActive != nowActive)
                World.ActiveChanged(mGameObject, nowActive);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform child in t.mChildren)
                {
                    if (child.mGameObject.name == part)
                    {
                        found = child;
                        break;
                    }
                }
                if (found == null)
                    return null;
                t = found;
            }
            return t;
        }
    }
}
