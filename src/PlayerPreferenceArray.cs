using System;
using UnityEngine;

/// <summary>
/// Ints stored in PlayerPrefs, element i under key + "_" + i.
/// </summary>
[Serializable]
public class PlayerPreferenceArrayInt {
	public string key;
	public int defaultValue;

	public event Action<int, int> onchange;

	public int this[int i] {
		get { return PlayerPrefs.GetInt(key + "_" + i, defaultValue); }
		set {
			PlayerPrefs.SetInt(key + "_" + i, value);
			PlayerPrefs.Save();
			if (onchange != null) onchange(i, value);
		}
	}
}

/// <summary>
/// Bools stored in PlayerPrefs as 1 or 0, element i under key + "_" + i.
/// </summary>
[Serializable]
public class PlayerPreferenceArrayBool {
	public string key;
	public bool defaultValue;

	public bool this[int i] {
		get { return PlayerPrefs.GetInt(key + "_" + i, defaultValue ? 1 : 0) != 0; }
		set {
			PlayerPrefs.SetInt(key + "_" + i, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}
}

/// <summary>
/// Ints stored in PlayerPrefs, element [i,j] under key + "_" + i + "_" + j.
/// </summary>
[Serializable]
public class PlayerPreferenceArray2DInt {
	public string key;
	public int defaultValue;

	public event Action<int, int, int> onchange;

	public int this[int i, int j] {
		get { return PlayerPrefs.GetInt(key + "_" + i + "_" + j, defaultValue); }
		set {
			PlayerPrefs.SetInt(key + "_" + i + "_" + j, value);
			PlayerPrefs.Save();
			if (onchange != null) onchange(i, j, value);
		}
	}
}
