/*
 * Destroys its GameObject as soon as the attached AudioSource is no longer playing, checked every
 * frame.
 */
using UnityEngine;

public class DestroyOnPlayed : MonoBehaviour {

    private AudioSource audioSource;

	void Awake () {
        audioSource = GetComponent<AudioSource>();
	}
	
	void Update () {
        if (!audioSource.isPlaying)
        {
            Destroy(gameObject);
        }
	}
}
