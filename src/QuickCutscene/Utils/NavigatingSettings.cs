/*
 * Lists path types (numbered from one), nav agent commands and legacy animation playback methods.
 */
namespace QuickCutscene.Utils
{
	public enum PathType
	{
		None = 1,
		PathOnly = 2,
		PathAndFrustum = 3
	}

	public enum NavAgentActions
	{
		SetDestination,
		Stop,
		Warp
	}

	public enum LegacyAnimationOptions
	{
		Play,
		Crossfade
	}
}
