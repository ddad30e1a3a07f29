/*
 * Each frame, in edit mode too, rewrites the attached Text by replacing each toReplace entry with
 * its paired replaceBy entry, translated through TextManager when it contains "res_" or
 * "app_name".
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ReplaceText : MonoBehaviour 
{
	public string[] toReplace;
	public string[] replaceBy;
	private Text _t;
	
	private Text t {
		get  {
			if (_t == null) {
				_t = GetComponent<Text>();

			}
			return _t;
		}
	}
	
	void Update () {
		for (int i = 0; i < toReplace.Length; i++) {
			// Stops at the shorter array, so unpaired entries are ignored.
			if (i >= replaceBy.Length) {
				return;
			}
			if (replaceBy [i].Contains ("res_")) {
				t.text = t.text.Replace (toReplace [i], TextManager.translate [replaceBy [i]]);
			} else if (replaceBy [i].Contains ("app_name")) {
				// Any entry containing "app_name" looks up that exact key, not its own text.
				t.text = t.text.Replace (toReplace [i], TextManager.translate ["app_name"]);
			} else {
				t.text = t.text.Replace (toReplace [i], replaceBy [i]);
			}
		}
	}
}
