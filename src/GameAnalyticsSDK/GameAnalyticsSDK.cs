/*
 * Android is 1 in sign-up but 2 in GAPlatform, where 0 is None.
 */
namespace GameAnalyticsSDK
{
	public enum GAPlatformSignUp
	{
		iOS = 0,
		Android = 1
	}

	public enum GAPlatform
	{
		None = 0,
		iOS = 1,
		Android = 2
	};
}
