using System;
using UnityEngine;

/// <summary>
/// An int stored in PlayerPrefs under key; setting val stores it and tells every listener.
/// </summary>
[Serializable]
public class PlayerPreference : IObservable<int> {
	public string key;
	public int defaultValue;

	Action changed;
	Action<int> observers;

	public int val {
		get { return PlayerPrefs.GetInt(key, defaultValue); }
		set {
			PlayerPrefs.SetInt(key, value);
			PlayerPrefs.Save();
			if (changed != null) changed();
			if (observers != null) observers(value);
		}
	}

	public void addOnChange(Action act) {
		changed += act;
	}

	public int Get() {
		return val;
	}

	public void addObserver(Action<int> act) {
		observers += act;
	}

	public void removeObserver(Action<int> act) {
		observers -= act;
	}
}

/// <summary>
/// The coins.
/// </summary>
[Serializable]
public class PlayerPreferenceTransaction : PlayerPreference {
}
