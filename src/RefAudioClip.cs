/// <summary>
/// What a script's inspector field holds to name one sound configured in SoundEventManager.
/// An unknown or empty name plays nothing.
/// </summary>
[System.Serializable]
public class RefAudioClip {
	public string name;
}
