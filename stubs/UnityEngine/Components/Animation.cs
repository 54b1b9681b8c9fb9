// Stand-in for the Unity engine: the legacy Animation component. Its states play by the game clock: a state runs from its
// time at its speed until it reaches the end of its clip (or its start, played backwards); Stop rewinds it. A clip's
// events are sent to the GameObject as the playing state passes them.
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		private readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();

		[field: SerializeField]
		public AnimationClip clip { get; set; }

		public AnimationState this[string name]
		{
			get
			{
				if (!_states.TryGetValue(name, out AnimationState state))
					_states[name] = state = new AnimationState(clip != null && clip.name == name ? clip : new AnimationClip { name = name });
				return state;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			_states[newName] = new AnimationState(clip);
		}

		public AnimationClip GetClip(string name)
		{
			return this[name].clip;
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in _states.Values)
					if (state.isPlaying)
						return true;
				return false;
			}
		}

		public bool Play()
		{
			return Play(clip != null ? clip.name : "");
		}

		public bool Play(string animation)
		{
			AnimationState played = this[animation];
			foreach (AnimationState state in _states.Values)
				if (state != played)
					state.Stop();
			played.Start();
			return true;
		}

		public bool IsPlaying(string name)
		{
			return _states.TryGetValue(name, out AnimationState state) && state.isPlaying;
		}

		public void Stop()
		{
			foreach (AnimationState state in _states.Values)
				state.Stop();
		}

		/// <summary>The engine loop's animation step: sends the events that each playing state has passed.</summary>
		internal static void UpdateAll()
		{
			foreach (GameObject go in Engine.Objects)
				foreach (Animation animation in go.GetComponents<Animation>())
					if (animation.isActiveAndEnabled)
						foreach (AnimationState state in new List<AnimationState>(animation._states.Values))
							foreach (string message in state.PassedEvents())
								go.SendMessage(message, null, SendMessageOptions.DontRequireReceiver);
		}
	}
}
