// Stand-in for the Unity engine's player loop (UnityEngine): the live objects, their messages,
// coroutines, deferred destruction, instantiation, scenes, prefabs and the simulated frame clock.
// The start program (host/) drives it: it registers scene and prefab builders and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		static readonly List<GameObject> live = new List<GameObject>();
		static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
		static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static readonly List<Behaviour> pendingStart = new List<Behaviour>();
		static readonly List<CoroutineRun> coroutines = new List<CoroutineRun>();
		static readonly List<KeyValuePair<float, Object>> delayedDestroys = new List<KeyValuePair<float, Object>>();
		static readonly List<Object> destroyQueue = new List<Object>();
		static readonly List<AsyncOperation> operations = new List<AsyncOperation>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static float fixedClock;

		public static bool BuildingAsset { get; private set; }
		public static bool QuitRequested { get; private set; }
		/// <summary>Length of one simulated frame, in seconds of real time.</summary>
		public static float FrameStep = 0.02f;

		internal static void Register(GameObject go) { if (!go.isAsset) live.Add(go); }
		internal static IEnumerable<GameObject> LiveObjects() { return live.Where(g => !g.destroyed).ToList(); }

		#region messages

		public static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(m => m.Name == name).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
			methods[key] = found;
			return found;
		}

		/// <summary>Calls a message on one component; an exception is logged, as Unity does.</summary>
		public static bool Call(Component target, string name, object arg = null)
		{
			MethodInfo m = FindMethod(target.GetType(), name);
			if (m == null) return false;
			try
			{
				object result = m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (result is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)result, name);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
			return true;
		}

		internal static bool SendMessage(GameObject go, string name, object arg)
		{
			bool any = false;
			foreach (Component c in go.components.ToList())
				if (!c.destroyed && (!(c is Behaviour) || ((Behaviour)c).enabled || name.StartsWith("On"))) any |= Call(c, name, arg);
			return any;
		}

		static bool Running(Behaviour b) { return !b.destroyed && b.enabled && b.awoken && b.owner.IsLive && b.owner.activeInHierarchy; }

		static List<Behaviour> RunningBehaviours() { return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Behaviour>()).Where(Running).ToList(); }

		static void Broadcast(string name) { foreach (Behaviour b in RunningBehaviours()) if (Running(b)) Call(b, name); }

		#endregion

		#region lifecycle

		internal static void Activate(GameObject go)
		{
			if (!go.IsLive || !go.activeInHierarchy) return;
			foreach (Component c in go.components.ToList()) Wake(c);
			foreach (Transform child in go.transform.children.ToList()) if (child.gameObject.activeSelf) Activate(child.gameObject);
		}

		internal static void Wake(Component c)
		{
			Behaviour b = c as Behaviour;
			if (b == null || b.destroyed) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Placeholders.Fill(b);
				Call(b, "Awake");
				if (b.destroyed || !b.owner.activeInHierarchy) return;
			}
			if (b.enabled && !b.enableCalled) SetEnabled(b, true);
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			b.enableCalled = value;
			if (value)
			{
				Call(b, "OnEnable");
				if (!b.started && !pendingStart.Contains(b)) pendingStart.Add(b);
			}
			else Call(b, "OnDisable");
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToList()) if (child.gameObject.activeSelf) Deactivate(child.gameObject);
			foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
			{
				StopCoroutines(b, r => true);
				if (b.enableCalled) SetEnabled(b, false);
			}
		}

		#endregion

		#region destroy

		internal static void Destroy(Object obj, float delay)
		{
			if (obj == null) return;
			if (delay > 0) { delayedDestroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj)); return; }
			if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj);
			if (obj is GameObject) ((GameObject)obj).pendingDestroy = true;
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null) return;
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.IsLive && go.activeInHierarchy) Deactivate(go);
				foreach (GameObject d in GameObject.Descendants(go).Reverse().ToList())
				{
					foreach (Component c in d.components.ToList())
					{
						if (c is Behaviour && ((Behaviour)c).awoken && d.IsLive) Call(c, "OnDestroy");
						c.destroyed = true;
					}
					d.destroyed = true;
					live.Remove(d);
				}
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				return;
			}
			Component comp = (Component)obj;
			Behaviour b = comp as Behaviour;
			if (b != null)
			{
				StopCoroutines(b, r => true);
				if (b.enableCalled) SetEnabled(b, false);
				if (b.awoken) Call(b, "OnDestroy");
			}
			comp.destroyed = true;
			comp.owner.components.Remove(comp);
		}

		internal static void KeepOnLoad(Object obj)
		{
			GameObject go = obj is Component ? ((Component)obj).gameObject : obj as GameObject;
			// Marks the whole root tree as kept even when called on a child; Unity's
			// DontDestroyOnLoad only works on root objects.
			if (go != null && !go.isAsset) go.transform.root.gameObject.persistent = true;
		}

		#endregion

		#region instantiate

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original is Component ? ((Component)original).gameObject : original as GameObject;
			// Anything but a game object or a component, such as a material, comes back as the
			// same object, where Unity's Instantiate makes a copy.
			if (source == null) return original;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map.ToList())
				if (pair.Key is Component && !(pair.Key is Transform)) Placeholders.CopyFields((Component)pair.Key, (Component)pair.Value, map);
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			copy.active = source.active;
			if (copy.active) Activate(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.active = false;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
				if (!(c is Transform) && !c.destroyed) map[c] = copy.Attach(c.GetType());
			foreach (Transform child in source.transform.children.Where(t => !t.destroyed))
			{
				GameObject childCopy = CopyTree(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
				childCopy.active = child.gameObject.active;
			}
			return copy;
		}

		#endregion

		#region coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			var run = new CoroutineRun { owner = owner, methodName = methodName };
			run.stack.Push(routine);
			if (!owner.owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return run;
			}
			coroutines.Add(run);
			Step(run);
			return run;
		}

		internal static void StopCoroutines(Behaviour owner, Func<CoroutineRun, bool> which)
		{
			foreach (CoroutineRun run in coroutines.Where(r => r.owner == (object)owner && which(r)).ToList()) { run.done = true; coroutines.Remove(run); }
		}

		static void Step(CoroutineRun run)
		{
			while (!run.done)
			{
				IEnumerator top = run.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					Debug.LogException(e);
					Finish(run);
					return;
				}
				if (!moved)
				{
					run.stack.Pop();
					if (run.stack.Count == 0) { Finish(run); return; }
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator) { run.stack.Push((IEnumerator)current); continue; }
				run.wait = current;
				run.waitFrame = Time.frameCount;
				run.waitUntil = current is WaitForSeconds ? Time.time + ((WaitForSeconds)current).seconds : 0;
				return;
			}
		}

		static void Finish(CoroutineRun run) { run.done = true; coroutines.Remove(run); }

		static void Resume(Func<CoroutineRun, bool> ready)
		{
			foreach (CoroutineRun run in coroutines.ToList())
				if (!run.done && ready(run)) Step(run);
		}

		static bool ReadyInUpdate(CoroutineRun r)
		{
			object w = r.wait;
			if (w is WaitForEndOfFrame || w is WaitForFixedUpdate) return false;
			if (w is WaitForSeconds) return Time.time >= r.waitUntil;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is WWW) return ((WWW)w).isDone;
			if (w is CoroutineRun) return ((CoroutineRun)w).done;
			return Time.frameCount > r.waitFrame;
		}

		#endregion

		#region scenes, prefabs, frames

		/// <summary>The builder's way to say that an asset leaves these serialized fields empty.</summary>
		public static void LeaveEmpty(Component target, params string[] fields) { Placeholders.LeaveEmpty(target, fields); }

		public static void RegisterScene(string name, Action builder) { sceneBuilders[name] = builder; }
		public static void RegisterPrefab(string path, Func<GameObject> builder) { prefabBuilders[path] = builder; }

		/// <summary>The prefab template for a path, built once as an asset that never runs; null for an unknown path.</summary>
		internal static GameObject Prefab(string path)
		{
			GameObject found;
			if (prefabs.TryGetValue(path, out found)) return found;
			Func<GameObject> builder;
			if (!prefabBuilders.TryGetValue(path, out builder)) return null;
			BuildingAsset = true;
			try { found = builder(); }
			finally { BuildingAsset = false; }
			found.name = path.Substring(path.LastIndexOf('/') + 1);
			return prefabs[path] = found;
		}

		internal static void AddOperation(AsyncOperation op) { operations.Add(op); }

		internal static void LoadScene(string name)
		{
			Action builder;
			if (!sceneBuilders.TryGetValue(name, out builder))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			// Loading happens at once: the old roots are destroyed and the new scene is built
			// within this call, while Unity applies a scene load in the next frame.
			foreach (GameObject go in live.Where(g => !g.destroyed && g.transform.parent == null && !g.persistent).ToList()) DestroyNow(go);
			Application.loadedLevelName = name;
			builder();
		}

		/// <summary>Builds a scene or object tree in place: the builder's objects wake as they are made.</summary>
		public static void BuildFirstScene(string name, Action builder)
		{
			Application.loadedLevelName = name;
			builder();
		}

		internal static void RequestQuit()
		{
			if (QuitRequested) return;
			Broadcast("OnApplicationQuit");
			QuitRequested = true;
		}

		/// <summary>Runs one frame: operations, fixed steps, Start, Update, coroutines, LateUpdate, OnGUI, end of frame, destroys.</summary>
		public static void Frame()
		{
			Time.Advance(FrameStep);
			foreach (AsyncOperation op in operations.ToList()) { operations.Remove(op); op.Complete(); }
			RunStarts();
			if (Time.fixedDeltaTime > 0)
				while (fixedClock + Time.fixedDeltaTime <= Time.time)
				{
					fixedClock += Time.fixedDeltaTime;
					Physics.Step(Time.fixedDeltaTime);
					Broadcast("FixedUpdate");
					Resume(r => r.wait is WaitForFixedUpdate);
				}
			RunStarts();
			Broadcast("Update");
			Resume(ReadyInUpdate);
			Broadcast("LateUpdate");
			GUI.BeginFrame();
			Broadcast("OnGUI");
			GUI.EndFrame();
			Resume(r => r.wait is WaitForEndOfFrame && r.waitFrame <= Time.frameCount);
			foreach (var d in delayedDestroys.Where(d => d.Key <= Time.time).ToList()) { delayedDestroys.Remove(d); Destroy(d.Value, 0); }
			foreach (Object o in destroyQueue.ToList()) { destroyQueue.Remove(o); DestroyNow(o); }
			Input.EndFrame();
		}

		static void RunStarts()
		{
			foreach (Behaviour b in pendingStart.ToList())
			{
				if (!Running(b)) { if (b.destroyed) pendingStart.Remove(b); continue; }
				pendingStart.Remove(b);
				b.started = true;
				Call(b, "Start");
			}
		}

		#endregion
	}

	public class YieldInstruction { }

	public class Coroutine : YieldInstruction { }

	internal class CoroutineRun : Coroutine
	{
		public MonoBehaviour owner;
		public string methodName;
		public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		public object wait;
		public int waitFrame;
		public float waitUntil;
		public bool done;
		public IEnumerator Root { get { return stack.LastOrDefault(); } }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal Action onComplete;
		public bool isDone { get; private set; }
		/// <summary>
		/// Progress jumps from 0 to 1 in one frame; Unity reports values in between.
		/// </summary>
		public float progress { get { return isDone ? 1f : 0f; } }
		internal void Complete()
		{
			if (onComplete != null) onComplete();
			isDone = true;
		}
	}

	public class ResourceRequest : AsyncOperation
	{
		internal Object loaded;
		public Object asset { get { return loaded; } }
	}
}
