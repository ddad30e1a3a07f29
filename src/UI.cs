using UnityEngine;

/// <summary>
/// Tracks the screen's animations: inAnim stays true until the longest one asked for has ended.
/// </summary>
public class UI : MonoBehaviour {
	float animEnd;

	public bool inAnim {
		get { return Time.time < animEnd; }
	}

	public void animateFor(float seconds) {
		animEnd = Mathf.Max(animEnd, Time.time + seconds);
	}
}
