using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays the clips of Resources/Sound/&lt;SoundName&gt;: one-shot effects and one looping BGM.
/// </summary>
public class Sound : MonoBehaviour
{
    public static Sound Instance;

    [SerializeField]
    private AudioSource bgmSource;
    [SerializeField]
    private AudioSource effectSource;

    SoundName bgm = SoundName.Max;
    Dictionary<SoundName, AudioClip> clipDic = new Dictionary<SoundName, AudioClip>();

    void Awake()
    {
        Instance = this;
    }

    AudioClip GetClip(SoundName name)
    {
        AudioClip clip;
        if (!clipDic.TryGetValue(name, out clip))
        {
            clip = Resources.Load<AudioClip>("Sound/" + name);
            clipDic[name] = clip;
        }
        return clip;
    }

    public void play(SoundName name)
    {
        effectSource.PlayOneShot(GetClip(name));
    }

    /// <summary>
    /// The BGM already playing goes on; another one replaces it and loops.
    /// </summary>
    public void playBGM(SoundName name)
    {
        if (bgm == name)
            return;

        bgm = name;
        bgmSource.clip = GetClip(name);
        bgmSource.loop = true;
        bgmSource.Play();
    }

    public SoundName GetBGM()
    {
        return bgm;
    }
}
