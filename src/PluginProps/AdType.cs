/*
 * Ad sizes, numbered 1 to 5.
 */
namespace PluginProps
{
	public enum AdType {
		BANNER = 1,
		SQUARE = 2,
		LEADERBOARD = 3,
		LARGEBANNER = 4,
		SMARTBANNER = 5
	}
}
