// Stand-in for the Unity engine: AudioSource. No sound is made; it keeps its settings and plays its clip by the game
// clock: from Play until Stop, or until the clip's length (at its pitch) has passed when it doesn't loop.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private bool _playing;
		private float _startsAt;

		[field: SerializeField]
		public AudioClip clip { get; set; }

		[field: SerializeField]
		public float volume { get; set; } = 1f;

		[field: SerializeField]
		public float pitch { get; set; } = 1f;

		[field: SerializeField]
		public bool loop { get; set; }

		public bool isPlaying => _playing && Time.time >= _startsAt && (loop || clip == null || Time.time < _startsAt + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.0001f));

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			_playing = true;
			_startsAt = Time.time + delay;
		}

		public void PlayOneShot(AudioClip clip)
		{
			PlayOneShot(clip, 1f);
		}

		/// <summary>Plays a clip over whatever plays; no sound is made here, and a one-shot leaves the source's own state as it is.</summary>
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
		}

		public void Stop()
		{
			_playing = false;
		}
	}
}
