using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the stored coin count in the Text of its object. When the count changes it counts from
/// the shown value to the new one over a second, raising onStartAnim(from, to) as it starts and
/// onEndAnim as it ends.
/// </summary>
public class TextPlayerPreferenceTransaction : MonoBehaviour {
	public event System.Action<int, int> onStartAnim;
	public event System.Action onEndAnim;

	const float duration = 1f;

	Text txt;
	int from;
	int to;
	int shown;
	float animStart;
	bool anim;

	void Awake() {
		txt = GetComponent<Text>();
	}

	void OnEnable() {
		to = shown = Globals.I.coins.val;
		txt.text = shown.ToString();
	}

	void OnDisable() {
		if (anim) {
			anim = false;
			if (onEndAnim != null) onEndAnim();
		}
	}

	void Update() {
		if (Globals.I.coins.val != to) {
			from = shown;
			to = Globals.I.coins.val;
			animStart = Time.time;
			anim = true;
			if (onStartAnim != null) onStartAnim(from, to);
		}
		if (!anim) {
			return;
		}
		float t = (Time.time - animStart) / duration;
		shown = Mathf.RoundToInt(Mathf.Lerp(from, to, t));
		txt.text = shown.ToString();
		if (t >= 1f) {
			anim = false;
			if (onEndAnim != null) onEndAnim();
		}
	}
}
