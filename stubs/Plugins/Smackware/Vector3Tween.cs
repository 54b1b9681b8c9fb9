// Stand-in for the Smackware TWeener library: Vector3Tween, a component that moves its object's position from From to To
// over its duration on the engine's frames and resolves the promise that Play gave when it arrives.
using Smackware.Promises;
using UnityEngine;

namespace Smackware.TWeener
{
	public class Vector3Tween : MonoBehaviour
	{
		public Vector3 From;

		public Vector3 To;

		public float Duration = 1f;

		private Promise _promise;
		private float _elapsed;

		public Promise Play()
		{
			_promise = new Promise();
			_elapsed = 0f;
			transform.position = From;
			return _promise;
		}

		private void Update()
		{
			if (_promise == null)
				return;
			_elapsed += Time.deltaTime;
			float t = Duration > 0f ? Mathf.Clamp01(_elapsed / Duration) : 1f;
			transform.position = Vector3.Lerp(From, To, t);
			if (t < 1f)
				return;
			Promise done = _promise;
			_promise = null;
			done.Resolve();
		}
	}
}
