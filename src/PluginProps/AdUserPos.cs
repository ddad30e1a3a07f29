/*
 * Placements built as sums of AdPos bits, e.g. TOPLEFT 3 = LEFT 1 + TOP 2.
 */
namespace PluginProps
{
	public enum AdUserPos {
		TOPLEFT = 3,
		TOP = 34,
		TOPRIGHT = 6,
		LEFT = 17,
		CENTER = 48,
		RIGHT = 20,
		BOTTOMLEFT = 9,
		BOTTOM = 40,
		BOTTOMRIGHT = 12
	}
}
