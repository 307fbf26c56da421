/*
 * Plays the sound named in soundName once, through the shared AudioManager instance.
 */
using UnityEngine;

public class AudioAnim : MonoBehaviour
{
    public string soundName;

    public void PlaySound()
    {
        AudioManager.Instance.PlaySound(soundName);
    }
}
