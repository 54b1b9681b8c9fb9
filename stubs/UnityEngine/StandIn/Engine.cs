// Stand-in for the Unity engine's player loop: what Unity does between the project's scripts. The host and the tests
// drive it: they register each scene's builder, load scene 0 and run frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
	public static class Engine
	{
		private sealed class Invocation
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Due;
			public float Rate;
		}

		private static readonly Dictionary<int, Action> _sceneBuilders = new Dictionary<int, Action>();
		private static readonly Dictionary<int, string> _sceneNames = new Dictionary<int, string>();
		private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		private static readonly List<Invocation> _invocations = new List<Invocation>();
		private static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
		private static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
		private static readonly List<(int index, bool additive, AsyncOperation operation)> _sceneLoads = new List<(int, bool, AsyncOperation)>();
		private static readonly Stopwatch _clock = Stopwatch.StartNew();

		internal static readonly List<GameObject> SceneObjects = new List<GameObject>();
		internal static bool BuildingAsset;
		private static bool _sceneLoading;
		internal static int BuildingScene;

		public static int ActiveScene { get; private set; } = -1;

		public static int FrameCount { get; private set; }

		public static bool QuitRequested { get; set; }

		public static RuntimePlatform Platform { get; set; } = RuntimePlatform.Android;

		public static string DataPath { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PirateKings");

		public static float RealTime => (float)_clock.Elapsed.TotalSeconds;

		public static IEnumerable<GameObject> Objects => SceneObjects.ToArray();

		/// <summary>The kinds of component that a scene holds inactive until the code shows them (views, popups).</summary>
		public static List<Type> ShownOnDemand { get; } = new List<Type> { typeof(strange.extensions.mediation.impl.View) };

		/// <summary>The kinds of component that a scene gives each reference its own object of (widgets such as a fader or a
		/// button): a placeholder of such a kind is never another object's one that the scene holds.</summary>
		public static List<Type> NeverShared { get; } = new List<Type>();

		/// <summary>The project's script execution order: scripts of a type with a higher number start and update later in a frame.</summary>
		public static Dictionary<Type, int> ExecutionOrder { get; } = new Dictionary<Type, int>();

		public static void RegisterScene(int index, string name, Action build)
		{
			_sceneBuilders[index] = build;
			_sceneNames[index] = name;
		}

		public static string SceneName(int index)
		{
			return _sceneNames.TryGetValue(index, out string name) ? name : "";
		}

		public static int SceneIndex(string name)
		{
			foreach (var pair in _sceneNames)
				if (pair.Value == name)
					return pair.Key;
			return -1;
		}

		public static AsyncOperation LoadScene(int index, bool additive)
		{
			var operation = new AsyncOperation();
			_sceneLoads.Add((index, additive, operation));
			return operation;
		}

		/// <summary>Builds an asset (a prefab or a blank placeholder): its objects are outside every scene until instantiated.</summary>
		public static T BuildAsset<T>(Func<T> build)
		{
			bool was = BuildingAsset;
			BuildingAsset = true;
			try
			{
				return build();
			}
			finally
			{
				BuildingAsset = was;
			}
		}

		/// <summary>Builds a scene object with its components, as a scene file would hold it. While a scene loads, every
		/// object wakes once the whole scene is built and its placeholders filled; outside a scene load a root stays
		/// inactive until Activate, so that what the scene data would hold is set before the first Awake.</summary>
		public static GameObject Build(string name, Transform parent, params Type[] components)
		{
			var go = new GameObject(name);
			go.activeSelfValue = parent != null || _sceneLoading;
			if (parent != null)
				go.transform.SetParent(parent, false);
			foreach (Type type in components)
				go.AddComponent(type);
			return go;
		}

		/// <summary>Gives the serialized references of a built hierarchy that have no data their placeholders, then wakes it.</summary>
		public static GameObject Activate(GameObject root)
		{
			foreach (Component c in root.GetComponentsInChildren<Component>(true))
				Serialization.FillPlaceholders(c, Serialization.Depth);
			root.SetActive(true);
			return root;
		}

		/// <summary>Resets the engine to no objects and no scenes (for tests).</summary>
		public static void Reset()
		{
			// An object that a script makes as it is destroyed (a helper it asks for) goes too, else it would outlive the reset.
			for (int pass = 0; pass < 3 && SceneObjects.Any(go => !go.destroyed && go.transform.parent == null); pass++)
				foreach (GameObject go in SceneObjects.ToArray())
					if (go.transform.parent == null)
						DestroyNow(go);
			SceneObjects.Clear();
			_coroutines.Clear();
			_invocations.Clear();
			_destroyQueue.Clear();
			_sceneLoads.Clear();
			_sceneBuilders.Clear();
			_sceneNames.Clear();
			ActiveScene = -1;
			QuitRequested = false;
		}

		/// <summary>The application goes to the background (true) or comes back (false): OnApplicationPause on every script.</summary>
		public static void Pause(bool paused)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.isActiveAndEnabled)
					Call(mb, "OnApplicationPause", paused);
		}

		/// <summary>The application ends as Android ends it: it pauses, every script gets OnApplicationQuit, and the frames stop.</summary>
		public static void Quit()
		{
			if (QuitRequested)
				return;
			Pause(true);
			foreach (MonoBehaviour mb in LiveBehaviours())
				if (mb.isActiveAndEnabled)
					Call(mb, "OnApplicationQuit");
			QuitRequested = true;
		}

		/// <summary>Runs frames for the given seconds of real time, at about sixty frames a second.</summary>
		public static void Run(float seconds)
		{
			float end = RealTime + seconds;
			do
			{
				Frame();
				System.Threading.Thread.Sleep(15);
			}
			while (RealTime < end && !QuitRequested);
		}

		/// <summary>Runs frames until the condition holds or the time runs out; tells whether it held.</summary>
		public static bool RunUntil(Func<bool> condition, float timeoutSeconds)
		{
			float end = RealTime + timeoutSeconds;
			while (!condition())
			{
				if (RealTime > end || QuitRequested)
					return false;
				Frame();
				System.Threading.Thread.Sleep(5);
			}
			return true;
		}

		public static void Frame()
		{
			FrameCount++;
			Time.Advance(RealTime);
			LoadPendingScenes();
			MonoBehaviour[] behaviours = LiveBehaviours();
			foreach (MonoBehaviour mb in behaviours)
			{
				if (!mb.started && mb.isActiveAndEnabled && !mb.destroyed)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			}
			foreach (MonoBehaviour mb in behaviours)
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
					Call(mb, "Update");
			RunInvocations();
			StepCoroutines(false);
			Animator.UpdateAll();
			Animation.UpdateAll();
			foreach (MonoBehaviour mb in behaviours)
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed)
					Call(mb, "LateUpdate");
			StepCoroutines(true);
			Input.EndFrame();
			foreach (var entry in _destroyQueue.ToArray())
			{
				if (entry.Value <= Time.time)
				{
					_destroyQueue.Remove(entry);
					DestroyNow(entry.Key);
				}
			}
		}

		private static MonoBehaviour[] LiveBehaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in SceneObjects.ToArray())
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb && !mb.destroyed)
						list.Add(mb);
			return list.OrderBy(mb => ExecutionOrder.GetValueOrDefault(mb.GetType())).ToArray();
		}

		private static void LoadPendingScenes()
		{
			while (_sceneLoads.Count > 0)
			{
				var load = _sceneLoads[0];
				_sceneLoads.RemoveAt(0);
				if (!_sceneBuilders.TryGetValue(load.index, out Action build))
				{
					Debug.LogError("Scene " + load.index + " couldn't be loaded because it has not been added to the build settings");
					continue;
				}
				if (!load.additive)
				{
					UnloadScenes();
					ActiveScene = load.index;
					Time.LevelLoaded();
				}
				Debug.Log("[Engine] scene " + load.index + " (" + SceneName(load.index) + ") loaded" + (load.additive ? " additively" : ""));
				int was = BuildingScene;
				int firstNew = SceneObjects.Count;
				BuildingScene = load.index;
				_sceneLoading = true;
				try
				{
					build();
					foreach (GameObject go in SceneObjects.Skip(firstNew).ToArray())
						foreach (Component c in go.components.ToArray())
							Serialization.FillPlaceholders(c, Serialization.Depth);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
				finally
				{
					BuildingScene = was;
					_sceneLoading = false;
				}
				foreach (GameObject root in SceneObjects.Skip(firstNew).Where(go => go.transform.parent == null).ToArray())
					if (root.activeInHierarchy)
						ActivationChanged(root, true);
				load.operation.Complete();
				SceneManagement.SceneManager.RaiseSceneLoaded(load.index, load.additive);
				foreach (Coroutine co in _coroutines.ToArray())
					if (co.waitingOn == load.operation && !co.done && !co.owner.destroyed)
						Step(co);
			}
		}

		#region Life cycle

		internal static void ComponentAdded(Component component)
		{
			GameObject go = component.gameObject;
			if (go.isAsset || _sceneLoading || !go.activeInHierarchy || !(component is MonoBehaviour mb))
				return;
			Awake(mb);
			if (mb.enabled && !mb.destroyed)
				Call(mb, "OnEnable");
		}

		private static void Awake(MonoBehaviour mb)
		{
			mb.awoken = true;
			Call(mb, "Awake");
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (go.isAsset || _sceneLoading)
				return;
			// The children as they were: one that a component's OnEnable adds or activates has had its own OnEnable (a view's content).
			Transform[] children = go.transform.children.Where(child => child.gameObject.activeSelf).ToArray();
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed)
					continue;
				if (active)
				{
					if (!mb.awoken)
						Awake(mb);
					if (mb.enabled && go.activeInHierarchy)
						Call(mb, "OnEnable");
				}
				else
				{
					StopCoroutines(mb, co => true);
					if (mb.enabled && mb.awoken)
						Call(mb, "OnDisable");
				}
			}
			foreach (Transform child in children)
				if (child.gameObject.activeSelf && !child.destroyed)
					ActivationChanged(child.gameObject, active);
		}

		internal static void EnabledChanged(Behaviour behaviour, bool enabled)
		{
			if (behaviour is MonoBehaviour mb && mb.awoken)
				Call(mb, enabled ? "OnEnable" : "OnDisable");
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj.destroyPending)
				return;
			obj.destroyPending = delay <= 0;
			_destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed)
				return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy)
					ActivationChanged(go, false);
				DestroyHierarchy(go);
				go.transform.parent?.children.Remove(go.transform);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb && !mb.gameObject.isAsset)
				{
					StopCoroutines(mb, co => true);
					_invocations.RemoveAll(i => i.Owner == mb);
					if (mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy)
						Call(mb, "OnDisable");
					if (mb.awoken)
						Call(mb, "OnDestroy");
				}
				c.destroyed = true;
				c.gameObject?.components.Remove(c);
			}
			else
			{
				obj.destroyed = true;
			}
		}

		private static void DestroyHierarchy(GameObject go, bool told = false)
		{
			if (!told)
				TellDestroyed(go);
			foreach (Transform child in go.transform.children.ToArray())
				DestroyHierarchy(child.gameObject, true);
			foreach (Component c in go.components.ToArray())
				c.destroyed = true;
			go.destroyed = true;
			SceneObjects.Remove(go);
		}

		/// <summary>Stops the hierarchy's coroutines and invokes and calls its OnDestroy messages.</summary>
		private static void TellDestroyed(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray())
				TellDestroyed(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					StopCoroutines(mb, co => true);
					_invocations.RemoveAll(i => i.Owner == mb);
					if (mb.awoken && !go.isAsset)
						Call(mb, "OnDestroy");
				}
			}
		}

		/// <summary>Unloads the loaded scenes' objects as Unity does: all are disabled, then told they are destroyed while the
		/// others still stand, then all go, with what an OnDestroy made meanwhile.</summary>
		private static void UnloadScenes()
		{
			var standing = new HashSet<GameObject>(SceneObjects);
			GameObject[] roots = SceneObjects.Where(go => go.transform.parent == null && !go.dontDestroyOnLoad && !go.destroyed).ToArray();
			foreach (GameObject root in roots)
				if (root.activeInHierarchy)
					ActivationChanged(root, false);
			foreach (GameObject root in roots)
				TellDestroyed(root);
			foreach (GameObject root in roots)
			{
				DestroyHierarchy(root, true);
				root.transform.parent?.children.Remove(root.transform);
			}
			foreach (GameObject made in SceneObjects.Where(go => !standing.Contains(go)).ToArray())
				if (made.transform.parent == null && !made.dontDestroyOnLoad && !made.destroyed)
					DestroyNow(made);
		}

		#endregion

		#region Messages

		internal static MethodInfo FindMethod(Type type, string name)
		{
			if (_methods.TryGetValue((type, name), out MethodInfo found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				if (found != null)
					break;
			}
			_methods[(type, name)] = found;
			return found;
		}

		internal static bool Call(Component target, string message, object argument = null)
		{
			MethodInfo method = FindMethod(target.GetType(), message);
			if (method == null)
				return false;
			try
			{
				object result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { argument });
				if (result is IEnumerator routine && target is MonoBehaviour mb)
					StartCoroutine(mb, routine, null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
			return true;
		}

		internal static bool Send(Component target, string message, object argument)
		{
			return Call(target, message, argument);
		}

		#endregion

		#region Coroutines and Invoke

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var co = new Coroutine(owner, routine, methodName);
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co.owner == owner && which(co))
				{
					co.done = true;
					_coroutines.Remove(co);
				}
			}
		}

		private static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed)
				{
					_coroutines.Remove(co);
					continue;
				}
				if (co.stepFrame == FrameCount && !endOfFrame)
					continue;
				bool ready;
				switch (co.waitingOn)
				{
					case WaitForEndOfFrame _:
						ready = endOfFrame;
						break;
					case WaitForSeconds _:
						ready = !endOfFrame && Time.time >= co.resumeAt;
						break;
					case Coroutine other:
						ready = !endOfFrame && other.done;
						break;
					case AsyncOperation operation:
						ready = !endOfFrame && operation.isDone;
						break;
					default:
						ready = !endOfFrame;
						break;
				}
				if (ready)
					Step(co);
			}
		}

		private static void Step(Coroutine co)
		{
			co.stepFrame = FrameCount;
			// A nested routine that ends in the step that started it resumes its parent on the next frame, as Unity does.
			int startedBefore = co.stack.Count;
			while (!co.done)
			{
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(co);
					return;
				}
				if (co.done)
					return;
				if (!moved)
				{
					bool endedAtOnce = co.stack.Count > startedBefore;
					co.stack.Pop();
					if (co.stack.Count == 0)
					{
						Finish(co);
						return;
					}
					if (endedAtOnce)
					{
						co.waitingOn = null;
						return;
					}
					startedBefore = co.stack.Count;
					continue;
				}
				object current = top.Current;
				co.waitingOn = current;
				if (current is WaitForSeconds wait)
					co.resumeAt = Time.time + wait.seconds;
				if (current is IEnumerator nested)
				{
					co.waitingOn = null;
					co.stack.Push(nested);
					if (nested is CustomYieldInstruction custom && !custom.keepWaiting)
					{
						co.stack.Pop();
						continue;
					}
					if (nested is CustomYieldInstruction)
						return;
					continue;
				}
				return;
			}
		}

		private static void Finish(Coroutine co)
		{
			co.done = true;
			_coroutines.Remove(co);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			_invocations.Add(new Invocation { Owner = owner, Method = method, Due = Time.time + time, Rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			_invocations.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return _invocations.Any(i => i.Owner == owner && i.Method == method);
		}

		private static void RunInvocations()
		{
			foreach (Invocation invocation in _invocations.ToArray())
			{
				if (!_invocations.Contains(invocation) || invocation.Due > Time.time)
					continue;
				if (invocation.Owner.destroyed)
				{
					_invocations.Remove(invocation);
					continue;
				}
				if (invocation.Rate > 0f)
					invocation.Due += invocation.Rate;
				else
					_invocations.Remove(invocation);
				if (!Call(invocation.Owner, invocation.Method))
					Debug.LogError("Trying to Invoke method: " + invocation.Owner.GetType().Name + "." + invocation.Method + " couldn't be called.");
			}
		}

		#endregion

		internal static string PathOf(Transform t)
		{
			return t.parent == null ? "/" + t.name : PathOf(t.parent) + "/" + t.name;
		}
	}
}
