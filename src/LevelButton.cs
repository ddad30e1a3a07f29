/*
 * A level button on a pack page. SetLevels assigns its state, and the state setter swaps the
 * sprites, colours, sprite states and outlines. A click shakes a locked button, or else records
 * the level and starts the game through HomeUI.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using System.Collections;

public class LevelButton : MonoBehaviour, IPointerClickHandler {
	
	public enum ButtonState { LOCKED, AVAILABLE, SELECTED }
	
	#region INSPECTOR
	
	
	[SerializeField]
	protected Image _Background_normal;
	
	[SerializeField]
	protected Text _Level;
	
	[SerializeField]
	protected Sprite[] Sprites_Off; // LOCKED / AVAILABLE / SELECTED
	
	/// <summary>
	/// Indexed like Sprites_Off: 0 locked, 1 available, 2 selected.
	/// </summary>
	[SerializeField]
	protected Color[] _tColors;
	
	[SerializeField]
	protected Outline[] _outlines;
	
	[SerializeField, Header("Available")]
	protected SpriteState ssAvailable;
	[SerializeField, Header("Selected")]
	protected SpriteState ssSelected;
	[Header("Locked")]
	[SerializeField]
	protected SpriteState ssLocked;
	
	#endregion
	
	#region INTERNAL
	public AnimationCurve giggle_curve;
	
	AdvancedButton _button;
	AdvancedButton button { get {
			
			if(_button == null)
				_button = GetComponent<AdvancedButton>();
								
			return _button;
		}
	}
	
	private ButtonState _state;
	
	/// <summary>
	/// Setting a state applies its look at once; only SELECTED turns on the outlines, and LOCKED
	/// hides the number.
	/// </summary>
	public ButtonState state {
		get { return _state; }
		set { 
			
			_state = value;
			
			switch(_state) {
				case ButtonState.LOCKED: // LOCKED
				
					_Background_normal.sprite = Sprites_Off[0];
					
					button.spriteState = ssLocked;
					
					_Level.enabled = false;
					
					_Level.color = _tColors[0];
					
					foreach(Outline o in _outlines) {
						o.enabled = false;
					}
					
				break;
				case ButtonState.AVAILABLE: // AVAILABLE
					
					_Background_normal.sprite = Sprites_Off[1];
					
					button.spriteState = ssAvailable;
					
					_Level.enabled = true;
					
					_Level.color = _tColors[1];
					
					foreach(Outline o in _outlines) {
						o.enabled = false;
					}
					
				break;
				case ButtonState.SELECTED: // SELECTED
					
					_Background_normal.sprite = Sprites_Off[2];
					
					button.spriteState = ssSelected;
					
					_Level.enabled = true;
					
					_Level.color = _tColors[2];
					
					foreach(Outline o in _outlines) {
						o.enabled = true;
					}
					
				break;
			}
		}
	}
	
	private int _levelIndex;
	public int level {
		get { 
			
			return _levelIndex;
		}
		set { 
			_levelIndex = value;
			_Level.text = (_levelIndex + 1).ToString();
		}
	}
	
	#endregion
	
	/// <summary>
	/// Level and name come from the sibling index, so hierarchy order sets each button's level
	/// within its pack; the label shows that level plus one.
	/// </summary>
	void Start () {
		name = transform.GetSiblingIndex().ToString();
		level = transform.GetSiblingIndex();
	}
	
	private void OnDisable() {
	}
	
	public void Launch() {
	}
	
	/// <summary>
	/// Swings the button between 15 and -15 degrees on Z for one second, shaped by giggle_curve;
	/// the final angle is whatever the curve gives on the last frame.
	/// </summary>
	private System.Collections.IEnumerator GiggleLock() {
		
		Transform t = transform;
		
		float elapsed = 0f;
		
		while(elapsed < 1f) {
			
			elapsed += Time.deltaTime;
			
			t.eulerAngles = Vector3.Lerp(new Vector3(0f, 0f, 15f), new Vector3(0f, 0f, -15f), giggle_curve.Evaluate(elapsed));
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	public void OnPointerClick (PointerEventData eventData) {
		
		if(state == ButtonState.LOCKED) {
			StartCoroutine(GiggleLock());
		} else {
			// level is the index within the pack (0 to 24), which matches how HomeUI.Start derives
			// current_level from global progress.
			Globals.I.current_level = level;
			HomeUI.I.LaunchLevel();
		}
		
		
	}
}
