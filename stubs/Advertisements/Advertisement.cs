// Stands in for the Unity Ads SDK (namespace UnityEngine.Advertisements): an ad network that plays the video and
// reports Finished once initialized; a test may set nextResult to make it report Skipped or Failed.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult {
		Failed,
		Skipped,
		Finished
	}

	public class ShowOptions {
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		static bool initialized;
		public static ShowResult nextResult = ShowResult.Finished;

		public static bool isSupported {
			get { return true; }
		}

		public static void Initialize(string gameId, bool testMode) {
			initialized = true;
			Debug.Log("ads: initialized " + gameId + (testMode ? " (test)" : ""));
		}

		public static bool IsReady() {
			return initialized;
		}

		public static void Show(string zoneId, ShowOptions options) {
			ShowResult result = initialized ? nextResult : ShowResult.Failed;
			Debug.Log("ads: video " + zoneId + " " + result);
			options.resultCallback(result);
		}
	}
}
