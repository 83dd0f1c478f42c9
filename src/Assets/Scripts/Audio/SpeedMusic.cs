/*
 * If music is off in settings when it wakes, plays the run track on its own AudioSource. With
 * music on, it stops the source and disables itself, so Update never runs. It follows the camera
 * and stops for good when the player dies. After the first track ends, it swaps in the looping
 * MusicInRunLoop clip once.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

public class SpeedMusic : MonoBehaviour {

    public static SpeedMusic instance { get; private set; }

    public AudioSource audioSource;
    
    private bool isLoopedTrack;
    private bool isDead;

    void Awake()
    {
        instance = this;
        audioSource = GetComponent<AudioSource>();

        if (SettingsManager.IsMusicEnable())
        {
            audioSource.Stop();
            enabled = false;
            return;
        }
        else
        {
            audioSource.Play();
        }
        transform.SetParent(Camera.main.transform);

        Player.Contollers.state.onStateChange += delegate (PlayerState state)
        {
            if (state == PlayerState.Die)
            {
                audioSource.Stop();
                isDead = true;
            }
        };
    }

    void Update()
    {
        if (Player.Contollers.level.isPause)
        {
            return;
        }

        if (isDead)
        {
            return;
        }

        if (!isLoopedTrack && !audioSource.isPlaying)
        {
            isLoopedTrack = true;
            audioSource.clip = AudioManager.instance.GetClip(AudioClips.MusicInRunLoop);
            audioSource.Play();
            audioSource.loop = true;
        }
    }
}
