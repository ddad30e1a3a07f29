// Stands in for the studio's native Android plugin (namespace AndroidPlugin): the Google Play build's store prices,
// game-services sign-in and achievements, and the studio's "app of the day" service.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AndroidPlugin {
	public static class Core {
		public static bool IsAmazon() {
			return false;
		}
	}

	public static class Inapp {
		// The store's product table: identifier, price.
		static readonly string[,] products = {
			{ "com.renrivan.game.findtheroad.coins1", "$0.99" },
			{ "com.renrivan.game.findtheroad.coins2", "$2.99" },
			{ "com.renrivan.game.findtheroad.coins3", "$4.99" }
		};

		// The store answers each price a frame later, through PluginScript's InAppPrice.
		public static void loadProductDetails() {
			PluginScript.Instance.StartCoroutine(answerPrices());
		}

		static IEnumerator answerPrices() {
			yield return null;
			for (int i = 0; i < products.GetLength(0); i++) {
				PluginScript.Instance.answerPrice(products[i, 0], products[i, 1]);
			}
		}
	}

	public static class GameServices {
		public static bool isSignedIn() {
			return true;
		}

		public static class Achievements {
			// Every achievement of the game (Globals.Achievements) at 0 steps, then what was submitted:
			// the summed steps, or the maximum for an unlocked one.
			public static void load() {
				foreach (Globals.AchievementSTR a in Globals.I.Achievements) {
					CollectionEventManager.achievments_step[a.achiev] = 0;
				}
				foreach (PluginScript.Achievment a in PluginScript.Instance.achievments.Values) {
					CollectionEventManager.achievments_step[a.id] = a.unlocked ? a.maximum : a.steps;
				}
				CollectionEventManager.achievmentsSynced();
			}
		}
	}

	public static class Zalrivia {
		// Made-up apps of the studio: id, package.
		static readonly string[,] apps = {
			{ "1", "com.renrivan.game.lanternmaze" },
			{ "2", "com.renrivan.game.tidepool" },
			{ "3", "com.renrivan.game.paperboats" }
		};

		// A blank 1x1 white PNG, every app's icon.
		static readonly byte[] blankIcon = {
			0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0x00, 0x00, 0x00, 0x0D, 0x49, 0x48, 0x44, 0x52,
			0x00, 0x00, 0x00, 0x01, 0x00, 0x00, 0x00, 0x01, 0x08, 0x02, 0x00, 0x00, 0x00, 0x90, 0x77, 0x53,
			0xDE, 0x00, 0x00, 0x00, 0x0C, 0x49, 0x44, 0x41, 0x54, 0x78, 0x9C, 0x63, 0xF8, 0xFF, 0xFF, 0x3F,
			0x00, 0x05, 0xFE, 0x02, 0xFE, 0x0D, 0xEF, 0x46, 0xB8, 0x00, 0x00, 0x00, 0x00, 0x49, 0x45, 0x4E,
			0x44, 0xAE, 0x42, 0x60, 0x82
		};

		public static List<string> appOfDayClicks = new List<string>();

		public static void sendAppOfTheDay() {
			string icon = Application.persistentDataPath + "/appofday_blank.png";
			if (!File.Exists(icon)) {
				File.WriteAllBytes(icon, blankIcon);
			}
			int i = Random.Range(0, apps.GetLength(0));
			AppOfTheDayU5.Instance.AppOfTheDayReady("APPOFDAY§file://" + icon + "§" + apps[i, 0] + "§http://play.google.com/store/apps/details?id=" + apps[i, 1]);
		}

		public static void logAppOfDayClick(string id) {
			appOfDayClicks.Add(id);
			Debug.Log("app of the day clicked: " + id);
		}
	}
}
