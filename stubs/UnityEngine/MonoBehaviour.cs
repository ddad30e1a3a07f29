// Stand-in for the Unity engine: MonoBehaviour with its engine calls (Awake, OnEnable, OnDisable, Start, Update,
// LateUpdate, OnDestroy, OnApplicationPause found by name), coroutines and Invoke, and Engine, the part that the host
// drives: it registers the scenes' builders, steps frames and tells the game when the app leaves or comes back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool awoken, live, started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			return Engine.Start(this, routine);
		}

		public void StopCoroutine(IEnumerator routine) { Engine.coroutines.ForEach(c => { if (c.routine == routine) c.done = true; }); }

		/// <summary>
		/// A method name that the script lacks is skipped silently here, whereas Unity logs an
		/// error that the invoked method couldn't be called.
		/// </summary>
		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { target = this, method = methodName, at = Time.time + time }); }
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object wait;
		internal int frame;
		internal float until;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
	}

	public static class Engine
	{
		internal class Invocation { internal MonoBehaviour target; internal string method; internal float at; }

		static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static readonly List<Action> toLoad = new List<Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static int suspended;
		internal static int frameCount;
		internal static int activeScene;
		static bool endOfFrame;

		/// <summary>Registers the builder of the next scene (index 0, 1, ...): it makes the scene's objects and sets their fields.</summary>
		public static void AddScene(string name, Action build) { scenes.Add(new KeyValuePair<string, Action>(name, build)); }

		/// <summary>Every live game object, in the order they were made.</summary>
		public static List<GameObject> AllObjects() { return objects.FindAll(o => o); }

		/// <summary>Forgets every object, scene, coroutine, timer and key, and reads the player prefs again.</summary>
		public static void Reset()
		{
			Kill(objects.FindAll(o => o.transform.parent == null), false);
			objects.Clear();
			coroutines.Clear();
			invokes.Clear();
			toDestroy.Clear();
			scenes.Clear();
			toLoad.Clear();
			Time.time = Time.timeSinceLevelLoad = Time.deltaTime = 0;
			frameCount = 0;
			Input.touchCount = 0;
			Input.keys.Clear();
			PlayerPrefs.values = null;
		}

		/// <summary>One frame of deltaTime seconds: Start, Update, Invoke, coroutines, LateUpdate, end of frame, then
		/// the destroys and scene loads asked for during the frame.</summary>
		public static void Frame(float deltaTime)
		{
			frameCount++;
			Time.deltaTime = deltaTime;
			Time.time += deltaTime;
			Time.timeSinceLevelLoad += deltaTime;
			foreach (MonoBehaviour b in Live())
			{
				if (b && b.live && !b.started) { b.started = true; Call(b, "Start"); }
			}
			foreach (MonoBehaviour b in Live()) if (b && b.live && b.started) Call(b, "Update");
			foreach (Invocation i in invokes.ToArray())
			{
				if (i.at > Time.time || !invokes.Contains(i)) continue;
				invokes.Remove(i);
				if (i.target) Call(i.target, i.method);
			}
			endOfFrame = false;
			Resume();
			foreach (MonoBehaviour b in Live()) if (b && b.live && b.started) Call(b, "LateUpdate");
			endOfFrame = true;
			Resume();
			endOfFrame = false;
			do
			{
				foreach (Object o in toDestroy.ToArray()) DestroyNow(o);
				toDestroy.Clear();
				Action[] loads = toLoad.ToArray();
				toLoad.Clear();
				foreach (Action load in loads) load();
			} while (toDestroy.Count > 0);
			Input.keys.Clear();
		}

		/// <summary>The app leaves (true) or comes back (false): every live script's OnApplicationPause.</summary>
		public static void ApplicationPause(bool paused)
		{
			foreach (MonoBehaviour b in Live()) if (b && b.live) Call(b, "OnApplicationPause", paused);
		}

		internal static void LoadScene(int index, AsyncOperation op)
		{
			toLoad.Add(() =>
			{
				if (op == null)
				{
					Kill(objects.FindAll(o => o && o.transform.parent == null && !o.persistent), true);
					activeScene = index;
					Time.timeSinceLevelLoad = 0;
				}
				int first = objects.Count;
				suspended++;
				scenes[index].Value();
				suspended--;
				foreach (GameObject o in objects.GetRange(first, objects.Count - first))
				{
					if (o && o.transform.parent == null) Refresh(o);
				}
				if (op != null) op.isDone = true;
			});
		}

		internal static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
		internal static string SceneName(int index) { return index < scenes.Count ? scenes[index].Key : string.Empty; }

		internal static void Register(GameObject o) { objects.Add(o); }

		internal static List<Object> Find(Type t)
		{
			var found = new List<Object>();
			foreach (GameObject o in objects.ToArray())
			{
				if (!o || !o.activeInHierarchy) continue;
				if (t.IsInstanceOfType(o)) found.Add(o);
				foreach (Component c in o.components) if (t.IsInstanceOfType(c) && c) found.Add(c);
			}
			return found;
		}

		static List<MonoBehaviour> Live()
		{
			var live = new List<MonoBehaviour>();
			foreach (GameObject o in objects.ToArray())
			{
				if (!o) continue;
				foreach (Component c in o.components) if (c is MonoBehaviour && ((MonoBehaviour)c).live) live.Add((MonoBehaviour)c);
			}
			return live;
		}

		/// <summary>Brings the scripts of o and its children in line with their active and enabled state: Awake once
		/// the object is active, then OnEnable or OnDisable; an inactive object's coroutines stop.</summary>
		internal static void Refresh(GameObject o)
		{
			if (suspended > 0 || !o) return;
			bool active = o.activeInHierarchy;
			foreach (Component c in o.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || !o.components.Contains(b)) continue;
				if (active && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
				if (!b || !o) return;
				bool shouldLive = o.activeInHierarchy && b.enabled;
				if (shouldLive && !b.live) { b.live = true; Call(b, "OnEnable"); }
				else if (!shouldLive && b.live)
				{
					b.live = false;
					if (!o.activeInHierarchy) coroutines.ForEach(co => { if (co.owner == b) co.done = true; });
					Call(b, "OnDisable");
				}
			}
			foreach (Transform child in o.transform.children.ToArray()) Refresh(child.gameObject);
		}

		internal static void DestroyLater(Object o) { if (o && !toDestroy.Contains(o)) toDestroy.Add(o); }

		internal static void DestroyNow(Object o)
		{
			if (!o) return;
			GameObject go = o as GameObject;
			if (go != null)
			{
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				Kill(new List<GameObject> { go }, true);
			}
			else
			{
				Component c = (Component)o;
				Finish(new List<Component> { c }, true);
				c.gameObject.components.Remove(c);
			}
		}

		/// <summary>Destroys the objects with their children: every OnDisable first, then every OnDestroy, as an unload does.</summary>
		static void Kill(List<GameObject> roots, bool callbacks)
		{
			var all = new List<GameObject>();
			for (int i = 0; i < roots.Count; i++) Tree(roots[i].transform, all);
			var components = new List<Component>();
			foreach (GameObject go in all) components.AddRange(go.components);
			Finish(components, callbacks);
			foreach (GameObject go in all)
			{
				go.destroyed = true;
				objects.Remove(go);
			}
		}

		static void Tree(Transform t, List<GameObject> all)
		{
			all.Add(t.gameObject);
			foreach (Transform child in t.children) Tree(child, all);
		}

		static void Finish(List<Component> components, bool callbacks)
		{
			foreach (Component c in components)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && callbacks && b.live) { b.live = false; Call(b, "OnDisable"); }
			}
			foreach (Component c in components)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && callbacks && b.awoken) Call(b, "OnDestroy");
			}
			foreach (Component c in components)
			{
				coroutines.ForEach(co => { if (co.owner == c) co.done = true; });
				c.destroyed = true;
			}
		}

		/// <summary>Calls the method of that name (public or not) if the script has one.</summary>
		internal static bool Call(MonoBehaviour b, string name, params object[] args)
		{
			string key = b.GetType().FullName + "." + name;
			MethodInfo m;
			if (!methods.TryGetValue(key, out m))
			{
				for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (mi.Name == name && mi.GetParameters().Length == args.Length) { m = mi; break; }
					}
				}
				methods[key] = m;
			}
			if (m == null) return false;
			// An exception from a script method is rethrown with its own stack trace and leaves
			// Engine.Frame, skipping the rest of the frame; Unity instead logs it and carries on
			// with the other scripts.
			try
			{
				object r = m.Invoke(b, args);
				// Any engine call, Invoke or SendMessage whose method returns an IEnumerator
				// starts it as a coroutine here, while Unity does so only for Start and a few
				// messages such as the collision ones.
				if (r is IEnumerator && b.gameObject.activeInHierarchy) Start(b, (IEnumerator)r);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
			return true;
		}

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			if (!co.routine.MoveNext())
			{
				co.done = true;
				coroutines.Remove(co);
				return;
			}
			co.wait = co.routine.Current;
			co.frame = frameCount;
			WaitForSeconds w = co.wait as WaitForSeconds;
			if (w != null) co.until = Time.time + w.seconds;
			IEnumerator nested = co.wait as IEnumerator;
			if (nested != null) co.wait = Start(co.owner, nested);
		}

		static bool Ready(Coroutine co)
		{
			object w = co.wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.time >= co.until;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone && frameCount > co.frame;
			return frameCount > co.frame;
		}

		static void Resume()
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) { coroutines.Remove(co); continue; }
				if (Ready(co)) Step(co);
			}
		}
	}

	public static class Time
	{
		/// <summary>
		/// Time moves only by the deltaTime that the host passes to Engine.Frame, never by the real
		/// clock, unlike Unity.
		/// </summary>
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float timeSinceLevelLoad { get; internal set; }
	}
}
