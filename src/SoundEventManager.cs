using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays the configured sounds of the game. Each config plays on one AudioSource of this object;
/// PlayMulti plays a copy so that the same sound can overlap itself. Music follows
/// Globals.I.volume_music and every other sound Globals.I.volume_sfx, applied every frame.
/// </summary>
public class SoundEventManager : MonoBehaviour {
	static SoundEventManager _I;

	public AudioClipConfig[] configs;

	List<AudioClipConfig> active = new List<AudioClipConfig>();
	List<AudioSource> free = new List<AudioSource>();

	public static SoundEventManager I {
		get {
			if (_I == null) {
				_I = FindObjectOfType<SoundEventManager>();
			}
			return _I;
		}
	}

	void Awake() {
		if (_I != null && _I != this) {
			Destroy(this.gameObject);
			return;
		} else {
			_I = this;
		}
		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// The config named by r, or null when r names none.
	/// </summary>
	public AudioClipConfig findcfg(RefAudioClip r) {
		if (r == null || string.IsNullOrEmpty(r.name)) {
			return null;
		}
		foreach (AudioClipConfig c in configs) {
			if (c.name == r.name) {
				return c;
			}
		}
		return null;
	}

	/// <summary>
	/// Plays the sound once after delay seconds, restarting it if it is already playing.
	/// </summary>
	public void Play(RefAudioClip r, float delay = 0f) {
		AudioClipConfig c = findcfg(r);
		if (c == null) {
			return;
		}
		StartCfg(c, false, delay, 0f);
	}

	/// <summary>
	/// Plays the sound once after delay seconds, on top of any copy of it still playing.
	/// </summary>
	public void PlayMulti(RefAudioClip r, float delay = 0f) {
		AudioClipConfig c = findcfg(r);
		if (c == null) {
			return;
		}
		StartCfg(c.dup(), false, delay, 0f);
	}

	public void PlayLoop(RefAudioClip r, float delay = 0f, float fadeInTime = 0f) {
		PlayLoop(findcfg(r), delay, fadeInTime);
	}

	/// <summary>
	/// Loops the sound from delay seconds on, fading in over fadeInTime. A loop already playing goes
	/// on, and comes back to full volume if it was fading out.
	/// </summary>
	public void PlayLoop(AudioClipConfig c, float delay = 0f, float fadeInTime = 0f) {
		if (c == null) {
			return;
		}
		if (c.isPlaying && c.source.loop) {
			c.gainTarget = 1f;
			if (fadeInTime > 0f) {
				c.gainSpeed = 1f / fadeInTime;
			} else {
				c.gain = 1f;
			}
			return;
		}
		StartCfg(c, true, delay, fadeInTime);
	}

	public void StopLoop(RefAudioClip r, float fadeTime = -1f) {
		StopLoop(findcfg(r), fadeTime);
	}

	/// <summary>
	/// Fades the sound out over fadeTime seconds, or over its config's fadeOutTime when fadeTime is
	/// negative, then stops it.
	/// </summary>
	public void StopLoop(AudioClipConfig c, float fadeTime = -1f) {
		if (c == null || c.source == null) {
			return;
		}
		if (fadeTime < 0f) {
			fadeTime = c.fadeOutTime;
		}
		if (fadeTime <= 0f || c.waiting) {
			Release(c);
			return;
		}
		c.gainTarget = 0f;
		c.gainSpeed = c.gain / fadeTime;
	}

	public void StopLoopNow(RefAudioClip r) {
		AudioClipConfig c = findcfg(r);
		if (c == null || c.source == null) {
			return;
		}
		Release(c);
	}

	void StartCfg(AudioClipConfig c, bool loop, float delay, float fadeInTime) {
		if (c.source == null) {
			if (free.Count > 0) {
				c.source = free[free.Count - 1];
				free.RemoveAt(free.Count - 1);
			} else {
				c.source = gameObject.AddComponent<AudioSource>();
			}
			active.Add(c);
		}
		c.source.Stop();
		c.source.clip = c.clip;
		c.source.loop = loop;
		c.gain = fadeInTime > 0f ? 0f : 1f;
		c.gainTarget = 1f;
		c.gainSpeed = fadeInTime > 0f ? 1f / fadeInTime : 0f;
		c.source.volume = Volume(c);
		c.waiting = delay > 0f;
		c.startAt = Time.time + delay;
		if (!c.waiting) {
			c.source.Play();
		}
	}

	void Release(AudioClipConfig c) {
		c.source.Stop();
		free.Add(c.source);
		active.Remove(c);
		c.source = null;
		c.waiting = false;
	}

	float Volume(AudioClipConfig c) {
		return c.gain * (c.music ? Globals.I.volume_music.val : Globals.I.volume_sfx.val);
	}

	void Update() {
		for (int i = active.Count - 1; i >= 0; i--) {
			AudioClipConfig c = active[i];
			if (c.waiting) {
				if (Time.time < c.startAt) {
					continue;
				}
				c.waiting = false;
				c.source.Play();
			}
			c.gain = Mathf.MoveTowards(c.gain, c.gainTarget, c.gainSpeed * Time.deltaTime);
			if (!c.source.isPlaying || (c.gainTarget == 0f && c.gain == 0f)) {
				Release(c);
				continue;
			}
			c.source.volume = Volume(c);
		}
	}
}
