/*
 * Fills one achievement card. The achievement counts as unlocked once its stored progress reaches
 * its target, which swaps the unknown placeholder for the icon, background and tinted text.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementVignette : MonoBehaviour {

	//	UI

	public GameObject Unkown;
	public GameObject Unlocked;
	public Image icn;
	public Text desc;
	//	Value

	public void Set (Globals.AchievementSTR str, int id = 0) {
		icn.sprite = str.img;
		Unlocked.GetComponent<Image> ().sprite = str.bg;
		bool validated = str.achiev_pref.f.val >= str.toReach;
		Unkown.SetActive (!validated);
		icn.transform.parent.gameObject.SetActive (validated);
		Unlocked.SetActive (validated);
		desc.color = validated ? str.txtC : Color.white;
		desc.text = TextManager.translate[str.res_achiev];
	}
}
