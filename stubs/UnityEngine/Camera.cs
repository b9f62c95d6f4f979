// Stand-in for the Unity engine (UnityEngine): Camera, with Unity's projection math (view space
// looks down -z; screen pixels from the bottom left; Screen gives the size). Nothing is drawn.
// A scene's camera (made on a blank placeholder) is orthographic: the game's map, UI and Live2D
// code takes every camera of its scenes so (MapCamera, L2dModelController).
using System;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		float m_aspect = -1f;

		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		/// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Player.AllActive())
				{
					if (go.tag != "MainCamera") continue;
					foreach (Component c in go.m_components)
					{
						Camera cam = c as Camera;
						if ((object)cam != null && cam.enabled && !cam.m_destroyed) return cam;
					}
				}
				return null;
			}
		}

		/// Unity 4's old name of main.
		public static Camera mainCamera { get { return main; } }

		public float aspect
		{
			get { return m_aspect > 0f ? m_aspect : (float)Screen.width / Screen.height; }
			set { m_aspect = value; }
		}

		public Matrix4x4 worldToCameraMatrix
		{
			get { return CameraToWorld().inverse; }
		}

		Matrix4x4 CameraToWorld()
		{
			Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
			Matrix4x4 flip = Matrix4x4.identity;
			flip.m22 = -1f;
			return m * flip;
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				Matrix4x4 p = new Matrix4x4();
				float n = nearClipPlane, f = farClipPlane;
				if (orthographic)
				{
					p.m00 = 1f / (orthographicSize * aspect);
					p.m11 = 1f / orthographicSize;
					p.m22 = -2f / (f - n);
					p.m23 = -(f + n) / (f - n);
					p.m33 = 1f;
				}
				else
				{
					float c = 1f / (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
					p.m00 = c / aspect;
					p.m11 = c;
					p.m22 = (f + n) / (n - f);
					p.m23 = 2f * f * n / (n - f);
					p.m32 = -1f;
				}
				return p;
			}
		}

		/// Screen point (pixels) of a world point; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint3x4(position);
			float nx, ny;
			if (orthographic)
			{
				nx = v.x / (orthographicSize * aspect);
				ny = v.y / orthographicSize;
			}
			else
			{
				float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
				float d = -v.z == 0f ? 1E-06f : -v.z;
				nx = v.x / (d * t * aspect);
				ny = v.y / (d * t);
			}
			return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, -v.z);
		}

		/// World point at a screen point (pixels), z world units in front of the camera.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float nx = position.x / Screen.width * 2f - 1f;
			float ny = position.y / Screen.height * 2f - 1f;
			float d = position.z;
			Vector3 v;
			if (orthographic) v = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, -d);
			else
			{
				float t = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
				v = new Vector3(nx * t * aspect * d, ny * t * d, -d);
			}
			return CameraToWorld().MultiplyPoint3x4(v);
		}

		/// The ray from the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, dir);
		}

		internal override void FillPlaceholder() { orthographic = true; }

		internal override void CopyFrom(Component src, Clone map)
		{
			Camera c = (Camera)src;
			m_aspect = c.m_aspect;
			orthographic = c.orthographic;
			orthographicSize = c.orthographicSize;
			fieldOfView = c.fieldOfView;
			nearClipPlane = c.nearClipPlane;
			farClipPlane = c.farClipPlane;
		}
	}
}
