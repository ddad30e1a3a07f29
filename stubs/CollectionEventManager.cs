// Stands in for the studio plugin's receiver of game-services answers: the achievements' synced steps.
using System;
using System.Collections.Generic;

public static class CollectionEventManager {
	public static Dictionary<string, int> achievments_step = new Dictionary<string, int>();
	public static event Action onAchievmentsSync;

	internal static void achievmentsSynced() {
		if (onAchievmentsSync != null) {
			onAchievmentsSync();
		}
	}
}
