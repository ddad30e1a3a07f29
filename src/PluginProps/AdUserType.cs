/*
 * User ad kinds, numbered 1 and 2.
 */
namespace PluginProps
{
	public enum AdUserType {
		BANNER = 1,
		SQUARE = 2
	}
}
