// Stand-in for the Unity engine's UnityEngine.Events (UnityEvent and UnityAction) and
// UnityEngine.EventSystems (EventSystem, PointerEventData, RaycastResult, the raycaster and input module bases).
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public abstract class UnityEventBase
    {
        // Instantiate copies the listeners the scene wired, as the engine copies persistent calls.
        internal abstract UnityEventBase CloneWithListeners();
    }

    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> mCalls = new List<UnityAction>();

        public void AddListener(UnityAction call) { mCalls.Add(call); }
        public void Invoke()
        {
            foreach (UnityAction a in mCalls.ToArray())
                a();
        }
        internal override UnityEventBase CloneWithListeners()
        {
            UnityEvent e = (UnityEvent)Activator.CreateInstance(GetType(), true);
            e.mCalls = new List<UnityAction>(mCalls);
            return e;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> mCalls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { mCalls.Add(call); }
        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> a in mCalls.ToArray())
                a(arg0);
        }
        internal override UnityEventBase CloneWithListeners()
        {
            UnityEvent<T0> e = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
            e.mCalls = new List<UnityAction<T0>>(mCalls);
            return e;
        }
    }

}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public float distance;
        public int index;
        public int depth;
        public Vector3 worldPosition;
        public Vector2 screenPosition;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public class EventSystem : UIBehaviour
    {
        GameObject mSelected;

        internal override void OnRegister(bool add) { World.Track<EventSystem>(this, add); }

        // The last enabled EventSystem on an active object.
        public static EventSystem current
        {
            get
            {
                List<Component> list = World.Tracked<EventSystem>();
                for (int i = list.Count - 1; i >= 0; i--)
                    if (((EventSystem)list[i]).isActiveAndEnabled)
                        return (EventSystem)list[i];
                return null;
            }
        }

        public GameObject currentSelectedGameObject { get { return mSelected; } }
        public void SetSelectedGameObject(GameObject selected) { mSelected = selected; }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { mSelected = selected; }

    }
}
