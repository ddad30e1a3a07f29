// Stands in for the studio plugin's shared utilities: the ask-for-rating popup's "never ask again" preference
// and its answer events.
using UnityEngine;
using UnityEngine.Events;

public class PluginUtils : MonoBehaviour {
	static PluginUtils _shared;

	public static PluginUtils shared {
		get {
			if (_shared == null) {
				_shared = FindObjectOfType<PluginUtils>();
			}
			return _shared;
		}
	}

	public PlayerPreferenceBool ask4Rate_never;
	public UnityEvent Ask4RateYesEvent = new UnityEvent();
	public UnityEvent Ask4RateNoEvent = new UnityEvent();

	void Awake() {
		if (_shared != null && _shared != this) {
			Destroy(this.gameObject);
			return;
		}
		_shared = this;
		DontDestroyOnLoad(this);
	}
}
