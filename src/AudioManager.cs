/*
 * Keeps named sounds, gives each one its own AudioSource on Awake, and plays them by name, either
 * once or looped for a set time. Each sound keeps its own source and any running stop timer, so
 * replaying a sound restarts only that sound's source.
 */
using System.Collections;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;
    
    public Sound[] sounds;

    private void Awake()
    {
        Instance = this;
        
        foreach (Sound sound in sounds)
        {
            sound.source = gameObject.AddComponent<AudioSource>();
            sound.source.clip = sound.clip;
            sound.source.volume = sound.volume;
        }
    }

    public void PlaySound(string soundName, float overrideDuration = 0f)
    {
        // Linear search by name, where the first match wins.
        Sound sound = System.Array.Find(sounds, sound => soundName == sound.name);
        
        if (sound == null)
        {
            Debug.LogError("Sound " + soundName + " not found");
            return;
        }

        // Pitch is drawn again on each play, uniformly within randomPitch of the base pitch.
        sound.source.pitch = sound.pitch + Random.Range(-sound.randomPitch, sound.randomPitch);
        // A new play cancels the timer of an earlier timed play, which would otherwise stop this one.
        if (sound.timer != null)
        {
            StopCoroutine(sound.timer);
        }
        if (overrideDuration > 0)
        {
            sound.timer = StartCoroutine(PlayRepetitiveSound(sound, overrideDuration));
        }
        else
        {
            sound.source.loop = false;
            sound.source.Play();
        }
    }
    
    /// <summary>
    /// Loops the clip until duration seconds pass, then stops it and clears looping so later single
    /// plays do not repeat.
    /// </summary>
    private IEnumerator PlayRepetitiveSound(Sound sound, float duration)
    {
        sound.source.loop = true;
        sound.source.Play();
        
        yield return new WaitForSeconds(duration);
        
        sound.source.Stop();
        sound.source.loop = false;
    }
}
