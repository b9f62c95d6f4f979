// Stand-in for the Unity engine (UnityEngine): rays, planes, colliders and Physics.Raycast, which
// tests a ray against the enabled BoxColliders of active objects.
namespace UnityEngine
{
	public struct Ray
	{
		Vector3 m_origin;
		Vector3 m_direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			m_origin = origin;
			m_direction = direction.normalized;
		}

		public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
		public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }

		public Vector3 GetPoint(float distance) { return m_origin + m_direction * distance; }
	}

	public struct Plane
	{
		Vector3 m_normal;
		float m_distance;

		public Plane(Vector3 inNormal, float d)
		{
			m_normal = inNormal.normalized;
			m_distance = d;
		}

		public Plane(Vector3 inNormal, Vector3 inPoint)
		{
			m_normal = inNormal.normalized;
			m_distance = -Vector3.Dot(m_normal, inPoint);
		}

		public Vector3 normal { get { return m_normal; } set { m_normal = value; } }
		public float distance { get { return m_distance; } set { m_distance = value; } }

		public float GetDistanceToPoint(Vector3 inPt) { return Vector3.Dot(m_normal, inPt) + m_distance; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		/// <summary>
		/// The base collider here never reports a hit, unlike Unity, where Physics.Raycast hits
		/// colliders of every shape.
		/// </summary>
		internal virtual bool Raycast(Ray ray, out float distance) { distance = 0f; return false; }

		internal override void CopyFrom(Component src, Clone map)
		{
			enabled = ((Collider)src).enabled;
			isTrigger = ((Collider)src).isTrigger;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		/// Slab test in the collider's local space.
		internal override bool Raycast(Ray ray, out float distance)
		{
			distance = 0f;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 o = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 p = toLocal.MultiplyPoint3x4(ray.origin + ray.direction);
			Vector3 d = p - o;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
				float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
				float ci = i == 0 ? center.x : i == 1 ? center.y : center.z;
				float hi = (i == 0 ? size.x : i == 1 ? size.y : size.z) * 0.5f;
				if (System.Math.Abs(di) < 1E-12f)
				{
					if (oi < ci - hi || oi > ci + hi) return false;
					continue;
				}
				float t1 = (ci - hi - oi) / di, t2 = (ci + hi - oi) / di;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmax < 0f) return false;
			// A ray starting inside the box hits at distance 0 here, whereas Unity's
			// Physics.Raycast does not detect colliders that contain the ray origin.
			distance = tmin > 0f ? tmin : 0f;
			return true;
		}

		internal override void CopyFrom(Component src, Clone map)
		{
			base.CopyFrom(src, map);
			center = ((BoxCollider)src).center;
			size = ((BoxCollider)src).size;
		}
	}

	public struct RaycastHit
	{
		internal Collider m_collider;
		internal float m_distance;
		internal Vector3 m_point;

		public Collider collider { get { return m_collider; } }
		public Transform transform { get { return (object)m_collider == null ? null : m_collider.transform; } }
		public float distance { get { return m_distance; } }
		public Vector3 point { get { return m_point; } }
	}

	public sealed class Physics
	{
		/// The nearest hit of the ray on an enabled, non-trigger BoxCollider of an active object.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (GameObject go in Player.AllActive())
				foreach (Component c in go.m_components)
				{
					Collider col = c as Collider;
					float d;
					// Triggers are always skipped here, while Unity hits them by default
					// (Physics.queriesHitTriggers starts true).
					if ((object)col == null || !col.enabled || col.isTrigger || c.m_destroyed || !col.Raycast(ray, out d)) continue;
					if (found && d >= hitInfo.m_distance) continue;
					found = true;
					hitInfo.m_collider = col;
					hitInfo.m_distance = d;
				}
			if (found) hitInfo.m_point = ray.GetPoint(hitInfo.m_distance);
			return found;
		}
	}
}
