// Stand-in for the Unity engine (UnityEngine): Transform, the place of a GameObject in the
// hierarchy (parent, children, local and world position/rotation/scale).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space
	{
		World,
		Self
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal readonly List<Transform> m_children = new List<Transform>();
		Vector3 m_localPosition = Vector3.zero;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }

		public Vector3 position
		{
			get { return (object)m_parent == null ? m_localPosition : m_parent.localToWorldMatrix.MultiplyPoint3x4(m_localPosition); }
			set { m_localPosition = (object)m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
		}

		public Quaternion rotation
		{
			get { return (object)m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = (object)m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}

		internal Vector3 lossyScale
		{
			get { return (object)m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
		}

		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 right { get { return rotation * Vector3.right; } }

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_localPosition, m_localRotation, m_localScale);
				return (object)m_parent == null ? local : m_parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

		public Vector3 TransformPoint(Vector3 p) { return localToWorldMatrix.MultiplyPoint3x4(p); }
		internal Vector3 TransformDirection(Vector3 d) { return rotation * d; }
		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		/// Moves by the translation in local axes.
		public void Translate(Vector3 translation) { Translate(translation, Space.Self); }

		/// Moves by the translation in local axes (Space.Self) or world axes (Space.World).
		public void Translate(Vector3 translation, Space relativeTo) { position = position + (relativeTo == Space.World ? translation : TransformDirection(translation)); }

		/// Setting the parent keeps the world position, rotation and scale, as in Unity.
		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		internal void SetParent(Transform p, bool keepWorld)
		{
			if (Object.IsNull(p)) p = null;
			if ((object)p == (object)m_parent) return;
			for (Transform t = p; (object)t != null; t = t.m_parent)
				if ((object)t == this) return;
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool was = m_gameObject.activeInHierarchy;
			if ((object)m_parent != null) m_parent.m_children.Remove(this);
			m_parent = p;
			if ((object)p != null) p.m_children.Add(this);
			if (keepWorld)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = (object)p == null ? Vector3.one : p.lossyScale;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			Player.ActiveChanged(m_gameObject, was);
		}

		static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public int GetChildCount() { return m_children.Count; }

		/// <summary>
		/// Enumeration walks a snapshot of the children here, so reparenting them inside a foreach
		/// still visits each one; Unity walks the live list, where such reparenting skips children.
		/// </summary>
		public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }

		/// The descendant at the path ("a/b/c", each step a direct child by name); null when
		/// missing, except under a placeholder, where the missing steps are made.
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string step in name.Split('/'))
			{
				if (step.Length == 0) continue;
				Transform next = null;
				foreach (Transform c in t.m_children)
					if (c.m_gameObject.name == step && !c.m_destroyed) { next = c; break; }
				if ((object)next == null)
				{
					if (!t.m_gameObject.m_placeholder) return null;
					next = Placeholder.MakeChild(t, step);
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string name) { return Find(name); }

		internal override void CopyFrom(Component src, Clone map)
		{
			Transform s = (Transform)src;
			m_localPosition = s.m_localPosition;
			m_localRotation = s.m_localRotation;
			m_localScale = s.m_localScale;
		}
	}
}
