// Stand-in for the Unity engine: Animator. It keeps its parameters and runs the states of its controller's plainest form
// (RuntimeAnimatorController.transitions): Play(name) or a trigger (one a frame) makes the state it leads to current at
// the next animator update; each state's clip lasts one second of Time.deltaTime at speed 1, then the animator goes back
// to rest. The behaviours that the code asks for stand on the layer, as on Unity's state machine: each hears every
// state's enter and exit, with the state's info.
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
			return new AnimatorClipInfo[_state != null ? 1 : 0];
		}

		public T GetBehaviour<T>() where T : StateMachineBehaviour
		{
			T found = _behaviours.OfType<T>().FirstOrDefault();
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
			foreach (StateMachineBehaviour behaviour in _behaviours.ToArray())
				behaviour.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
		}

		private void Exit()
		{
			if (_state == null)
				return;
			AnimatorStateInfo exited = GetCurrentAnimatorStateInfo(0);
			_state = null;
			foreach (StateMachineBehaviour behaviour in _behaviours.ToArray())
			{
				behaviour.OnStateExit(this, exited, 0);
				behaviour.OnStateExit(this, exited, 0, default(AnimatorControllerPlayable));
			}
		}

		internal void Advance(float deltaTime)
		{
			if (_nextState != null)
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
			else if (_state != null && (_normalizedTime += deltaTime * speed / ClipLength) >= 1f)
			{
				Exit();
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
