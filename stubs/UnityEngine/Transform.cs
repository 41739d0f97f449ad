// Stand-in for the Unity engine's Transform and RectTransform, written for this project. A child's
// world pose is its parent's translation, rotation and scale applied to its local pose. The Euler
// angles last set are kept beside the rotation, so they read back exactly, in [0, 360).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Stores a local pose and a parent link, and works out world position, rotation and scale by
	/// walking up the parent chain on each read, with nothing cached. SetParentRaw keeps both
	/// sides' child lists in step. SetParent also re-derives local values to hold the world pose,
	/// then asks Host to activate or deactivate the moved tree if its hierarchy state changed.
	/// ReplaceWith hands the pose, parent slot, children and first component slot to a
	/// RectTransform.
	/// </summary>
	public class Transform : Component
	{
		Vector3 m_LocalPosition;
		Quaternion m_LocalRotation = Quaternion.identity;
		Vector3 m_LocalEuler;
		Vector3 m_LocalScale = Vector3.one;
		Transform m_Parent;
		internal List<Transform> children = new List<Transform>();

		internal Transform() { }

		public Vector3 localPosition
		{
			get { return m_LocalPosition; }
			set { m_LocalPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_LocalRotation; }
			set { m_LocalRotation = value; m_LocalEuler = value.ToEuler(); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_LocalEuler; }
			set
			{
				m_LocalEuler = new Vector3(Quaternion.NormalizeAngle(value.x), Quaternion.NormalizeAngle(value.y), Quaternion.NormalizeAngle(value.z));
				m_LocalRotation = Quaternion.Euler(value.x, value.y, value.z);
			}
		}

		public Vector3 localScale
		{
			get { return m_LocalScale; }
			set { m_LocalScale = value; }
		}

		public Transform parent => m_Parent;

		public Vector3 position
		{
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
		}

		/// <summary>Under parents without rotation these are the local angles as set; otherwise they are derived from the rotation.</summary>
		public Vector3 eulerAngles
		{
			get { return ParentTurned() ? rotation.ToEuler() : m_LocalEuler; }
			set
			{
				if (ParentTurned()) localRotation = Quaternion.Inverse(m_Parent.rotation) * Quaternion.Euler(value.x, value.y, value.z);
				else localEulerAngles = value;
			}
		}

		bool ParentTurned() => m_Parent != null && !Quaternion.Same(m_Parent.rotation, Quaternion.identity);

		public Vector3 up => rotation * Vector3.up;

		Vector3 LossyScale() => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.LossyScale(), m_LocalScale);

		Vector3 TransformPoint(Vector3 p)
		{
			Vector3 w = m_LocalRotation * Vector3.Scale(m_LocalScale, p) + m_LocalPosition;
			return m_Parent == null ? w : m_Parent.TransformPoint(w);
		}

		Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(m_LocalRotation) * ((m_Parent == null ? p : m_Parent.InverseTransformPoint(p)) - m_LocalPosition);
			return new Vector3(Div(l.x, m_LocalScale.x), Div(l.y, m_LocalScale.y), Div(l.z, m_LocalScale.z));
		}

		static float Div(float a, float b) => b == 0f ? 0f : a / b;

		public void LookAt(Vector3 worldPosition)
		{
			Vector3 dir = worldPosition - position;
			if (dir != Vector3.zero) rotation = Quaternion.LookRotation(dir, Vector3.up);
		}

		public void SetParent(Transform p) { SetParent(p, true); }

		/// <summary>Moves this transform under p (last child); with worldPositionStays the world pose is kept.</summary>
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == m_Parent) return;
			bool wasActive = gameObject.activeInHierarchy;
			Vector3 wp = position, ws = LossyScale();
			Quaternion wr = rotation, oldPr = m_Parent == null ? Quaternion.identity : m_Parent.rotation;
			Vector3 oldPs = m_Parent == null ? Vector3.one : m_Parent.LossyScale();
			SetParentRaw(p);
			if (worldPositionStays)
			{
				Quaternion newPr = p == null ? Quaternion.identity : p.rotation;
				Vector3 newPs = p == null ? Vector3.one : p.LossyScale();
				if (!Quaternion.Same(oldPr, newPr)) localRotation = Quaternion.Inverse(newPr) * wr;
				if (oldPs != newPs) m_LocalScale = new Vector3(Div(ws.x, newPs.x), Div(ws.y, newPs.y), Div(ws.z, newPs.z));
				position = wp;
			}
			if (wasActive != gameObject.activeInHierarchy)
			{
				if (wasActive) Host.DeactivateTree(gameObject);
				else Host.ActivateTree(gameObject);
			}
		}

		internal void SetParentRaw(Transform p)
		{
			m_Parent?.children.Remove(this);
			m_Parent = p;
			p?.children.Add(this);
		}

		public int childCount => children.Count;

		/// <summary>
		/// In this stub, an index out of range throws the list's ArgumentOutOfRangeException,
		/// whereas Unity throws its own exception for a child out of bounds.
		/// </summary>
		public Transform GetChild(int index) => children[index];

		internal virtual void CopyPoseTo(Transform t)
		{
			t.m_LocalPosition = m_LocalPosition;
			t.m_LocalRotation = m_LocalRotation;
			t.m_LocalEuler = m_LocalEuler;
			t.m_LocalScale = m_LocalScale;
		}

		/// <summary>Puts t in this transform's place (AddComponent&lt;RectTransform&gt; on a plain object).</summary>
		internal void ReplaceWith(Transform t)
		{
			t.gameObject = gameObject;
			CopyPoseTo(t);
			t.m_Parent = m_Parent;
			if (m_Parent != null) m_Parent.children[m_Parent.children.IndexOf(this)] = t;
			t.children = children;
			foreach (Transform c in children) c.m_Parent = t;
			children = new List<Transform>();
			gameObject.components[0] = t;
			destroyed = true;
		}
	}

	public sealed class RectTransform : Transform
	{
		Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		Vector2 m_SizeDelta = new Vector2(100f, 100f);
		Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin { get { return m_AnchorMin; } set { m_AnchorMin = value; } }
		public Vector2 anchorMax { get { return m_AnchorMax; } set { m_AnchorMax = value; } }
		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }

		/// <summary>The local x and y: the anchors are taken to sit on the parent's pivot.</summary>
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}

		/// <summary>Lower-left corner relative to the anchors; setting it moves that corner only.</summary>
		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMin;
				m_SizeDelta -= offset;
				anchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		/// <summary>Upper-right corner relative to the anchors; setting it moves that corner only.</summary>
		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
			set
			{
				Vector2 offset = value - offsetMax;
				m_SizeDelta += offset;
				anchoredPosition += Vector2.Scale(offset, m_Pivot);
			}
		}

		internal override void CopyPoseTo(Transform t)
		{
			base.CopyPoseTo(t);
			if (t is RectTransform r)
			{
				r.m_AnchorMin = m_AnchorMin;
				r.m_AnchorMax = m_AnchorMax;
				r.m_SizeDelta = m_SizeDelta;
				r.m_Pivot = m_Pivot;
			}
		}
	}
}
