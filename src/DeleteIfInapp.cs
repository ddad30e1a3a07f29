/*
 * Destroys its object on the first frame the in-app purchase flag is set.
 */
using UnityEngine;

public class DeleteIfInapp : MonoBehaviour {
	void Update () {
		if (Globals.I.pref_inAppBuyed.val) {
			DestroyImmediate (gameObject);
		}
	}
}
