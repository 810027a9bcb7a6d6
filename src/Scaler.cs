/*
 * Maps an input range onto an output range, either linearly or along an exponential curve,
 * clamping both the input and the result to their ranges.
 */
using UnityEngine;

public class Scaler
{
	private enum Type{
		LINEAR,
		EXPONENTIAL
	};

	private float InMin;
	private float InMax;
	private float OutMin;
	private float OutMid;
	private float OutMax;
	private Type mType;
	private float mInvInRange;
	private float A;
	private float B;
	private float C;

	public Scaler(float in_min, float in_max, float out_min, float out_max)
	{
		mType = Type.LINEAR;
		InMin = in_min;
		InMax = in_max;
		OutMin = out_min;
		OutMax = out_max;
		mInvInRange = 1.0f / (in_max - in_min);
	}

	public Scaler(float in_min, float in_max, float out_min, float out_mid, float out_max)
	{
		mType = Type.EXPONENTIAL;
		InMin = in_min;
		InMax = in_max;
		OutMin = out_min;
		OutMid = out_mid;
		OutMax = out_max;		
		mInvInRange = 1.0f / (in_max - in_min);
		// A, B and C fit A+B*e^(C*x) through OutMin at x=0, OutMid at x=0.5 and OutMax at x=1;
		// e.g. outputs 0, 1, 4 give A=-0.5, B=0.5, C=2ln3. An OutMid equal to the average of
		// OutMin and OutMax makes the denominator zero.
		A = (OutMin * OutMax - OutMid*OutMid)/(OutMin-2*OutMid+OutMax);
		B = (OutMid - OutMin) * (OutMid - OutMin) /(OutMin - 2*OutMid + OutMax);
		C = 2 * Mathf.Log((OutMax - OutMid)/(OutMid - OutMin));
	}

	public float ExpScale(float inp)
	{
		inp = Mathf.Clamp(inp, InMin, InMax);
		float x = (inp - InMin) * mInvInRange;
		float outt = A + B * Mathf.Exp(C*x);
		return Mathf.Clamp(outt, OutMin, OutMax);
	}

	public float LinScale(float inp)
	{
		inp = Mathf.Clamp(inp, InMin, InMax);
		float x = (inp - InMin) * mInvInRange;
		float y = OutMin + x * (OutMax - OutMin);
		return Mathf.Clamp(y, OutMin, OutMax);
	}
}
