// Stand-in for UnityEngine.Camera and CameraClearFlags: the camera's state and its projection;
// nothing is rendered. The view covers the whole screen (Screen.width x Screen.height); the
// projection maps the camera's local space (looking along +z) to the viewport, orthographic or
// perspective, and the rays run back through it.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

		public int cullingMask { get; set; } = -1;

		public int eventMask { get; set; } = -1;

		public float depth { get; set; }

		public RenderTexture targetTexture { get; set; }

		public bool orthographic { get; set; }

		public float orthographicSize { get; set; } = 5f;

		/// <summary>The vertical field of view in degrees of a perspective camera.</summary>
		public float fieldOfView { get; } = 60f;

		public float nearClipPlane { get; set; } = 0.3f;

		public float farClipPlane { get; set; } = 1000f;

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get { return allCameras.FirstOrDefault(c => c.CompareTag("MainCamera")); }
		}

		/// <summary>The enabled cameras of the active objects.</summary>
		public static Camera[] allCameras
		{
			get { return FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray(); }
		}

		/// <summary>Draws nothing: no picture is made.</summary>
		public void Render()
		{
		}

		#region Projection

		float Aspect
		{
			get { return (float)pixelWidth / pixelHeight; }
		}

		/// <summary>Half the height of the view at a distance along the camera's forward.</summary>
		float HalfHeight(float distance)
		{
			return orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * distance;
		}

		/// <summary>A world point in the viewport: x, y from 0 to 1 across the view, z its distance
		/// in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeight(local.z);
			float halfWidth = halfHeight * Aspect;
			return new Vector3((local.x / halfWidth + 1f) * 0.5f, (local.y / halfHeight + 1f) * 0.5f, local.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		/// <summary>The ray from the near plane through a viewport point.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			float halfHeight = HalfHeight(nearClipPlane);
			float halfWidth = halfHeight * Aspect;
			Vector3 onNearPlane = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, nearClipPlane);
			Vector3 origin = transform.position + transform.rotation * onNearPlane;
			Vector3 direction = orthographic ? transform.forward : transform.rotation * onNearPlane;
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
		}

		#endregion
	}

	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		Depth = 3
	}
}
