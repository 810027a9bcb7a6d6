// Stands in for the CN Controls plug-in (CnControls): the on-screen D-pad and joystick and the
// input manager that reads them. No touches drive them here: CnInputManager.GetAxis reads the
// axes the host sets (Input.GetAxis) plus the active D-pad buttons and joysticks.
using System.Collections.Generic;
using UnityEngine;

namespace CnControls
{
    public static class CnInputManager
    {
        // The enabled D-pad axes and joysticks.
        internal static List<MonoBehaviour> mControls = new List<MonoBehaviour>();

        public static float GetAxis(string axisName)
        {
            float value = Input.GetAxis(axisName);
            foreach (MonoBehaviour control in mControls)
            {
                DpadAxis dpad = control as DpadAxis;
                if (dpad != null && dpad.AxisName == axisName)
                    value += dpad.GetValue();
                SensitiveJoystick joystick = control as SensitiveJoystick;
                if (joystick != null)
                    value += joystick.GetValue(axisName);
            }
            return value;
        }
    }

    // One D-pad button: while pressed its axis reads AxisMultiplier.
    public class DpadAxis : MonoBehaviour
    {
        public string AxisName = "Vertical";
        public float AxisMultiplier = 1f;
        public int LastFingerId = -1;

        bool mPressed;

        void OnEnable()
        {
            CnInputManager.mControls.Add(this);
        }

        void OnDisable()
        {
            CnInputManager.mControls.Remove(this);
        }

        // A finger (or the host) presses the button.
        public void Press(int fingerId)
        {
            LastFingerId = fingerId;
            mPressed = true;
        }

        // Released only by the finger that pressed it.
        public void TryRelease(int fingerId)
        {
            if (fingerId != LastFingerId)
                return;
            LastFingerId = -1;
            mPressed = false;
        }

        public float GetValue()
        {
            return mPressed ? AxisMultiplier : 0f;
        }
    }

    // The joystick: Stick is where the finger holds it (-1..1 on each axis); each axis reads
    // through SensitivityCurve.
    public class SensitiveJoystick : MonoBehaviour
    {
        public string HorizontalAxisName = "Horizontal";
        public string VerticalAxisName = "Vertical";
        public AnimationCurve SensitivityCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        // stand-in only: the stick's position, set by the host in place of a drag.
        public Vector2 Stick;

        void OnEnable()
        {
            CnInputManager.mControls.Add(this);
        }

        void OnDisable()
        {
            CnInputManager.mControls.Remove(this);
        }

        public float GetValue(string axisName)
        {
            float v;
            if (axisName == HorizontalAxisName)
                v = Stick.x;
            else if (axisName == VerticalAxisName)
                v = Stick.y;
            else
                return 0f;
            return Mathf.Sign(v) * SensitivityCurve.Evaluate(Mathf.Abs(v));
        }
    }
}
