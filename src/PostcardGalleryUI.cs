/*
 * Pages the card collection six at a time into fixed vignette slots, enabling each arrow only when
 * a page exists in that direction.
 */
using UnityEngine;

public class PostcardGalleryUI : MonoBehaviour {

	public PostcardVignette[] vignettes;
	public UnityEngine.UI.Image LeftArrow;
	public UnityEngine.UI.Image RightArrow;

	int start = 0;

	void OnEnable()
	{
		start = 0;
		SetCards ();
	}

	public void PreviousSet()
	{
		// Going back is clamped at 0; going forward happens only if at least one card lies beyond
		// the current page.
		start = Mathf.Max (0, start - 6);
		SetCards ();
	}

	public void NextSet()
	{
		if (start + 6 < Globals.I.cards.Length) {
			start += 6;
			SetCards ();
		}
	}

	void SetCards()
	{
		RightArrow.enabled = (start + 6 < Globals.I.cards.Length);
		LeftArrow.enabled = (start > 0);
		for (int i = 0; i < 6; ++i)
		{
			// Slots past the end are hidden; with 14 cards, the page at 12 shows two vignettes and
			// hides four.
			vignettes[i].gameObject.SetActive(i + start < Globals.I.cards.Length);
			if (!vignettes[i].gameObject.activeSelf) continue;
			vignettes[i].Set(Globals.I.cards[i + start]);
		}
	}
}
