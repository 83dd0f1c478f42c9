/*
 * Destroys its GameObject on Awake whenever music is enabled in settings, so it remains only while
 * music is off.
 */
using UnityEngine;

public class MusicBreaker : MonoBehaviour {

    void Awake()
    {
        if (SettingsManager.IsMusicEnable())
        {
            Destroy(gameObject);
        }
    }
}
