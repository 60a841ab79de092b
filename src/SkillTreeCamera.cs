using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

/// <summary>
/// Attached to camera
/// </summary>
public class SkillTreeCamera : MonoBehaviour {
	private const float ZOOM_DURATION = 0.5f;

	[Header("Inertia")]
	public float inertia = 0.1f;
	public float inertiaDecay = 0.9f;
	public float inertiaStartThreshold = 0.1f;
	public bool isPinchZoomEnabled = true;
	public Camera targetCamera;
	public List<tk2dUICamera> raycastCameras;
	private bool isScrollEnabled = true;
	private Transform cameraTransform;
	private bool isTouchDown;
	private int touchId = -1;
	private Vector2 previousTouchPosition;
	private float moveSensitivity = 1f;
	private float cameraLimitMinX;
	private float cameraLimitMaxX;
	private float cameraLimitMinY;
	private float cameraLimitMaxY;
	private Vector2 inertiaDirection = Vector2.zero;
	private float inertiaSpeed;

	#region Events
	public event Action OnZoomIn;
	public event Action OnZoomOut;
	public event Action<float> OnZoomAdjusted;
	#endregion

	#region Double Tap
	private int touchCount;
	private Vector2 previousTouchDownPosition = Vector2.zero;
	private Vector2 touchStartPosition = Vector2.zero;
	private float doubleTapThreshold;
	private float lastTouchDownTime = -99;
	private float doubleTapTimeThreshold = 0.3f; // If a new finger is pressed within this time of the previous press, then it is a 'double tap'
	#endregion

	#region Pinching
	private bool isPinching = false;
	private float previousPinchDistance;
	#endregion

	#region Bounds
	[Header("Bounds")]
	public bool checkBounds;
	public float worldLeftBound;
	public float worldRightBound;
	public float worldTopBound;
	public float worldBottomBound;
	#endregion

	#region Zoom
	[Header("Zoom")]
	public float zoomedInOrthographicSize;
	public float zoomedOutOrthographicSize;
	public float pinchZoomSpeed;

	private bool isZoomedIn = true;
	private bool isSnapping = false;
	#endregion

	#region Raycasting
	private Ray ray;
	private RaycastHit hit;
	#endregion

	#region Monobehaviour functions

	/// <summary>
	/// Awake function: Used to initialize any variables or game state before the game starts
	/// </summary>
	private void Awake() {
		// Awake runs before Start, so targetCamera must be assigned in the inspector or this
		// throws and no camera values are set.
		cameraTransform = targetCamera.transform;

		// Sorts the UI cameras by depth, highest first, so RaycastCheck tests the front-most
		// camera before the ones behind it.
		raycastCameras.Sort((a, b) => b.GetComponent<Camera>().depth.CompareTo(a.GetComponent<Camera>().depth));
		RecalculateCameraValues ();

		// Calculate double tap threshold
		if (Screen.dpi > 0) {
			// Compared against a squared pixel distance, so this allows a second tap within about
			// 0.45 inch of the first (sqrt of 0.2). At 300 dpi that is 18000, roughly 134 pixels.
			doubleTapThreshold = Screen.dpi * Screen.dpi * 0.2f;
		} else {
			// Fallback when the platform reports no dpi: a 10 pixel radius, since it is compared
			// as a squared distance.
			doubleTapThreshold = 100f;
		}
	}

	/// <summary>
	/// Start function: Used for initialization, but guaranteed to run after all Awakes. Coroutines can be run by calling StartCoroutine
	/// </summary>
	private void Start() {
		// Starts at the world origin, keeping the camera's own z so the orthographic view does not
		// move in depth.
		ZoomIn (new Vector3(0, 0, cameraTransform.position.z), ZOOM_DURATION);
	}

	/// <summary>
	/// Update function: Called once per frame right before the game is drawn
	/// </summary>
	private void Update() {
		// Handle scrolling
		if (Input.touchCount == 1) {
			// A pinch that drops to one finger ends here, snapping to the nearest zoom level
			// before the remaining finger is read as a drag.
			if (isPinching) {
				SnapZoom ();
				isPinching = false;
			}

			Touch touch = Input.touches [0];
			Vector2 touchPosition = touch.position;
			if (touch.phase == TouchPhase.Began) {
				if (RaycastCheck (touchPosition)) {
					touchId = touch.fingerId;
					previousTouchPosition = touchPosition;
					touchStartPosition = touchPosition;
					inertiaDirection = Vector2.zero;
					inertiaSpeed = 0f;

					// touchCount tracks taps in the double-tap gesture, not fingers on screen. 0
					// means no pending tap, 1 means one tap is waiting for a second.
					if (touchCount == 0) {
						// Remember when this new finger first touched down, and update the count
						previousTouchDownPosition = touchPosition;
						touchCount = 1;

						lastTouchDownTime = Time.time;
					} else if (touchCount == 1) { // Fingers must be same position as before to count as a double tap
						// Only use tap gestures if not dragging the map
						bool isDoubleTap = false;

						// Both the time window and the distance must pass. Otherwise this press
						// becomes the first tap of a new gesture.
						if (lastTouchDownTime + doubleTapTimeThreshold >= Time.time) {
							if ((touchPosition - previousTouchDownPosition).sqrMagnitude <= doubleTapThreshold) {
								isDoubleTap = true;

								// Finished this tap gesture, so reset everything
								touchCount = 0;
							}
						}

						if (isDoubleTap == true) {
							ToggleZoom (touchPosition);
						} else {
							previousTouchDownPosition = touchPosition;
							touchCount = 1;

							lastTouchDownTime = Time.time;
						}
					}
				}
			}
		
			if (touch.phase == TouchPhase.Moved) {
				if (isScrollEnabled && touch.fingerId == touchId) {
					// The drag is inverted so the content follows the finger. moveSensitivity
					// turns pixels into world units at the current zoom.
					Vector2 touchPositionDelta = (previousTouchPosition - touchPosition) * moveSensitivity;
					Vector3 clampedPosition = cameraTransform.position;
					clampedPosition += new Vector3 (touchPositionDelta.x, touchPositionDelta.y, 0);
					
					// When the camera is already outside the limits, as right after zooming out,
					// this only blocks movement further out and never snaps it back. This lets a
					// drag bring it back in gradually.
					if (checkBounds) {
						if (clampedPosition.x < cameraLimitMinX) {
							if (cameraTransform.position.x > cameraLimitMinX) {
								clampedPosition.x = cameraLimitMinX;
							} else if (clampedPosition.x < cameraTransform.position.x) {
								clampedPosition.x = cameraTransform.position.x;
							}
						} else if (clampedPosition.x > cameraLimitMaxX) {
							if (cameraTransform.position.x < cameraLimitMaxX) {
								clampedPosition.x = cameraLimitMaxX;
							} else if (clampedPosition.x > cameraTransform.position.x) {
								clampedPosition.x = cameraTransform.position.x;
							}
						}

						if (clampedPosition.y < cameraLimitMinY) {
							if (cameraTransform.position.y > cameraLimitMinY) {
								clampedPosition.y = cameraLimitMinY;
							} else if (clampedPosition.y < cameraTransform.position.y) {
								clampedPosition.y = cameraTransform.position.y;
							}
						} else if (clampedPosition.y > cameraLimitMaxY) {
							if (cameraTransform.position.y < cameraLimitMaxY) {
								clampedPosition.y = cameraLimitMaxY;
							} else if (clampedPosition.y > cameraTransform.position.y) {
								clampedPosition.y = cameraTransform.position.y;
							}
						}
					}

					cameraTransform.position = clampedPosition;
					previousTouchPosition = touchPosition;
				}
			} else if (touch.phase == TouchPhase.Ended) {
				if (touch.fingerId == touchId) {
					// Only the last frame's movement is used, so inertia follows the finger's
					// final speed rather than the whole drag.
					inertiaDirection = previousTouchPosition - touchPosition;
					
					float inertiaDeceleration = inertiaDirection.magnitude;
					
					// If a new touch was not entered within the double-tap threshold, then the tap gesture failed.
					if (touchCount == 1) {
						if ((touchPosition - previousTouchDownPosition).sqrMagnitude > doubleTapThreshold) {
							touchCount = 0;
						}
					}
					
					// If a certain distance has been reached, then start
					// dragging the map slowly (inertia mode, for that nice polish)
					if ((touchStartPosition - touchPosition).sqrMagnitude > inertiaStartThreshold * inertiaStartThreshold * Screen.dpi * Screen.dpi) {
						// Scaling by orthographicSize keeps the glide speed consistent in world
						// terms at any zoom level.
						inertiaSpeed = inertiaDeceleration * inertia * targetCamera.orthographicSize;
						inertiaDirection.Normalize ();
					} else {
						inertiaDirection = Vector2.zero;
						inertiaSpeed = 0;
					}
					
					touchId = -1;
				}
			}
		}
		// Handle pinching and zoom
		else if (Input.touchCount == 2 && isPinchZoomEnabled) {
			// A second finger cancels any drag and any pending double tap.
			touchId = -1;
			touchCount = 0;

			Touch firstTouch = Input.touches[0];
			Touch secondTouch = Input.touches[1];

			float pinchDistance = (firstTouch.position - secondTouch.position).magnitude;
			// The first pinch frame only records the distance. Zooming on it would compare against
			// a stale previousPinchDistance.
			if (isPinching == false) {
				isPinching = true;
				isScrollEnabled = false;
			} else {
				float pinchDeltaDistance = pinchDistance - previousPinchDistance;
				// Spreading the fingers apart (positive delta) lowers orthographicSize, which
				// zooms in.
				float newOrthographic = targetCamera.orthographicSize - pinchDeltaDistance * pinchZoomSpeed;
				targetCamera.orthographicSize = Mathf.Clamp (newOrthographic, zoomedInOrthographicSize, zoomedOutOrthographicSize);

				RecalculateCameraValues ();
			}

			previousPinchDistance = pinchDistance;
		} else {
			// Otherwise unregister touch
			touchId = -1;
			if (isPinching) {
				SnapZoom ();
				isPinching = false;
			}
		}
	}

	private void FixedUpdate() {
		if (isScrollEnabled == true) {
			// Handle inertia
			if (inertiaSpeed > 0.01f) {
				// Runs in FixedUpdate, so the decay is per physics step. With 0.9 the speed falls
				// to about a third after 10 steps.
				Vector2 translateDirection = inertiaDirection * inertiaSpeed * Time.fixedDeltaTime;
				Vector3 cameraPosition = cameraTransform.position;
				cameraPosition += new Vector3(translateDirection.x, translateDirection.y, 0);

				if (checkBounds) {
					if (cameraPosition.x < cameraLimitMinX) {
						if (cameraTransform.position.x > cameraLimitMinX) {
							cameraPosition.x = cameraLimitMinX;
						}
						else if (cameraPosition.x < cameraTransform.position.x) {
							cameraPosition.x = cameraTransform.position.x;
						}
					} else if (cameraPosition.x > cameraLimitMaxX) {
						if (cameraTransform.position.x < cameraLimitMaxX) {
							cameraPosition.x = cameraLimitMaxX;
						}
						else if (cameraPosition.x > cameraTransform.position.x) {
							cameraPosition.x = cameraTransform.position.x;
						}
					}

					if (cameraPosition.y < cameraLimitMinY) {
						if (cameraTransform.position.y > cameraLimitMinY) {
							cameraPosition.y = cameraLimitMinY;
						}
						else if (cameraPosition.y < cameraTransform.position.y) {
							cameraPosition.y = cameraTransform.position.y;
						}
					} else if (cameraPosition.y > cameraLimitMaxY) {
						if (cameraTransform.position.y < cameraLimitMaxY) {
							cameraPosition.y = cameraLimitMaxY;
						}
						else if (cameraPosition.y > cameraTransform.position.y) {
							cameraPosition.y = cameraTransform.position.y;
						}
					}
				}

				cameraTransform.position = cameraPosition;

				inertiaSpeed *= inertiaDecay;
			} else {
				inertiaSpeed = 0;
			}
		}
	}
	#endregion

	/// <summary>
	/// Zooms the camera in if it is zoomed out, and vice versa. Adjusts isScrollEnabled toggle.
	/// </summary>
	/// <param name="tapPosition">Tap position.</param>
	private void ToggleZoom(Vector2 tapPosition) {
		// The zoom below replaces any running snap tween, whose completion callback will not run.
		isSnapping = false;
		if (isZoomedIn == true) {
			ZoomOut (cameraTransform.position, ZOOM_DURATION);
		} else {
			// Tap position is the center of the zoom
			Vector3 tapWorldPos = targetCamera.ScreenToWorldPoint(new Vector3(tapPosition.x, tapPosition.y, 0));
			// ScreenToWorldPoint gives the near plane depth, so the z is put back to keep the
			// camera's depth unchanged.
			tapWorldPos.z = cameraTransform.position.z;
			ZoomIn(tapWorldPos, ZOOM_DURATION);
		}
	}

	/// <summary>
	/// Zooms the camera in.
	/// </summary>
	/// <param name="zoomPosition">Zoom position.</param>
	/// <param name="zoomDuration">Zoom duration.</param>
	private void ZoomIn(Vector3 zoomPosition, float zoomDuration, TweenCallback onCompleteCallback = null) {
		// Do tween
		isScrollEnabled = true;
		isZoomedIn = true;

		cameraTransform.DOMove (zoomPosition, zoomDuration).SetEase(Ease.InOutSine);
		DoCameraZoom (zoomedInOrthographicSize, zoomDuration, onCompleteCallback);

		if (OnZoomIn != null) {
			OnZoomIn ();
		}
	}

	/// <summary>
	/// Zooms the camera out.
	/// </summary>
	/// <param name="zoomPosition">Zoom position.</param>
	/// <param name="zoomDuration">Zoom duration.</param>
	private void ZoomOut(Vector3 zoomPosition, float zoomDuration, TweenCallback onCompleteCallback = null) {
		// Do tween
		isScrollEnabled = false;
		isZoomedIn = false;

		// Overwrites the argument, so zooming out always centres on the world origin whatever
		// position is passed in.
		zoomPosition = new Vector3 (0, 0, cameraTransform.position.z);

		cameraTransform.DOMove (zoomPosition, zoomDuration).SetEase(Ease.InOutSine);
		DoCameraZoom (zoomedOutOrthographicSize, zoomDuration, onCompleteCallback);

		if (OnZoomOut != null) {
			OnZoomOut ();
		}
	}

	private void SnapZoom() {
		// Stops a second snap from starting while the first one's tween is still running. The flag
		// is cleared by the completion callback, or when a double tap zoom replaces the snap.
		if (isSnapping)
			return;

		isSnapping = true;
		float ratio = Mathf.InverseLerp (zoomedInOrthographicSize, zoomedOutOrthographicSize, targetCamera.orthographicSize);
		bool snapIn;

		if (isZoomedIn) {
			// Thresholds are asymmetric: from zoomed in, pinching just over 10% toward zoomed out
			// flips the state, and from zoomed out, dropping under 90% flips it back.
			if (ratio > 0.1f) {
				snapIn = false;
			} else {
				snapIn = true;
			}
		}
		// Currently zoomed out
		else {
			if (ratio < 0.9f) {
				snapIn = true;
			} else {
				snapIn = false;
			}
		}

		if (snapIn) {
			// The duration scales with the distance left to travel. For example, ratio 0.2 gives
			// 0.1 s to snap in, and 0.4 s to snap out.
			ZoomIn (cameraTransform.position, ZOOM_DURATION * ratio, ()=>{ isSnapping = false; });
		} else {
			ZoomOut (cameraTransform.position, ZOOM_DURATION * (1 - ratio), ()=>{ isSnapping = false; });
		}
	}

	/// <summary>
	/// Does the camera zoom.
	/// </summary>
	/// <param name="targetOrthographicSize">Target orthographic size.</param>
	/// <param name="duration">Duration.</param>
	private void DoCameraZoom(float targetOrthographicSize, float duration, TweenCallback completedCallback = null) {
		// Killing by the camera id cancels a zoom still in progress, so two size tweens never
		// fight. The previous zoom's completion callback is dropped with it.
		DOTween.Kill (targetCamera);

		DOTween.To(()=> { return targetCamera.orthographicSize; }, x => { targetCamera.orthographicSize = x; }, targetOrthographicSize, duration).SetEase(Ease.InOutSine).SetId(targetCamera).OnUpdate(RecalculateCameraValues).OnComplete(completedCallback);
	}

	/// <summary>
	/// Recalculates variables related to camera bounds and movement
	/// </summary>
	private void RecalculateCameraValues() {
		// Converts screen pixels to world units. The orthographic view height is 2 × size, so for
		// size 5 on 1000 pixels this is 0.01 per pixel.
		moveSensitivity = targetCamera.orthographicSize * 2 / Screen.height;

		// Limits are only refreshed while scrolling is enabled, so during a zoom out they keep
		// their zoomed-in values.
		if (isScrollEnabled == true && checkBounds == true) {
			// Calculate bounds
			Vector3 camPos1 = targetCamera.ViewportToWorldPoint (Vector3.zero);
			Vector3 camPos2 = targetCamera.ViewportToWorldPoint (new Vector3 (1, 1, 0));

			float width = camPos2.x - camPos1.x;
			float height = camPos2.y - camPos1.y;
			// Keeps the view's edge inside the world bounds. If the view is wider than the bounds,
			// min ends up above max.
			cameraLimitMinX = worldLeftBound + width / 2f;
			cameraLimitMaxX = worldRightBound - width / 2f;
			cameraLimitMinY = worldBottomBound + height / 2f;
			cameraLimitMaxY = worldTopBound - height / 2f;

			// Adjust current camera position
			Vector3 currPos = cameraTransform.position;
			if (currPos.x < cameraLimitMinX) {
				if (cameraTransform.position.x > cameraLimitMinX) {
					currPos.x = cameraLimitMinX;
				}
				else if (currPos.x < cameraTransform.position.x) {
					currPos.x = cameraTransform.position.x;
				}
			} else if (currPos.x > cameraLimitMaxX) {
				if (cameraTransform.position.x < cameraLimitMaxX) {
					currPos.x = cameraLimitMaxX;
				}
				else if (currPos.x > cameraTransform.position.x) {
					currPos.x = cameraTransform.position.x;
				}	
			}

			if (currPos.y < cameraLimitMinY) {
				if (cameraTransform.position.y > cameraLimitMinY) {
					currPos.y = cameraLimitMinY;
				}
				else if (currPos.y < cameraTransform.position.y) {
					currPos.y = cameraTransform.position.y;
				}
			} else if (currPos.y > cameraLimitMaxY) {
				if (cameraTransform.position.y < cameraLimitMaxY) {
					currPos.y = cameraLimitMaxY;
				}
				else if (currPos.y > cameraTransform.position.y) {
					currPos.y = cameraTransform.position.y;
				}
			}

			cameraTransform.position = currPos;
		}

		// Reports 0 when fully zoomed in and 1 when fully zoomed out, clamped by InverseLerp.
		float ratio = Mathf.InverseLerp (zoomedInOrthographicSize, zoomedOutOrthographicSize, targetCamera.orthographicSize);
		if (OnZoomAdjusted != null) {
			OnZoomAdjusted (ratio);
		}
	}

	/// <summary>
	/// Raycast against the touch origin to check for collisions with other uiCameras
	/// </summary>
	/// <returns>True if there are no uiCameras or other collisions, false if a uiCamera hits a collider that is not tagged Blocker</returns>
	/// <param name="screenPos">Screen position.</param>
	private bool RaycastCheck(Vector2 screenPos) {
		int count = raycastCameras.Count;
		for (int i = 0; i < count; i++) {
			tk2dUICamera uiCamera = raycastCameras[i];
			if (uiCamera.RaycastType == tk2dUICamera.tk2dRaycastType.Physics3D) {
				ray = uiCamera.HostCamera.ScreenPointToRay(screenPos);
				if (Physics.Raycast(ray, out hit, uiCamera.HostCamera.farClipPlane - uiCamera.HostCamera.nearClipPlane, uiCamera.FilteredMask)) {
					// Colliders tagged Blocker do not block the drag. Any other UI hit stops the
					// touch from starting a drag or a tap here.
					if (hit.collider.tag != "Blocker") {
						return false;
					}
				}
			} else if (uiCamera.RaycastType == tk2dUICamera.tk2dRaycastType.Physics2D) {
				Collider2D hitCollider = Physics2D.OverlapPoint(uiCamera.HostCamera.ScreenToWorldPoint(screenPos), uiCamera.FilteredMask);
				if (hitCollider != null) {
					if (hitCollider.tag != "Blocker") {
						return false;
					}
				}
			}
		}
		
		return true;
	}

	#region Editor Functions
	private void OnDrawGizmosSelected() {
		if(checkBounds == true) {
			Vector3 top_left = new Vector3(worldLeftBound, worldTopBound, 0);
			Vector3 top_right = new Vector3(worldRightBound, worldTopBound, 0);
			Vector3 bottom_left = new Vector3(worldLeftBound, worldBottomBound, 0);
			Vector3 bottom_right = new Vector3(worldRightBound, worldBottomBound, 0);
			
			Gizmos.color = Color.yellow;
			Gizmos.DrawLine (top_left, top_right);
			Gizmos.DrawLine (top_right, bottom_right);
			Gizmos.DrawLine (bottom_right, bottom_left);
			Gizmos.DrawLine (bottom_left, top_left);
		}
	}
	#endregion
}
