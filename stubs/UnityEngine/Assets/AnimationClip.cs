// Stand-in for the Unity engine: AnimationClip, an animation of a given length with its events.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AnimationClip : Object
	{
		private readonly List<AnimationEvent> _events = new List<AnimationEvent>();

		public float length { get; set; } = 1f;

		public AnimationEvent[] events => _events.ToArray();

		public void AddEvent(AnimationEvent evt)
		{
			_events.Add(evt);
		}

		/// <summary>Poses the object as the clip does at the time; the stand-in's clips hold no curves, so nothing moves.</summary>
		public void SampleAnimation(GameObject go, float time)
		{
		}
	}
}
