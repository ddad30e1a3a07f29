/*
 * Ad placement values, each a distinct power of two.
 */
namespace PluginProps
{
	public enum AdPos {
		LEFT             = 1,
		TOP              = 2,
		RIGHT            = 4,
		BOTTOM           = 8,
		CENTER_VERTICAL  = 16,
		CENTER_HORIZONTAL = 32,
		CENTER           = 64
	}
}
