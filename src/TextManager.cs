using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The game's text by key, read once from Resources/strings.txt: one key=value line per text,
/// split at the first '='. Placeholders such as %1s are left for the callers to replace.
/// </summary>
public static class TextManager {
	static Dictionary<string, string> _translate;

	public static Dictionary<string, string> translate {
		get {
			if (_translate == null) {
				_translate = new Dictionary<string, string>();
				string[] lines = Resources.Load<TextAsset>("strings").text.Split('\n');
				foreach (string line in lines) {
					int eq = line.IndexOf('=');
					if (eq > 0) {
						_translate[line.Substring(0, eq)] = line.Substring(eq + 1).TrimEnd('\r');
					}
				}
			}
			return _translate;
		}
	}
}
