using System;
using UnityEngine;

namespace Vehicle
{
/// <summary>
/// Tyre friction as a function of slip, like Unity's WheelFrictionCurve: the value rises linearly
/// from 0 to extremumValue at extremumSlip, then moves linearly to asymptoteValue at asymptoteSlip
/// and stays there.
/// </summary>
[Serializable]
public struct WheelSlipFrictionCurveDesc
{
	public float extremumSlip;
	public float extremumValue;
	public float asymptoteSlip;
	public float asymptoteValue;

	// Friction value for a slip of either sign; the result is never negative.
	public float Evaluate(float slip)
	{
		slip = Mathf.Abs(slip);
		if (slip <= extremumSlip)
		{
			return extremumSlip > 0.0f ? extremumValue * slip / extremumSlip : extremumValue;
		}
		if (slip < asymptoteSlip)
		{
			float t = (slip - extremumSlip) / (asymptoteSlip - extremumSlip);
			return Mathf.Lerp(extremumValue, asymptoteValue, t);
		}
		return asymptoteValue;
	}
}
} // namespace Vehicle
