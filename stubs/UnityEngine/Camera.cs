// Stand-in for the Unity engine: Camera, with a plain perspective projection from fieldOfView,
// the transform and the screen (or target texture) size. Nothing is rendered.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Camera()
		{
			fieldOfView = 60f;
			nearClipPlane = 0.3f;
			farClipPlane = 1000f;
			cullingMask = -1;
		}

		public float fieldOfView { get; set; }
		public float nearClipPlane { get; set; }
		public float farClipPlane { get; set; }
		public int cullingMask { get; set; }
		public RenderTexture targetTexture { get; set; }
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; }
		public bool isOrthoGraphic { get; set; }

		/// <summary>
		/// The first enabled camera on an active object tagged "MainCamera", or null.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
				{
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled)
						return cam;
				}
				return null;
			}
		}

		/// <summary>
		/// The camera being rendered; here always Camera.main.
		/// </summary>
		public static Camera current { get { return main; } }

		public void Render()
		{
		}

		/// <summary>
		/// Screen pixels (y up from the bottom) and z = distance along the camera's forward.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Invert(transform.rotation) * (position - transform.position);
			float w = PixelWidth, h = PixelHeight;
			float tan = TanHalfFov;
			if (local.z == 0f)
				return new Vector3(w * 0.5f, h * 0.5f, 0f);
			float ndcX = local.x / (local.z * tan * (w / h));
			float ndcY = local.y / (local.z * tan);
			return new Vector3((ndcX + 1f) * 0.5f * w, (ndcY + 1f) * 0.5f * h, local.z);
		}

		/// <summary>
		/// The inverse of WorldToScreenPoint: position.z is the distance along the camera's forward.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float w = PixelWidth, h = PixelHeight;
			float tan = TanHalfFov;
			float ndcX = position.x / w * 2f - 1f;
			float ndcY = position.y / h * 2f - 1f;
			Vector3 local = new Vector3(ndcX * position.z * tan * (w / h), ndcY * position.z * tan, position.z);
			return transform.position + transform.rotation * local;
		}

		float PixelWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float PixelHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		float TanHalfFov { get { return (float)Math.Tan(fieldOfView * Math.PI / 360.0); } }
	}
}
