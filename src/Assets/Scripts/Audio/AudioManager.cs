/*
 * Central audio service. One-shot sounds are played by spawning copies of audioObject at the
 * camera, running footsteps reuse a single looping source, and music goes through the AudioSource
 * on this GameObject. Clips are looked up by AudioClips value in the serialized list, and each
 * entry holds alternates from which one is picked at random. During a level, Update replaces a
 * finished non-looping music track with the looping one, unless the level is paused or the player
 * is dead.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;

public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    [SerializeField] private GameObject audioObject;
    [SerializeField] private List<AudioManagerClip> clips;

    private AudioSource musicSource;
    private AudioSource runSource;

    void Awake()
    {
        // Only the first instance registers; later ones leave the existing reference in place.
        if (instance == null)
        {
            instance = this;
        }
    }

    void Update()
    {
        if (SceneManager.instance.scene != Scenes.LevelScene)
        {
            return;
        }
        
        if (Player.Contollers.level == null || Player.Contollers.level.isPause)
        {
            return;
        }

        if (Player.Contollers.state == null || Player.Contollers.state.currentState == PlayerState.Die)
        {
            return;
        }

        // The replacement track loops, so this fires once per non-looping track.
        if (musicSource != null && !musicSource.loop && !musicSource.isPlaying)
        {
            PlayMusic(AudioClips.MusicInRunLoop, true);
        }
    }

    public void PlaySound(AudioClips clipName, bool isLoop = false)
    {
        if (!SettingsManager.IsSoundEnable())
        {
            return;
        }

        GameObject go = Instantiate(audioObject, Camera.main.transform.position, Quaternion.identity) as GameObject;
        AudioSource source = go.GetComponent<AudioSource>();
        source.clip = GetClip(clipName);
        source.loop = isLoop;
        source.Play();
    }

    public void PlayRun()
    {
        if (!SettingsManager.IsSoundEnable())
        {
            return;
        }

        if (runSource == null)
        {
            // Created lazily and reused, so repeated PlayRun calls never stack footstep sources.
            runSource = ((GameObject)Instantiate(audioObject, Camera.main.transform.position, Quaternion.identity)).GetComponent<AudioSource>();
        }
        runSource.clip = GetClip(AudioClips.Run);
        runSource.loop = true;
        runSource.Play();
    }

    public void StopRun()
    {
        if (runSource != null)
        {
            runSource.Pause();
        }
    }

    /// <summary>
    /// The clip and loop flag are set even when music is off, so the no-argument PlayMusic can
    /// later resume the right track.
    /// </summary>
    public void PlayMusic(AudioClips clipName, bool isLoop = true)
    {
        if (musicSource == null)
        {
            musicSource = GetComponent<AudioSource>();
        }
        musicSource.clip = GetClip(clipName);
        musicSource.loop = isLoop;

        if (!SettingsManager.IsMusicEnable())
        {
            musicSource.Pause();
            return;
        }

        musicSource.Play();
    }

    /// <summary>
    /// Resumes whatever clip is already assigned; does nothing before the first PlayMusic(clip)
    /// call.
    /// </summary>
    public void PlayMusic()
    {
        if (!SettingsManager.IsMusicEnable())
        {
            return;
        }

        if (musicSource != null)
        {
            musicSource.Play();
        }
    }

    public void StopMusic()
    {
        if (musicSource != null)
        {
            musicSource.Pause();
        }
    }

    /// <summary>
    /// The first entry with a matching name wins; returns null when no entry matches.
    /// </summary>
    public AudioClip GetClip(AudioClips clipName)
    {
        for (int i = 0; i < clips.Count; i++)
        {
            if (clips[i].clipName == clipName)
            {
                return clips[i].audioClip.GetRandomElement();
            }
        }
        return null;
    }

    /// <summary>
    /// Set main game music as current song.
    /// </summary>
    public void PlayLevelMusic()
    {
        PlayMusic(AudioClips.MusicInRun, false);
        // Each call subscribes another handler that stops music when the player dies.
        Player.Contollers.state.onStateChange += delegate(PlayerState state)
        {
            if (state == PlayerState.Die)
            {
                musicSource.Stop();
            }
        };
    }
}

[System.Serializable]
class AudioManagerClip
{
    [SerializeField]
    public AudioClips clipName;
    [SerializeField]
    public AudioClip[] audioClip;
}

/// <summary>
/// Unity serializes enum fields by numeric value, so reordering or inserting members changes what
/// existing serialized clip entries refer to.
/// </summary>
public enum AudioClips
{
    BankButton,
    Bucket,
    ButtonClick,
    Cabage,
    ChangeWindow,
    Chiсken,
    Coin,
    Crash,
    Dodge,
    Duck,
    FailWindow,
    Farmer,
    House,
    Jump,
    Leaves,
    Magnet,
    MenuMusic,
    MusicInRun,
    MusicInRunLoop,
    OpenLocation,
    PauseWindow,
    Pig,
    PitFall,
    RamBubble,
    Rocket,
    Run,
    ShopButton,
    ShopBuy,
    Stone,
    Tractor,
    Wood
}

public enum AudioSources
{
    Bucket,
    Chiken,
    Duck,
    Farmer,
    House,
    Leaves,
    Pig,
    Pit,
    Stone,
    Tractor,
    Wood
}
