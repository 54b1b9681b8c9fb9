// Stand-in for the Unity engine: ParticleSystem. No particles are drawn; it keeps its settings and its state: it plays
// from Play until Stop, or, when it doesn't loop, until its duration and its particles' lifetime have passed.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool _playing;
		private float _playedAt;

		[field: SerializeField]
		public float duration { get; private set; } = 1f;

		[field: SerializeField]
		public bool loop { get; set; }

		[field: SerializeField]
		public float startLifetime { get; set; } = 1f;

		[field: SerializeField]
		public float startSize { get; set; } = 1f;

		[field: SerializeField]
		public Color startColor { get; set; } = Color.white;

		[field: SerializeField]
		private bool emissionEnabled { get; set; } = true;

		[field: SerializeField]
		private MinMaxCurve emissionRate { get; set; } = new MinMaxCurve { constantMax = 10f };

		public int particleCount { get; private set; }

		public bool isPlaying => _playing && (loop || Time.time < _playedAt + duration + startLifetime);

		/// <summary>Nothing in the project pauses a particle system.</summary>
		public bool isPaused => false;

		/// <summary>Seconds into the current cycle of its duration.</summary>
		public float time => !_playing ? 0f : loop ? (Time.time - _playedAt) % duration : Mathf.Min(Time.time - _playedAt, duration);

		public EmissionModule emission => new EmissionModule(this);

		private ParticleSystem[] Systems(bool withChildren)
		{
			return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
		}

		public void Play()
		{
			Play(true);
		}

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
			{
				if (!system.isPlaying)
					system._playedAt = Time.time;
				system._playing = true;
			}
		}

		public void Stop()
		{
			Stop(true);
		}

		public void Stop(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system._playing = false;
		}

		public void Clear()
		{
			Clear(true);
		}

		public void Clear(bool withChildren)
		{
			foreach (ParticleSystem system in Systems(withChildren))
				system.particleCount = 0;
		}

		public void Emit(int count)
		{
			particleCount += count;
		}

		public void SetParticles(Particle[] particles, int size)
		{
			particleCount = Mathf.Min(size, particles.Length);
		}

		public void SetParticles(Particle[] particles)
		{
			SetParticles(particles, particles.Length);
		}

		public struct Particle
		{
		}

		public struct MinMaxCurve
		{
			public float constantMax { get; set; }
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem _system;

			internal EmissionModule(ParticleSystem system)
			{
				_system = system;
			}

			public bool enabled
			{
				get { return _system.emissionEnabled; }
				set { _system.emissionEnabled = value; }
			}

			public MinMaxCurve rate
			{
				get { return _system.emissionRate; }
				set { _system.emissionRate = value; }
			}
		}
	}
}
