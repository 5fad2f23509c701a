// Stand-in of Unity's Camera: holds its settings and does the screen-to-world maths of a perspective camera; renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera of an active object.
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c.enabled)
					{
						return c;
					}
				}
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c.enabled)
					{
						list.Add(c);
					}
				}
				return list.ToArray();
			}
		}

		public float fov
		{
			get { return fieldOfView; }
			set { fieldOfView = value; }
		}

		public float aspect
		{
			get
			{
				float h = Screen.height * rect.height;
				return h > 0f ? Screen.width * rect.width / h : 1f;
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			float vx = (position.x / Screen.width - rect.x) / rect.width;
			float vy = (position.y / Screen.height - rect.y) / rect.height;
			float t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
			Vector3 local = new Vector3((vx * 2f - 1f) * t * aspect, (vy * 2f - 1f) * t, 1f);
			Vector3 dir = (transform.rotation * local).normalized;
			return new Ray(transform.position + dir * nearClipPlane, dir);
		}
	}
}
