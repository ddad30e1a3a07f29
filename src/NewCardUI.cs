/*
 * Fills one postcard view from a serialized card: background sprite and tint, character sprite,
 * position, rotation, and the stamp and scribble overlays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NewCardUI : MonoBehaviour {
        
	public Image BG;
	public Image Char;
	public GameObject Stamp;
	public GameObject Scribble;


	public void AffectCard(Globals.PostCardSer card)
	{
		BG.sprite = card.Background;
		BG.color = card.ColorBG;
		Char.sprite = card.Char;
		RectTransform rt = Char.rectTransform;
		// The stored position is scaled by the character rect's size over 611×718, so it follows
		// the rect's current size.
		rt.anchoredPosition = Vector2.Scale (card.CharPos, new Vector2 (rt.sizeDelta.x / 611f, rt.sizeDelta.y / 718f));
		rt.eulerAngles = card.CharRot;
		Stamp.SetActive (card.withStamp);
		Scribble.SetActive (card.withScribbles);
	}
}
