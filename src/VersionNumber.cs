/*
 * Writes the application's version string into the Text component on the same object.
 */
using UnityEngine;

public class VersionNumber : MonoBehaviour {

	void Start () {
		GetComponent<UnityEngine.UI.Text>().text = Application.version;
	}
}
