/*
 * Pressing Space renders each card through nc in turn and saves a numbered screenshot of it; only
 * one run can be in progress.
 */
using UnityEngine;
using System.Collections;

public class ScreenshotCards : MonoBehaviour
{
	public NewCardUI nc;
	public GameObject o;
	IEnumerator _routine;
	
	void Update ()
	{
        if (_routine != null)
            return;

		if (Input.GetKeyDown(KeyCode.Space))
		{
			_routine = Screen();
			StartCoroutine(_routine);
		}
	}

	IEnumerator Screen()
	{
		o.SetActive(true);
		yield return new WaitForSeconds(0.6f);
		for (int i = 0; i < Globals.I.cards.Length; ++i) {
			nc.AffectCard(Globals.I.cards [i]);
			yield return new WaitForEndOfFrame();
			// It waits for the end of the frame so the capture includes the card just applied.
			Application.CaptureScreenshot("Screenshot" + i + ".png");
			yield return new WaitForSeconds(1);
		}
		o.SetActive(false);
        _routine = null;
	}
}
