using UnityEngine;

public class InfiniteRotate : MonoBehaviour {
	public bool clockwise;
	public float speed;
	private float _cycle;
	public bool RotateX,RotateY,RotateZ;
	void Start() {
		if(!clockwise) {
			// Negating speed here turns counterclockwise instances the other way, since Rotate
			// uses the signed speed.
			speed *= -1;
		}
	}
	
	void LateUpdate() {
		
		if(clockwise) {
			// _cycle wraps between 0 and 1 but is never read; the rotation below uses speed directly
			// as degrees per frame.
			_cycle += Time.deltaTime / speed;
		} else {
			_cycle -= Time.deltaTime / speed;
		}
		
		if(_cycle > 1f) _cycle = 0f;
		if(_cycle < 0f) _cycle = 1f;
		
		if(RotateX)
			transform.Rotate(Vector3.right, speed);
		if(RotateY)
			transform.Rotate(Vector3.up, speed);
		if(RotateZ)
			transform.Rotate(Vector3.forward, speed);
	}
}
