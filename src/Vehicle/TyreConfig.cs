using UnityEngine;

namespace Vehicle
{
/// <summary>
/// Slip points and friction values define a curve with a peak (extremum) and a plateau (asymptote);
/// the Max/Min pairs are blended by speed up to the given speed limits.
/// </summary>
[System.Serializable]
public class TyreConfig
{
	public float tyreEfficiency = 1.0f;

	// constant
	public float forwardAsymptoteSlip = 1.0f;
	public float forwardExtremumSlip = 0.25f;
	public float sidewaysAsymptoteSlip = 1.0f;
	public float sidewaysExtremumSlip = 0.25f;

	// constant
	public float forwardFrictionExtremumValue = 10.0f;
	public float forwardFrictionAsymptoteValue = 5.0f;

	// used for calculation
	public float speedForMinSidewaysFriction = 200.0f;		// speed at which sidways friction should be at minimum

	// variable, user input
	public float sidewaysFrictionExtremumMaxValue = 12.0f;
	public float sidewaysFrictionExtremumMinValue = 7.0f;
	public float sidewaysFrictionAsymptoteMaxValue = 10.0f;
	public float sidewaysFrictionAsymptoteMinValue = 5.0f;

	// used for calculation
	public float speedForMinHandbrakeFriction = 200.0f;		// speed at which handbrake friction should be at minimum

	public float handbrakeFrictionExtremumMaxValue = 4.0f;
	public float handbrakeFrictionExtremumMinValue = 1.0f;
	public float handbrakeFrictionAsymptoteMaxValue = 2.0f;
	public float handbrakeFrictionAsymptoteMinValue = 0.75f;

	// control responsiveness via steering of the vehicle
	public float extraLateralFrictionNoSteering = 1.25f;
	public float steeringForNoExtraLatFriction = 0.1f;		// 10% steering will result in little to no extra friction

	public TyreConfig ()
	{
	}
}
} // namespace Vehicle
