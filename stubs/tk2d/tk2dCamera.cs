// Stand-in for 2D Toolkit (tk2d): the 2D camera (zoom, screen extents), camera anchors and the UI camera's raycast settings.
using UnityEngine;

/// <summary>
/// Drives the orthographic Camera beside it: ZoomFactor divides the camera's original
/// orthographic size; ScreenExtents is the world rectangle the camera sees.
/// </summary>
public class tk2dCamera : MonoBehaviour
{
	[SerializeField] float zoomFactor = 1f;
	float baseOrthographicSize = -1f;

	Camera HostCamera { get { return GetComponent<Camera>(); } }

	public float ZoomFactor
	{
		get { return zoomFactor; }
		set
		{
			zoomFactor = Mathf.Max(0.0001f, value);
			ApplyZoom();
		}
	}

	/// <summary>World-space rectangle seen by the camera (the screen in pixels when there is no Camera).</summary>
	public Rect ScreenExtents
	{
		get
		{
			Camera cam = HostCamera;
			if (cam == null)
			{
				float w = Screen.width / zoomFactor, h = Screen.height / zoomFactor;
				Vector3 p = transform.position;
				return new Rect(p.x - w / 2f, p.y - h / 2f, w, h);
			}
			ApplyZoom();
			Vector3 min = cam.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
			Vector3 max = cam.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
			return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
		}
	}

	void Awake() { ApplyZoom(); }

	void ApplyZoom()
	{
		Camera cam = HostCamera;
		if (cam == null) { return; }
		if (baseOrthographicSize < 0f) { baseOrthographicSize = cam.orthographicSize; }
		cam.orthographicSize = baseOrthographicSize / zoomFactor;
	}
}

/// <summary>
/// Keeps its transform at a point of a camera's view (AnchorPoint: a corner, an edge's middle or
/// the centre) plus an offset in screen pixels; updated every LateUpdate and on ForceUpdateTransform.
/// </summary>
public class tk2dCameraAnchor : MonoBehaviour
{
	[SerializeField] tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.UpperLeft;
	[SerializeField] Vector2 offset = Vector2.zero;
	[SerializeField] Camera anchorCamera;

	public Vector2 AnchorOffsetPixels { get { return offset; } set { offset = value; } }

	public void ForceUpdateTransform()
	{
		Camera cam = anchorCamera != null ? anchorCamera : Camera.main;
		if (cam == null) { return; }
		Vector2 pivot = tk2dBaseSprite.AnchorPivot(anchor);
		Vector3 z = transform.position;
		Vector3 lowerLeft = cam.ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
		Vector3 upperRight = cam.ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
		Vector3 point = lowerLeft + Vector3.Scale(upperRight - lowerLeft, new Vector3(pivot.x, pivot.y, 0f));
		float unitsPerPixel = Screen.height > 0 ? (upperRight.y - lowerLeft.y) / Screen.height : 1f;
		transform.position = new Vector3(point.x + offset.x * unitsPerPixel, point.y + offset.y * unitsPerPixel, z.z);
	}

	void Start() { ForceUpdateTransform(); }

	void LateUpdate() { ForceUpdateTransform(); }
}

/// <summary>Marks a Camera as one tk2d UI touches are raycast through, with the layers and physics it uses.</summary>
public class tk2dUICamera : MonoBehaviour
{
	public enum tk2dRaycastType { Physics3D, Physics2D }

	[SerializeField] LayerMask raycastLayerMask = -1;
	[SerializeField] tk2dRaycastType raycastType = tk2dRaycastType.Physics3D;

	public tk2dRaycastType RaycastType { get { return raycastType; } set { raycastType = value; } }

	public Camera HostCamera { get { return GetComponent<Camera>(); } }

	/// <summary>Layers hit: the raycast layers that the camera also renders.</summary>
	public int FilteredMask
	{
		get
		{
			Camera cam = HostCamera;
			return cam != null ? raycastLayerMask.value & cam.cullingMask : raycastLayerMask.value;
		}
	}
}
