/*
 * Makes an object twinkle: after a random pause between minT and maxT seconds it grows from
 * near-zero scale to full, shrinks back, then waits again.
 */
using UnityEngine;

public class LusterTwinkle : MonoBehaviour {
	
	private Transform t;
	private float next_twinkle;
	private float _factor;
	private float dir;
	
	public float minT = 0.25f, maxT = 1f;
	
	private Vector3 small = new Vector3(0.0001f, 0.0001f, 0.0001f);
	private bool twinkle = false;
	
	private void OnEnable() {
		t = transform;
		twinkle = false;
		
		// TWINKLE
		next_twinkle = Random.Range(minT, maxT);
		t.localScale = small;
	}
	
	private void Update() {
		
		// TWINKLE
		if(!twinkle) {
			
			_factor += Time.deltaTime;
			twinkle = _factor >= next_twinkle;
			
			if(twinkle) {
				_factor = 0f;
				dir = 1f;
			}
		}
		
		// IF REVERSED, GET DOWN
		// IF ZERO, STOP
		if(twinkle) {
			// Doubling the rate makes each leg of the twinkle last half a second.
			_factor += Time.deltaTime * dir * 2f;
			
			t.localScale = Vector3.Lerp(small, Vector3.one, _factor);
			
			if(_factor >= 1f && dir == 1f) {
				dir = -1f;
			} else 
				if(_factor <= 0f && dir == -1f) {
				twinkle = false;
				next_twinkle = Random.Range(minT, maxT);
			}
		}
		
		
		
	}
}
