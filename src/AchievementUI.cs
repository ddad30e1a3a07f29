/*
 * Pages through the global achievement list four at a time, filling four vignette cards and
 * showing each arrow only when a page exists in that direction.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementUI : MonoBehaviour {

	//	UI

	public AchievementVignette[] vignettes;
	public Image LeftArrow;
	public Image RightArrow;

	//	Value
	private int start;

	void OnEnable () {
		start = 0;
		SetCards ();
	}

	public void PreviousSet(){
		start = Mathf.Max (0, start - 4);
		SetCards ();
	}
	public void NextSet(){
		if (start + 4 < Globals.I.Achievements.Length) {
			start += 4;
			SetCards ();
		}
	}

	void SetCards () {
		RightArrow.enabled = start + 4 < Globals.I.Achievements.Length;
		LeftArrow.enabled = start > 0;

		for(int i = 0; i < 4; i++){
			// A card past the list's end is hidden: with 6 achievements and start 4, cards 2 and 3
			// are hidden.
			vignettes[i].gameObject.SetActive(i+start < Globals.I.Achievements.Length);
			if(!vignettes[i].gameObject.activeSelf)continue;
			vignettes[i].Set(Globals.I.Achievements[i+start],i+start);
		}

	}
}
