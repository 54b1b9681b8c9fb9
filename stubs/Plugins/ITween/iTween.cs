// Stand-in for iTween: MoveTo (along a path) and RotateTo, each a component on the target that, after its delay, eases the
// position or rotation over its time on the engine's frames, then sends its oncomplete message and removes itself.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		linear,
		easeInBack
	}

	private Hashtable _args;
	private bool _rotate;
	private bool _local;
	private float _delay;
	private float _time;
	private float _elapsed;
	private bool _running;
	private Vector3[] _path;
	private Vector3 _fromRotation;
	private Vector3 _toRotation;

	public static void MoveTo(GameObject target, Hashtable args)
	{
		Launch(target, args, false);
	}

	public static void RotateTo(GameObject target, Hashtable args)
	{
		Launch(target, args, true);
	}

	private static void Launch(GameObject target, Hashtable args, bool rotate)
	{
		foreach (iTween other in target.GetComponents<iTween>())
			if (other._rotate == rotate)
				DestroyImmediate(other);
		iTween tween = target.AddComponent<iTween>();
		tween._args = (Hashtable)args.Clone();
		tween._rotate = rotate;
		tween._local = Arg("islocal", false, tween._args);
		tween._delay = Convert.ToSingle(Arg<object>("delay", 0f, tween._args));
		tween._time = Convert.ToSingle(Arg<object>("time", 1f, tween._args));
	}

	private static T Arg<T>(string name, T fallback, Hashtable args)
	{
		return args.ContainsKey(name) && args[name] is T value ? value : fallback;
	}

	private Vector3 Position
	{
		get { return _local ? transform.localPosition : transform.position; }
		set { if (_local) transform.localPosition = value; else transform.position = value; }
	}

	private Vector3 Rotation
	{
		get { return _local ? transform.localEulerAngles : transform.eulerAngles; }
		set { if (_local) transform.localEulerAngles = value; else transform.eulerAngles = value; }
	}

	private void Begin()
	{
		_running = true;
		if (_rotate)
		{
			_fromRotation = Rotation;
			_toRotation = Arg("rotation", _fromRotation, _args);
			return;
		}
		var path = new List<Vector3>(Arg("path", new[] { Arg("position", Position, _args) }, _args));
		if (Arg("movetopath", true, _args) && path[0] != Position || path.Count == 1)
			path.Insert(0, Position);
		_path = path.ToArray();
	}

	private void Update()
	{
		if (_args == null)
		{
			// A copy made by Instantiate: a tween runs only where it was started.
			Destroy(this);
			return;
		}
		if (_delay > 0f)
		{
			_delay -= Time.deltaTime;
			return;
		}
		if (!_running)
			Begin();
		_elapsed += Time.deltaTime;
		float t = _time > 0f ? Mathf.Clamp01(_elapsed / _time) : 1f;
		float eased = Ease(Arg("easetype", EaseType.linear, _args), t);
		if (_rotate)
			Rotation = _fromRotation + new Vector3(Angle(_fromRotation.x, _toRotation.x), Angle(_fromRotation.y, _toRotation.y), Angle(_fromRotation.z, _toRotation.z)) * eased;
		else
			Position = PathPoint(eased);
		if (t < 1f)
			return;
		var receiver = Arg("oncompletetarget", gameObject, _args);
		Destroy(this);
		if (_args["oncomplete"] is string message)
			receiver.SendMessage(message, _args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	private static float Angle(float from, float to)
	{
		return Mathf.Repeat(to - from + 180f, 360f) - 180f;
	}

	private static float Ease(EaseType type, float t)
	{
		const float overshoot = 1.70158f;
		return type == EaseType.easeInBack ? t * t * ((overshoot + 1f) * t - overshoot) : t;
	}

	private Vector3 PathPoint(float t)
	{
		int last = _path.Length - 1;
		float u = Mathf.Clamp(t, 0f, 1f) * last;
		int i = Mathf.Min((int)u, last - 1);
		float s = t * last - i;
		Vector3 b = _path[i];
		Vector3 c = _path[i + 1];
		Vector3 a = i > 0 ? _path[i - 1] : b - (c - b);
		Vector3 d = i + 2 <= last ? _path[i + 2] : c + (c - b);
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (s * s * s) + (2f * a - 5f * b + 4f * c - d) * (s * s) + (-a + c) * s + 2f * b);
	}
}
