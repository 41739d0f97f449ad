// Stand-in for the Unity engine's UnityEngine.Events (UnityAction, UnityEvent, UnityEvent<T>),
// written for this project. An event holds persistent calls (what a scene file wires: a target
// object and a method name, called by reflection, copied and remapped by Instantiate) and runtime
// listeners (AddListener); Invoke calls the persistent ones first.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	class PersistentCall
	{
		public Object target;
		public string methodName;
		public object[] arguments;
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

		/// <summary>Wires target.methodName (any visibility) with fixed arguments, as a scene file does.</summary>
		public void AddPersistentListener(Object target, string methodName, params object[] args)
		{
			m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, arguments = args ?? new object[0] });
		}

		/// <summary>Calls each persistent call whose target is alive; with no fixed arguments a method taking one parameter gets eventArgs.</summary>
		protected void InvokePersistent(object[] eventArgs)
		{
			foreach (PersistentCall call in m_PersistentCalls.ToArray())
			{
				if (call.target == null) continue;
				object[] args = call.arguments.Length > 0 ? call.arguments : eventArgs;
				MethodInfo m = Find(call.target.GetType(), call.methodName, args.Length) ?? Find(call.target.GetType(), call.methodName, 0);
				if (m == null) throw new MissingMethodException(call.target.GetType().Name, call.methodName);
				ParameterInfo[] ps = m.GetParameters();
				object[] pass = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					object a = args[i];
					Type pt = ps[i].ParameterType;
					pass[i] = a == null || pt.IsInstanceOfType(a) ? a : pt.IsEnum ? Enum.ToObject(pt, a) : Convert.ChangeType(a, pt, System.Globalization.CultureInfo.InvariantCulture);
				}
				try { m.Invoke(call.target, pass); }
				catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
			}
		}

		static MethodInfo Find(Type type, string name, int parameters)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && m.GetParameters().Length == parameters) return m;
				}
			}
			return null;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> listeners = new List<UnityAction>();

		public void AddListener(UnityAction call) { listeners.Add(call); }
		public void RemoveListener(UnityAction call) { listeners.Remove(call); }
		/// <summary>Removes the runtime listeners; persistent calls stay, as in the engine.</summary>
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke()
		{
			InvokePersistent(new object[0]);
			foreach (UnityAction a in listeners.ToArray()) a();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
		public void RemoveAllListeners() { listeners.Clear(); }

		public void Invoke(T0 arg0)
		{
			InvokePersistent(new object[] { arg0 });
			foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0);
		}
	}
}
