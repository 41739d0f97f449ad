// Stand-in for the Unity engine's GameObject, written for this project: a named, activatable
// holder of components, the first of which is its Transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfField = true;
		/// <summary>Created while the host builds a scene or Instantiate copies: Awake/OnEnable wait for the end of it.</summary>
		internal bool pending;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			Transform t = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
			t.gameObject = this;
			this.components.Add(t);
			Host.Register(this);
			foreach (Type c in components)
			{
				if (c != typeof(Transform) && c != typeof(RectTransform)) AddComponent(c);
			}
		}

		public Transform transform => (Transform)components[0];

		public bool activeSelf => activeSelfField;

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed) return false;
				for (Transform t = transform; t != null; t = t.parent)
				{
					if (!t.gameObject.activeSelfField) return false;
				}
				return true;
			}
		}

		/// <summary>Runs OnEnable / OnDisable (and Awake on first activation) down the part of the hierarchy whose state changes.</summary>
		public void SetActive(bool value)
		{
			if (activeSelfField == value || destroyed) return;
			bool was = activeInHierarchy;
			activeSelfField = value;
			if (was == activeInHierarchy) return;
			if (value) Host.ActivateTree(this);
			else Host.DeactivateTree(this);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		internal Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(transform is RectTransform)) transform.ReplaceWith(new RectTransform());
			if (typeof(Transform).IsAssignableFrom(type)) return transform;
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
			}
			Component c = AddComponentRaw(type);
			Host.ComponentAdded(c);
			return c;
		}

		/// <summary>Creates the component (its field initializers run) without lifecycle calls.</summary>
		internal Component AddComponentRaw(Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in components)
			{
				if (c is T t) list.Add(t);
			}
			return list.ToArray();
		}
	}
}
