// Stands in for the studio plugin's local notifications: each one asked for is recorded and printed, none is shown.
using System.Collections.Generic;
using UnityEngine;

public class LocalNotif : MonoBehaviour {
	static LocalNotif _I;

	public static LocalNotif I {
		get {
			if (_I == null) {
				_I = FindObjectOfType<LocalNotif>();
			}
			return _I;
		}
	}

	public List<NotifParams> notifs = new List<NotifParams>();

	void Awake() {
		if (_I != null && _I != this) {
			Destroy(this.gameObject);
			return;
		}
		_I = this;
		DontDestroyOnLoad(this);
	}

	public void addNotif(NotifParams p) {
		notifs.Add(p);
		Debug.Log("notification " + p.tag + " at " + p.date + ": " + p.text);
	}
}
