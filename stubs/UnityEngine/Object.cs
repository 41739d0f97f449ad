// Stand-in for the Unity engine's base Object (names, engine-style null checks, Destroy,
// Instantiate, FindObjectOfType), written for this project. Instantiate copies a GameObject
// hierarchy the way the engine's serializer does: serialized fields copied, [Serializable] values,
// arrays and lists deep-copied, references into the copied hierarchy pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string m_Name = string.Empty;
		internal bool destroyed;

		public virtual string name
		{
			get { return m_Name; }
			set { m_Name = value; }
		}

		/// <summary>False for null and for destroyed objects, as in the engine.</summary>
		public static implicit operator bool(Object o) => !IsNull(o);

		static bool IsNull(Object o) => o is null || o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().FullName + ")";

		/// <summary>Removes the object at the end of the frame.</summary>
		public static void Destroy(Object obj)
		{
			if (!IsNull(obj) && !Host.destroyQueue.Contains(obj)) Host.destroyQueue.Add(obj);
		}

		public static void DestroyImmediate(Object obj) { Host.DestroyNow(obj); }

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Object o in Host.FindAll(typeof(T))) return (T)o;
			return null;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			var found = Host.FindAll(typeof(T));
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++) result[i] = (T)found[i];
			return result;
		}

		/// <summary>A copy of the object's whole GameObject hierarchy at that world pose; Awake / OnEnable run on it after the copy.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) => Cloner.Clone(original, position, rotation);
	}

	/// <summary>Copies GameObject hierarchies for Object.Instantiate.</summary>
	static class Cloner
	{
		internal static Object Clone(Object original, Vector3 position, Quaternion rotation)
		{
			if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			// Only GameObjects and components can be copied here; Unity's Instantiate also copies
			// other objects, such as ScriptableObject assets.
			if (source == null) throw new NotSupportedException("Instantiate of " + original.GetType().Name);

			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			Host.deferDepth++;
			GameObject copy;
			try
			{
				copy = CopyObjects(source, map);
				copy.name = source.name + "(Clone)";
				copy.transform.position = position;
				copy.transform.rotation = rotation;
				foreach (var pair in map)
				{
					if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
				}
			}
			finally { Host.deferDepth--; }
			Host.EndDefer();
			return map[original];
		}

		static GameObject CopyObjects(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
			dst.activeSelfField = src.activeSelf;
			map[src] = dst;
			map[src.transform] = dst.transform;
			src.transform.CopyPoseTo(dst.transform);
			foreach (Component c in src.components)
			{
				if (c is Transform) continue;
				map[c] = dst.AddComponentRaw(c.GetType());
			}
			for (int i = 0; i < src.transform.childCount; i++)
			{
				GameObject child = CopyObjects(src.transform.GetChild(i).gameObject, map);
				child.transform.SetParentRaw(dst.transform);
			}
			return dst;
		}

		/// <summary>Fields the engine's serializer keeps: public ones and [SerializeField] ones, not static, readonly or [NonSerialized].</summary>
		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute))) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) return false;
			return IsSerializable(f.FieldType);
		}

		static bool IsSerializable(Type t)
		{
			// Fields typed object count as serializable here, but Unity's serializer skips them,
			// so Unity's copy would leave them null.
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(object) || typeof(Object).IsAssignableFrom(t)) return true;
			// Nested collections such as int[][] or List<int[]> pass this recursive test, though
			// Unity's serializer does not store them.
			if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !(t.Namespace ?? "").StartsWith("System");
		}

		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		static void CopyFields(object src, object dst, Type type, Dictionary<Object, Object> map)
		{
			if (!fieldCache.TryGetValue(type, out var fields))
			{
				fieldCache[type] = fields = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (IsSerialized(f)) fields.Add(f);
					}
				}
			}
			foreach (FieldInfo f in fields) f.SetValue(dst, CopyValue(f.GetValue(src), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				// A null field of a [Serializable] class stays null here; Unity's serializer gives
				// such fields a new instance.
				case null: return null;
				case Object o: return map.TryGetValue(o, out Object c) ? c : o;
				case string _: return v;
				case Array a:
					Array arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
					return arr;
				case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					IList l = (IList)Activator.CreateInstance(v.GetType());
					foreach (object item in list) l.Add(CopyValue(item, map));
					return l;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || !IsSerializable(t)) return v;
			object copy = t.IsValueType ? v : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, copy, t, map);
			return copy;
		}
	}
}
