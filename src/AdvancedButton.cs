using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A Button that plays clipSound once a click has been handled, so that the click's handlers can
/// choose the sound by setting clipSound.
/// </summary>
public class AdvancedButton : Button {
	public RefAudioClip clipSound;

	public override void OnPointerClick(PointerEventData eventData) {
		base.OnPointerClick(eventData);
		SoundEventManager.I.Play(clipSound);
	}
}
