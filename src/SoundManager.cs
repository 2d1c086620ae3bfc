/*
 * Plays short clips from ResAb through one lazily built object that carries its own AudioSource.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private static SoundManager gInstance;
    private AudioSource mAudioSource;

    public static SoundManager Get()
    {
        // Unity's == treats a destroyed object as null, so a destroyed manager is rebuilt here
        // with a fresh AudioSource.
        if (null == gInstance)
        {
            gInstance = new GameObject("SoundManager").AddComponent<SoundManager>();
            gInstance.mAudioSource = gInstance.gameObject.AddComponent<AudioSource>();
        }
        return gInstance;
    }

    //播放一次短音效
    public void PlayShort(string abName, string clipName, float volume)
    {
        mAudioSource.PlayOneShot(ResAb.LoadClip(abName, clipName), volume);
    }
}
