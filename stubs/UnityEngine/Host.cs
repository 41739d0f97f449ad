// Stand-in for the Unity engine's player loop, written for this project: Host is the host side
// (scenes built by registered builders, frames, pointer events, reset) and runs the lifecycle
// messages (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), coroutines, Invoke
// and the end-of-frame destruction. An exception thrown by a message is printed on stderr and the
// frame goes on, as in the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class Host
	{
		internal sealed class InvokeCall
		{
			public MonoBehaviour owner;
			public string method;
			public float time;
			public int frame;
		}

		static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		static readonly List<GameObject> objects = new List<GameObject>();
		static List<GameObject> pending = new List<GameObject>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		internal static int deferDepth;
		internal static bool pointerDown;
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
		internal static readonly List<(int index, AsyncOperation op)> sceneRequests = new List<(int, AsyncOperation)>();

		/// <summary>Seconds a frame lasts (Time.deltaTime).</summary>
		public static float TimeStep { get; set; } = 1f / 30f;

		/// <summary>What Input.mousePosition returns (screen pixels).</summary>
		public static Vector3 MousePosition { get; set; }

		/// <summary>Fires after a scene's builder returns, before the Awake / OnEnable of its objects.</summary>
		public static event Action<int> SceneBuilt;

		/// <summary>The live GameObjects, in creation order.</summary>
		public static IReadOnlyList<GameObject> Objects => objects.ToArray();

		public static void RegisterScene(int index, Action build) { scenes[index] = build; }

		/// <summary>Runs the scene's builder; Awake and OnEnable of what it made run after SceneBuilt.</summary>
		public static void LoadScene(int index)
		{
			if (!scenes.TryGetValue(index, out Action build)) throw new ArgumentException("Scene " + index + " is not registered.");
			deferDepth++;
			try
			{
				build();
				SceneBuilt?.Invoke(index);
			}
			finally { deferDepth--; }
			EndDefer();
		}

		/// <summary>One frame: time, requested scenes, Start, Update, coroutines, Invoke, LateUpdate, end of frame, destruction.</summary>
		public static void Frame()
		{
			Time.frameCount++;
			Time.deltaTime = TimeStep;
			Time.timeD += TimeStep;

			var requests = sceneRequests.ToArray();
			sceneRequests.Clear();
			foreach (var (index, op) in requests)
			{
				LoadScene(index);
				op.isDone = true;
			}

			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.awoken && !mb.started && mb.enabledActive && !mb.destroyed)
				{
					mb.started = true;
					Call(mb, "Start");
				}
			}
			// FixedUpdate is never sent by this stub, so such methods never run; Unity calls
			// FixedUpdate on its fixed timestep ahead of Update.
			Send("Update");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && Ready(c)) Step(c);
			}
			foreach (InvokeCall call in invokes.ToArray())
			{
				if (call.time > Time.time || call.frame >= Time.frameCount) continue;
				invokes.Remove(call);
				if (!call.owner.destroyed) Call(call.owner, call.method);
			}
			Send("LateUpdate");
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (!c.done && c.waitingOn is WaitForEndOfFrame) Step(c);
			}
			while (destroyQueue.Count > 0)
			{
				var queue = destroyQueue.ToArray();
				destroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
		}

		/// <summary>Runs frames for the given seconds of TimeStep.</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Ceiling(seconds / TimeStep - 1e-4);
			for (int i = 0; i < frames; i++) Frame();
		}

		public static void PointerDown(GameObject target)
		{
			pointerDown = true;
			Deliver<IPointerDownHandler>(target, (h, e) => h.OnPointerDown(e));
		}

		public static void PointerUp(GameObject target)
		{
			pointerDown = false;
			Deliver<IPointerUpHandler>(target, (h, e) => h.OnPointerUp(e));
		}

		public static void Click(GameObject target)
		{
			Deliver<IPointerClickHandler>(target, (h, e) => h.OnPointerClick(e));
		}

		/// <summary>Destroys every object at once (no messages), clears coroutines, Invoke calls, requested scenes and AudioSource.Played, and puts time back to 0.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			objects.Clear();
			pending.Clear();
			deferDepth = 0;
			destroyQueue.Clear();
			foreach (Coroutine c in coroutines) c.done = true;
			coroutines.Clear();
			invokes.Clear();
			sceneRequests.Clear();
			Time.timeD = 0;
			Time.deltaTime = 0f;
			Time.frameCount = 0;
			pointerDown = false;
			MousePosition = Vector3.zero;
			AudioSource.Played.Clear();
		}

		/// <summary>
		/// Pointer events here reach only the target's own components; Unity's event system passes
		/// them up the parent chain to the first object that has a handler for them.
		/// </summary>
		static void Deliver<T>(GameObject target, Action<T, PointerEventData> call)
		{
			if (target == null || !target.activeInHierarchy) return;
			// The event data carries no event system, position or button here, whereas Unity's
			// input module fills these in before calling the handlers.
			var data = new PointerEventData(null);
			foreach (Component c in target.components.ToArray())
			{
				if (c is T handler && !c.destroyed && (!(c is Behaviour b) || b.enabled) && target.activeInHierarchy)
				{
					try { call(handler, data); }
					catch (Exception e) { Log(c, typeof(T).Name, e); }
				}
			}
		}

		// ---- objects and their lifecycle ----

		internal static void Register(GameObject go)
		{
			objects.Add(go);
			if (deferDepth > 0)
			{
				go.pending = true;
				pending.Add(go);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.gameObject;
			if (deferDepth > 0)
			{
				if (!go.pending)
				{
					go.pending = true;
					pending.Add(go);
				}
			}
			else if (!go.pending && go.activeInHierarchy) Activate(c);
		}

		/// <summary>When no builder or Instantiate is running any more: Awake / OnEnable of the objects made meanwhile, in creation order.</summary>
		internal static void EndDefer()
		{
			if (deferDepth > 0) return;
			var list = pending;
			pending = new List<GameObject>();
			foreach (GameObject go in list) go.pending = false;
			foreach (GameObject go in list)
			{
				foreach (Component c in go.components.ToArray())
				{
					if (!go.activeInHierarchy) break;
					Activate(c);
				}
			}
		}

		internal static void ActivateTree(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			if (!go.pending)
			{
				foreach (Component c in go.components.ToArray())
				{
					if (!go.activeInHierarchy) return;
					Activate(c);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf) ActivateTree(child.gameObject);
			}
		}

		static void Activate(Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (mb.destroyed || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabled && !mb.enabledActive)
			{
				mb.enabledActive = true;
				Call(mb, "OnEnable");
			}
		}

		/// <summary>OnDisable and coroutines stopped for the object and its active children.</summary>
		internal static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb)) continue;
				if (mb.enabledActive)
				{
					mb.enabledActive = false;
					Call(mb, "OnDisable");
				}
				StopCoroutines(mb);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
			}
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (mb.destroyed || mb.gameObject.pending) return;
			if (mb.enabled && mb.awoken && !mb.enabledActive && mb.gameObject.activeInHierarchy)
			{
				mb.enabledActive = true;
				Call(mb, "OnEnable");
			}
			else if (!mb.enabled && mb.enabledActive)
			{
				mb.enabledActive = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void DestroyNow(Object o)
		{
			// Destroying a Transform is silently ignored here; Unity refuses it too but logs an
			// error.
			if (o is null || o.destroyed || o is Transform) return;
			if (o is GameObject go)
			{
				if (go.activeInHierarchy) DeactivateTree(go);
				DestroyTree(go);
				go.transform.SetParentRaw(null);
			}
			else if (o is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.enabledActive)
					{
						mb.enabledActive = false;
						Call(mb, "OnDisable");
					}
					Destroyed(mb);
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else o.destroyed = true;
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb) Destroyed(mb);
				c.destroyed = true;
			}
			go.destroyed = true;
			objects.Remove(go);
		}

		static void Destroyed(MonoBehaviour mb)
		{
			StopCoroutines(mb);
			invokes.RemoveAll(i => i.owner == (object)mb);
			if (mb.awoken) Call(mb, "OnDestroy");
			StopCoroutines(mb);
		}

		internal static List<Object> FindAll(Type type)
		{
			var found = new List<Object>();
			foreach (GameObject go in objects)
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.components)
				{
					if (type.IsInstanceOfType(c)) found.Add(c);
				}
			}
			return found;
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (GameObject go in objects)
			{
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour mb) list.Add(mb);
				}
			}
			return list;
		}

		static void Send(string message)
		{
			foreach (MonoBehaviour mb in Behaviours())
			{
				if (mb.started && mb.enabledActive && !mb.destroyed) Call(mb, message);
			}
		}

		/// <summary>Calls the parameterless method of that name, the most derived declaration, at any visibility.</summary>
		static void Call(MonoBehaviour mb, string name)
		{
			var key = (mb.GetType(), name);
			if (!messages.TryGetValue(key, out MethodInfo m))
			{
				for (Type t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				}
				messages[key] = m;
			}
			if (m == null) return;
			// The return value is dropped, so a Start written to return IEnumerator never runs its
			// body here, while Unity runs such a Start as a coroutine.
			try { m.Invoke(mb, null); }
			catch (TargetInvocationException e) { Log(mb, name, e.InnerException); }
		}

		static void Log(Component c, string where, Exception e)
		{
			Console.Error.WriteLine("Exception in " + c.GetType().Name + "." + where + " (" + c.name + "): " + e);
		}

		// ---- coroutines ----

		static bool Ready(Coroutine c)
		{
			switch (c.waitingOn)
			{
				case WaitForEndOfFrame _: return false;
				case Coroutine inner: return inner.done;
				case WaitForSeconds _: return Time.frameCount >= c.resumeFrame && Time.time >= c.resumeTime;
				default: return Time.frameCount >= c.resumeFrame;
			}
		}

		/// <summary>Runs the coroutine to its next yield and records what it waits for.</summary>
		internal static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e)
			{
				Log(c.owner, "coroutine", e);
				more = false;
			}
			if (c.done) return;
			if (!more)
			{
				Finish(c);
				foreach (Coroutine waiting in coroutines.ToArray())
				{
					if (waiting.waitingOn == c && !waiting.done) Step(waiting);
				}
				return;
			}
			object y = c.routine.Current;
			if (y is IEnumerator nested) y = c.owner.StartCoroutine(nested);
			c.waitingOn = y;
			c.resumeFrame = Time.frameCount + 1;
			if (y is WaitForSeconds w) c.resumeTime = Time.time + w.seconds;
		}

		internal static void Finish(Coroutine c)
		{
			c.done = true;
			coroutines.Remove(c);
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines.ToArray())
			{
				if (c.owner == (object)mb) Finish(c);
			}
		}
	}
}
