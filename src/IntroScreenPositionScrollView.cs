using UnityEngine;

/// <summary>
/// Its only Unity callback is empty, so this component adds no behaviour.
/// </summary>
public class IntroScreenPositionScrollView : MonoBehaviour {
	// Use this for initialization
	void Start () {
	
	}
}
