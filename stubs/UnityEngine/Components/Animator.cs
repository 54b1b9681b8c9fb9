// Stand-in for the Unity engine: Animator. It keeps its parameters and runs the states of its controller's plainest form
// (RuntimeAnimatorController.transitions): Play(name) or a trigger (one a frame) makes the state it leads to current at
// the next animator update; each state plays the controller's clip of its name (sending the clip's events to the GameObject
// as it passes them), else a clip of one second of Time.deltaTime at speed 1, then the animator goes to the controller's
// next state, or back to rest; an animator that starts running (enabled and active) plays the controller's entry state, if
// it names one. The behaviours that the code asks for stand on the layer, as on Unity's state machine: each hears every
// state's enter and exit, with the state's info; those that the controller holds on a state hear its own, and the code
// finds them there.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Experimental.Director;
using UnityEngine.StandIn;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		private const float ClipLength = 1f;
		private readonly Dictionary<string, object> _parameters = new Dictionary<string, object>();
		private readonly List<string> _triggers = new List<string>();
		private readonly List<StateMachineBehaviour> _behaviours = new List<StateMachineBehaviour>();
		private string _state;
		private string _nextState;
		private float _normalizedTime;
		private int _runningFrame = -1;

		[field: SerializeField]
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }

		[field: SerializeField]
		public float speed { get; set; } = 1f;

		public void SetTrigger(string name)
		{
			if (!_triggers.Contains(name))
				_triggers.Add(name);
		}

		public void ResetTrigger(string name)
		{
			_triggers.Remove(name);
		}

		public void SetBool(string name, bool value)
		{
			_parameters[name] = value;
		}

		public bool GetBool(string name)
		{
			return _parameters.TryGetValue(name, out object value) && value is bool b && b;
		}

		public void SetInteger(string name, int value)
		{
			_parameters[name] = value;
		}

		public void Play(string stateName)
		{
			Play(stateName, -1, 0f);
		}

		public void Play(string stateName, int layer)
		{
			Play(stateName, layer, 0f);
		}

		public void Play(string stateName, int layer, float normalizedTime)
		{
			_nextState = stateName;
			_normalizedTime = normalizedTime;
		}

		public void StopPlayback()
		{
			_nextState = null;
			_triggers.Clear();
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo(_state, ClipLength / Mathf.Max(Mathf.Abs(speed), 0.0001f));
		}

		/// <summary>The state that a trigger or a played state leads to in the controller.</summary>
		private string StateFor(string name)
		{
			return runtimeAnimatorController != null && runtimeAnimatorController.transitions.TryGetValue(name, out string state) ? state : name;
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			return _state != null ? new[] { new AnimatorClipInfo(Clip(_state) ?? new AnimationClip { length = ClipLength }) } : new AnimatorClipInfo[0];
		}

		/// <summary>The stand-in's states change at once: no transition blends one state into the next.</summary>
		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex)
		{
			return new AnimatorClipInfo[0];
		}

		private AnimationClip Clip(string state)
		{
			return runtimeAnimatorController?.animationClips.FirstOrDefault(c => c.name == state);
		}

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			T found = _behaviours.OfType<T>().FirstOrDefault()
				?? runtimeAnimatorController?.stateBehaviours.Values.SelectMany(held => held).OfType<T>().FirstOrDefault();
			if (found == null)
			{
				found = ScriptableObject.CreateInstance<T>();
				_behaviours.Add(found);
			}
			return found;
		}

		public T[] GetBehaviours<T>() where T : StateMachineBehaviour
		{
			GetBehaviour<T>();
			return _behaviours.OfType<T>().ToArray();
		}

		private void Enter(string state, float normalizedTime)
		{
			Exit();
			_state = state;
			_normalizedTime = normalizedTime;
			foreach (StateMachineBehaviour behaviour in StateBehaviours())
				behaviour.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
		}

		private void Exit()
		{
			if (_state == null)
				return;
			AnimatorStateInfo exited = GetCurrentAnimatorStateInfo(0);
			StateMachineBehaviour[] behaviours = StateBehaviours();
			_state = null;
			foreach (StateMachineBehaviour behaviour in behaviours)
			{
				behaviour.OnStateExit(this, exited, 0);
				behaviour.OnStateExit(this, exited, 0, default(AnimatorControllerPlayable));
			}
		}

		/// <summary>The behaviours that the code asked for, then those that the controller holds on the current state.</summary>
		private StateMachineBehaviour[] StateBehaviours()
		{
			StateMachineBehaviour[] held = null;
			runtimeAnimatorController?.stateBehaviours.TryGetValue(_state, out held);
			return _behaviours.Concat(held ?? new StateMachineBehaviour[0]).ToArray();
		}

		internal void Advance(float deltaTime)
		{
			bool starting = _runningFrame != Time.frameCount - 1;
			_runningFrame = Time.frameCount;
			if (starting && _nextState == null && runtimeAnimatorController != null && runtimeAnimatorController.entryState != null)
				Enter(runtimeAnimatorController.entryState, 0f);
			else if (_nextState != null)
			{
				string next = _nextState;
				_nextState = null;
				Enter(StateFor(next), _normalizedTime);
			}
			else if (_triggers.Count > 0)
			{
				string trigger = _triggers[0];
				_triggers.RemoveAt(0);
				Enter(StateFor(trigger), 0f);
			}
			else if (_state != null)
			{
				AnimationClip clip = Clip(_state);
				float length = clip != null ? clip.length : ClipLength;
				float was = _normalizedTime * length;
				_normalizedTime += deltaTime * speed / length;
				foreach (AnimationEvent e in clip?.events ?? new AnimationEvent[0])
					if (e.time > was && e.time <= _normalizedTime * length)
						gameObject.SendMessage(e.functionName, null, SendMessageOptions.DontRequireReceiver);
				if (_normalizedTime >= 1f)
				{
					string next = null;
					runtimeAnimatorController?.nextStates.TryGetValue(_state, out next);
					Exit();
					if (next != null)
						Play(next);
				}
			}
		}

		/// <summary>The engine loop's animation step, after the scripts' Update: advances every active animator.</summary>
		internal static void UpdateAll()
		{
			foreach (GameObject go in Engine.Objects)
				foreach (Animator animator in go.GetComponents<Animator>())
					if (animator.isActiveAndEnabled)
						animator.Advance(Time.deltaTime);
		}
	}
}
