using UnityEngine;

public class InfiniteRotate : MonoBehaviour {
	public bool clockwise;
	public float speed;
	private float _d;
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
			// _d wraps between 0 and 1 but is never read; the rotation below uses speed directly
			// as degrees per frame.
			_d += Time.deltaTime / speed;
		} else {
			_d -= Time.deltaTime / speed;
		}
		
		if(_d > 1f) _d = 0f;
		if(_d < 0f) _d = 1f;
		
		if(RotateX)
			transform.Rotate(Vector3.right, speed);
		if(RotateY)
			transform.Rotate(Vector3.up, speed);
		if(RotateZ)
			transform.Rotate(Vector3.forward, speed);
	}
}
