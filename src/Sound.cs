using UnityEngine;

/// <summary>
/// One named sound of AudioManager; source is the AudioSource that AudioManager gives it in Awake,
/// and timer the coroutine that stops its latest timed play.
/// </summary>
[System.Serializable]
public class Sound
{
    public string name;
    public AudioClip clip;
    public float volume = 1f;
    public float pitch = 1f;
    public float randomPitch;

    public AudioSource source;
    public Coroutine timer;
}
