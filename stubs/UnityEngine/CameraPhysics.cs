// Stand-in for the Unity engine (UnityEngine): Camera (orthographic only), Collider, BoxCollider,
// Physics.Raycast, RaycastHit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{

	public class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;

		/// <summary>
		/// Setting aspect has no effect in this stub, and the value always follows Screen.width /
		/// Screen.height; in Unity the setter fixes the camera's aspect ratio until ResetAspect is
		/// called.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } set { } }

		// The enabled camera on an active scene object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.SceneObjects())
				{
					if (go.tag != "MainCamera" || !go.activeInHierarchy) continue;
					Camera c = go.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}

		// Orthographic view: height 2 * orthographicSize about the camera, width by the screen's aspect.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 d = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfH = orthographicSize, halfW = halfH * aspect;
			return new Vector3((d.x / halfW + 1f) * 0.5f * Screen.width, (d.y / halfH + 1f) * 0.5f * Screen.height, d.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfH = orthographicSize, halfW = halfH * aspect;
			Vector3 d = new Vector3((position.x / Screen.width * 2f - 1f) * halfW, (position.y / Screen.height * 2f - 1f) * halfH, position.z);
			return transform.position + transform.rotation * d;
		}
		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.forward);
		}
	}

	public class Collider : Component
	{
		bool m_Enabled = true;
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		internal virtual bool Hit(Ray ray, float maxDistance, out RaycastHit hit) { hit = default(RaycastHit); return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		// The ray is taken into the box's own space, where the box is axis aligned.
		internal override bool Hit(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			Vector3 o = transform.InverseTransformPoint(ray.origin);
			Vector3 d = transform.InverseTransformVector(ray.direction);
			float t;
			if (!new Bounds(center, size).IntersectRaw(o, d, out t)) return false;
			if (t > maxDistance) return false;
			hit.m_Distance = t;
			hit.m_Collider = this;
			return true;
		}
	}

	/// <summary>
	/// This stub's hit carries only distance and collider, while Unity's RaycastHit also reports
	/// the hit point, surface normal and more.
	/// </summary>
	public struct RaycastHit
	{
		internal float m_Distance;
		internal Collider m_Collider;
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Collider collider { get { return m_Collider; } }
	}

	public static class Physics
	{

		// The nearest enabled collider on an active scene object whose layer is in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			RaycastHit[] all = RaycastAll(ray, distance, layerMask);
			hitInfo = all.Length > 0 ? all[0] : default(RaycastHit);
			return all.Length > 0;
		}
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit h;
				if (c.Hit(ray, distance, out h)) hits.Add(h);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}
	}
}
