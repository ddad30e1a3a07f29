/*
 * Plays looping ambient music during a level through Game's events, subscribed while enabled:
 * pause and completion stop it, and load and resume restart it. While the ambience plays, Update
 * now and then layers a variation loop on top and stops it after a computed time.
 */
using UnityEngine;

public class IngameMusic : MonoBehaviour {
	private Game game_;
	
	public RefAudioClip music_ambiance;
	public RefAudioClip music_sometimes;
	
	private AudioClipConfig cfg_music_ambiance;
	float musicPlayed;
	bool inPause;
	float stopMusicSometimes;

	Game game {
		get {
			if (!game_) {
				game_ = GameObject.FindObjectOfType<Game>();
			}
			return game_;
		}
	}

	void OnEnable() {
		game.onLevelCompleted += stopMusic;
		game.onLevelLoaded += playMusic;
		game.onLevelPaused += stopMusic;
		game.onLevelResumed += playMusic;
		playMusic();
	}
	
	void OnDisable() {
		game.onLevelCompleted -= stopMusic;
		game.onLevelLoaded -= playMusic;
		game.onLevelPaused -= stopMusic;
		game.onLevelResumed -= playMusic;
	}
	
	void Awake() {
		cfg_music_ambiance = SoundEventManager.I.findcfg(music_ambiance);
	}
	
	void playMusic() {
		if (!cfg_music_ambiance.isPlaying) {
			SoundEventManager.I.PlayLoop(cfg_music_ambiance, 0f, 0f);
			musicPlayed = Time.time;
		}
		inPause = false;
	}
	
	void stopMusic() {
		SoundEventManager.I.StopLoop(cfg_music_ambiance, 0.99f);
		SoundEventManager.I.StopLoop(music_sometimes, 0.99f);
		cfg_music_ambiance = cfg_music_ambiance.dup();
		inPause = true;
	}
	
	void playVariation()
	{
		SoundEventManager.I.PlayLoop(music_sometimes, 0f, 0f);
		var variationCount = 2;
		// The variation lasts length × (1 + fadeOutTime); length 8 and fadeOutTime 0.5 give 12 s.
		// Moving musicPlayed 25 s past that point delays the next variation until 35 s after the
		// stop.
		stopMusicSometimes = Time.time + SoundEventManager.I.findcfg(music_sometimes).length*(variationCount-1 + SoundEventManager.I.findcfg(music_sometimes).fadeOutTime);
		musicPlayed = stopMusicSometimes + 25f;
	}

	void Update ()
	{
		if (!inPause && Time.time - musicPlayed >10f)
		{
			playVariation ();
		}
		if (!inPause && Time.time - stopMusicSometimes > 0f)
		{
			SoundEventManager.I.StopLoop (music_sometimes, -1f);
			// Pushing the stop time far ahead makes this stop run once per variation.
			stopMusicSometimes = Time.time + 1e6f;
		}
	}
}
