/*
 * Plays sound effects as one-shots on a shared AudioSource, taking the clip at the SoundType's
 * index.
 */
using UnityEngine;

public enum SoundType
{
    Eating_1,
    Bomb,
    FireWork
}

public class SoundManager : Singleton<SoundManager>
{
    public AudioSource audioSource;
    public AudioClip[] clips; // one a SoundType, in its order

    public void PlaySoundOneShotButton(SoundType type)
    {
        audioSource.PlayOneShot(clips[(int)type]);
    }
}
