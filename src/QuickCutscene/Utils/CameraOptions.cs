/*
 * Lists camera movement and rotation speed modes: preset speeds, custom, instant, lerp, curve or
 * target-following choices.
 */
namespace QuickCutscene.Utils 
{
	public enum CameraRotationSpeedOptions
	{
		SuperSlow, 
		Slow,
		Medium,
		Fast,
		Faster,
		SuperFast,
		Custom,
		Instant,
		FollowTarget,
		Lerp
	}

	public enum CameraSpeedOptions
	{
		Slow,
		Medium,
		Fast,
		Faster,
		Custom,
		Curve,
		MobileCurve,
		Instant,
		Lerp
	}	
}
