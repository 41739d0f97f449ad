// Stand-in for the Unity engine's Component, Behaviour and MonoBehaviour (coroutines, Invoke) and
// the yield instructions, written for this project. The lifecycle itself is run by Host.
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }

		public Transform transform => gameObject.transform;

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (this is MonoBehaviour mb) Host.EnabledChanged(mb);
			}
		}

		public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enabledActive;

		/// <summary>Runs the routine to its first yield now; returns null (and runs nothing) on an inactive object, as the engine does.</summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null || destroyed || !gameObject.activeInHierarchy) return null;
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Host.coroutines.Add(c);
			Host.Step(c);
			return c;
		}

		/// <summary>Stops the coroutine started with this very enumerator.</summary>
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (Coroutine c in Host.coroutines.ToArray())
			{
				if (c.owner == this && c.routine == routine) Host.Finish(c);
			}
		}

		/// <summary>Calls the method of that name (any visibility) after delay seconds.</summary>
		public void Invoke(string methodName, float time)
		{
			Host.invokes.Add(new Host.InvokeCall { owner = this, method = methodName, time = Time.time + time, frame = Time.frameCount });
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitingOn;
		internal float resumeTime;
		internal int resumeFrame;
		internal bool done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
