/*
 * Plays a looping sound effect while boundTo's animation runs. OnEnable and OnDisable subscribe to
 * and unsubscribe from its start and end events.
 */
using UnityEngine;

public class SoundForTextPlayerPreferenceTransaction : MonoBehaviour {
	public TextPlayerPreferenceTransaction	boundTo;
	public RefAudioClip						sfx;

	void OnEnable(){
		boundTo.onEndAnim			+= StopSfx;
		boundTo.onStartAnim			+= StartSfx;
	}

	void OnDisable(){
		boundTo.onEndAnim			-= StopSfx;
		boundTo.onStartAnim			-= StartSfx;
		SoundEventManager.I.StopLoop( sfx, -1.0f );
	}

	void StopSfx(){
		SoundEventManager.I.StopLoop( sfx, -1.0f );
	}

	void StartSfx( int from , int to ){
		// The loop starts only if it is not already playing, so repeated start events do not
		// restart it.
		if ( SoundEventManager.I.findcfg(sfx).isPlaying == false )
			SoundEventManager.I.PlayLoop( sfx, 0,0 );
	}
}
