// Stand-in for UnityEngine audio: AudioSource plays nothing and records the last clip it was asked to play.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length;
	}

	// Playing lasts the clip's length in game time (a looping source plays until stopped).
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public string LastClip { get; private set; }
		[System.NonSerialized] bool playing;
		[System.NonSerialized] float startedAt;

		public bool isPlaying { get { return playing && (loop || clip != null && Time.time - startedAt < clip.length); } }
		public void Play() { playing = true; startedAt = Time.time; LastClip = clip == null ? null : clip.name; }
		public void Pause() { playing = false; }
		public void Stop() { playing = false; }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { LastClip = oneShot.name; }
	}
}
