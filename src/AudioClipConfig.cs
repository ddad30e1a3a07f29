using UnityEngine;

/// <summary>
/// One configured sound of SoundEventManager: its clip, whether it is music (volume_music) or not
/// (volume_sfx), and the fade-out used by StopLoop when it is given a negative time.
/// </summary>
[System.Serializable]
public class AudioClipConfig {
	public string name;
	public AudioClip clip;
	public bool music;
	public float fadeOutTime;

	// Run-time state, set by SoundEventManager: the source this config plays on (null when idle),
	// a start still waiting for its delay, and the fade gain moving towards gainTarget.
	[System.NonSerialized] public AudioSource source;
	[System.NonSerialized] public bool waiting;
	[System.NonSerialized] public float startAt;
	[System.NonSerialized] public float gain;
	[System.NonSerialized] public float gainTarget;
	[System.NonSerialized] public float gainSpeed;

	public float length {
		get { return clip.length; }
	}

	/// <summary>
	/// True from the start (or the wait for its delay) until it has ended, faded out or been stopped.
	/// </summary>
	public bool isPlaying {
		get { return source != null && (waiting || source.isPlaying); }
	}

	/// <summary>
	/// The same sound with no source of its own, so it plays apart from this one.
	/// </summary>
	public AudioClipConfig dup() {
		AudioClipConfig c = new AudioClipConfig();
		c.name = name;
		c.clip = clip;
		c.music = music;
		c.fadeOutTime = fadeOutTime;
		return c;
	}
}
