using System;
using UnityEngine;

/// <summary>
/// A date stored in PlayerPrefs as the string of its ticks; unset, it reads as DateTime's default.
/// </summary>
[Serializable]
public class PlayerPreferenceDateTime {
	public string key;

	public DateTime val {
		get { return new DateTime(long.Parse(PlayerPrefs.GetString(key, "0"))); }
		set {
			PlayerPrefs.SetString(key, value.Ticks.ToString());
			PlayerPrefs.Save();
		}
	}
}
