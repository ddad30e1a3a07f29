/*
 * Purchase outcome states, numbered 0 to 7.
 */
namespace PluginProps
{
	public enum InAppType {
		InAppNoPayment = 0,
		InAppNoWantToBuy = 1,
		InAppWantToBuy = 2,
		InAppFailed = 3,
		InAppRestored = 4,
		InAppRestoredFailed = 5,
		InAppBuyed = 6,
		InAppRefound = 7
	}
}
