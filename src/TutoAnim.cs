/*
 * Plays a tutorial animation in an endless loop. Update steps the enumerator by hand, without
 * StartCoroutine. When it ends, a new one is built and its first step runs on the next frame. Each
 * pass fades in the group, drops the block, shows the okay image, holds, and then fades everything
 * out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TutoAnim : MonoBehaviour {
	public CanvasGroup 		c;
	public RectTransform	centerBlock;

	public Image			okay;

	private	IEnumerator		sequence_;

	private IEnumerator sequence(){
		int w = 85;
		// With w at 85, h is (int)(85 × 1.25 × 2) = 212. The block is 170 wide and 212 tall, with
		// its center starting 100 units up.
		int h = (int)(w * 1.25f * 2f);

		centerBlock.offsetMin = new Vector2( -w, 100 - h / 2 );
		centerBlock.offsetMax = new Vector2(  w, 100 + h / 2 );

		float appearStart = Time.time;
		while (Time.time-appearStart < 0.5f)
    	{
			float f = Mathf.Clamp01( (Time.time - appearStart) / 0.5f );

			c.alpha = f;

			yield return 1;
		}
		float fallStart = Time.time;
		while (Time.time-fallStart < 1f)
    	{
			float f = Mathf.Clamp01( (Time.time - fallStart) / 1f );

			// As f goes from 0 to 1, the center falls from 100 to 0.
			centerBlock.offsetMin = new Vector2( -w, (1f-f)*100f - h / 2 );
			centerBlock.offsetMax = new Vector2(  w, (1f-f)*100f + h / 2 );

			yield return 1;
		}

		float okayStart = Time.time;
		while (Time.time-okayStart < 0.5f)
    	{
			float f = Mathf.Clamp01( (Time.time - okayStart) / 0.5f );

			okay.color = new Color( 1, 1, 1 ,f );

			yield return 1;
		}

		float holdStart = Time.time;
		while (Time.time-holdStart < 0.5f)
    	{
			yield return 1;
		}

		float disappearStart = Time.time;
		while (Time.time-disappearStart < 0.5f)
    	{
			float f = Mathf.Clamp01( (Time.time - disappearStart) / 0.5f );

			c.alpha = 1f - f;
			okay.color = new Color( 1, 1, 1 , 1f - f );

			yield return 1;
		}
	}

 	private void Update(){
		if (sequence_ == null || sequence_.MoveNext() == false)
	        sequence_ = sequence();
	}
}
