/*
 * Calendar units, powers of two from 4 to 256.
 */
namespace PluginProps
{
	public enum CalendarUnit {
		Year = 4,
		Month = 8,
		Day = 16,
		Hour = 32,
		Minute = 64,
		Second = 128,
		Week = 256
	}
}
