// Stand-in for Unity's UnityEngine.Camera: settings kept, Camera.main found by tag, a plain perspective projection; nothing drawn.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A camera. Render() draws nothing but sends OnPreRender and OnPostRender to the object's MonoBehaviours;
	/// WorldToScreenPoint and ScreenPointToRay use a pinhole projection from the transform, fieldOfView and pixelRect.
	/// </summary>
	public class Camera : Behaviour
	{
		/// <summary>How many times Render() was called.</summary>
		[NonSerialized] internal int renders;

		/// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.LiveObjects())
				{
					if (!go.isLive || go.tag != "MainCamera")
						continue;
					foreach (Component c in go.components)
					{
						Camera camera = c as Camera;
						if (camera != null && !camera.destroyed && camera.enabled)
							return camera;
					}
				}
				return null;
			}
		}

		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView { get; set; } = 60f;

		public float depth { get; set; }

		/// <summary>The layers the camera draws, as a bit mask (everything by default).</summary>
		public int cullingMask { get; set; } = -1;

		public RenderTexture targetTexture { get; set; }

		/// <summary>The whole screen (Engine.screenWidth by screenHeight), or the whole target texture when there is one.</summary>
		public Rect pixelRect
		{
			get { return new Rect(0f, 0f, PixelWidth, pixelHeight); }
		}

		public int pixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Engine.screenHeight; }
		}

		int PixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Engine.screenWidth; }
		}

		/// <summary>Draws nothing; the object's MonoBehaviours get OnPreRender then OnPostRender.</summary>
		public void Render()
		{
			renders++;
			Messages.Send(gameObject, "OnPreRender", null);
			Messages.Send(gameObject, "OnPostRender", null);
		}

		/// <summary>Screen pixels from the bottom left, with z the distance in front of the camera in world units.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float scale = pixelHeight / 2f / TanHalfFov;
			return new Vector3(PixelWidth / 2f + local.x / local.z * scale, pixelHeight / 2f + local.y / local.z * scale, local.z);
		}

		/// <summary>The ray from the camera's position through the screen point (the inverse of WorldToScreenPoint).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float scale = pixelHeight / 2f / TanHalfFov;
			Vector3 local = new Vector3((position.x - PixelWidth / 2f) / scale, (position.y - pixelHeight / 2f) / scale, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}

		float TanHalfFov
		{
			get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f); }
		}
	}
}
