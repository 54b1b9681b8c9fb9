// Stand-in for uSequencer: USSequencer, a timeline of its Duration whose running time advances on the engine's frames while
// it plays, and which stops at its end; its tracks (animations, sounds) are scene data that is missing.
using UnityEngine;

public class USSequencer : MonoBehaviour
{
	public float Duration = 10f;

	private bool _playing;

	public float RunningTime { get; set; }

	public void Play()
	{
		_playing = true;
	}

	public void Stop()
	{
		_playing = false;
	}

	private void Update()
	{
		if (!_playing)
			return;
		RunningTime = Mathf.Min(RunningTime + Time.deltaTime, Duration);
		if (RunningTime >= Duration)
			Stop();
	}
}
