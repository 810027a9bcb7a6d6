// Stand-in for the Unity engine's MonoBehaviour, coroutines and yield instructions, Invoke and Time.
// The frame loop that drives them is in World.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    // Scaled game time; frozen while Time.timeScale is 0.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float mSeconds;
        public WaitForSeconds(float seconds) { mSeconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour mOwner;
        internal IEnumerator mRoutine;
        internal string mMethodName;
        internal Stack<IEnumerator> mStack = new Stack<IEnumerator>();
        internal object mWait;
        internal int mWaitFrame;
        internal double mResumeAt;
        internal bool mDone;

        internal Coroutine() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mAwoken;
        internal bool mEnableCalled;
        internal bool mStarted;

        internal override void OnEnabledChanged() { World.EnabledChanged(this); }

        /// <summary>
        /// Debug.Log drops every message in this stub, so print writes nothing, unlike Unity, which
        /// sends the message to the console.
        /// </summary>
        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine) { return World.StartCoroutine(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object r = World.CallByName(this, methodName, value, value != null);
            IEnumerator e = r as IEnumerator;
            if (e == null)
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return World.StartCoroutine(this, e, methodName);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in World.Coroutines)
                if (c.mOwner == this && c.mRoutine == routine)
                    c.mDone = true;
        }
        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine.mOwner == this)
                routine.mDone = true;
        }
        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in World.Coroutines)
                if (c.mOwner == this && c.mMethodName == methodName)
                    c.mDone = true;
        }
        public void StopAllCoroutines() { World.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { World.AddInvoke(this, methodName, time); }
    }

    public static class Time
    {
        internal static double sTime;
        internal static double sFixedTime;
        internal static double sDeltaTime = 1.0 / 30.0;
        static float sTimeScale = 1f;

        internal static void Reset()
        {
            sTime = sFixedTime = 0;
            sTimeScale = 1f;
            fixedDeltaTime = 0.02f;
            sDeltaTime = StandIn.FrameTime;
        }

        // Inside FixedUpdate, time and deltaTime are the fixed step's, as in the engine.
        public static float time { get { return World.InFixedStep ? (float)sFixedTime : (float)sTime; } }
        public static float deltaTime { get { return World.InFixedStep ? fixedDeltaTime : (float)sDeltaTime; } }
        public static float fixedTime { get { return (float)sFixedTime; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get { return World.Frame; } }
        public static float timeScale
        {
            get { return sTimeScale; }
            set { sTimeScale = Math.Max(0f, value); }
        }
    }
}
