// Stand-in for the Unity engine: AnimationState, one clip of an Animation with its time and speed.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationState
	{
		private bool _playing;
		private float _time;
		private float _startedAt;
		private float _sent = -1f;

		internal AnimationState(AnimationClip clip)
		{
			this.clip = clip;
		}

		public AnimationClip clip { get; }

		public float length => clip.length;

		public float speed { get; set; } = 1f;

		public float time
		{
			get { return _playing ? Mathf.Clamp(_time + (Time.time - _startedAt) * speed, 0f, length) : _time; }
			set
			{
				_time = value;
				_startedAt = Time.time;
			}
		}

		internal bool isPlaying => _playing && (speed > 0f ? time < length : speed < 0f ? time > 0f : true);

		internal void Start()
		{
			if (isPlaying)
				return;
			float from = time;
			time = speed > 0f && from >= length ? 0f : speed < 0f && from <= 0f ? length : from;
			_playing = true;
			_sent = -1f;
		}

		/// <summary>The functions of the clip's events that the state has reached since it last told.</summary>
		internal IEnumerable<string> PassedEvents()
		{
			if (!_playing || _sent >= length)
				yield break;
			float now = time;
			foreach (AnimationEvent e in clip.events)
				if (e.time > _sent && e.time <= now)
					yield return e.functionName;
			_sent = now >= length ? length : now;
		}

		internal void Stop()
		{
			_playing = false;
			_time = 0f;
		}
	}
}
