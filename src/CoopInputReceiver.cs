using System;
using UnityEngine;

/// <summary>
/// Reports taps that land on its own collider, read straight from the touch input: the coop field
/// (where a tap sends the player's king crab) and tappable things such as the daily dungeon's
/// lightning bugs. Taps are read with the game camera (or the main camera) while the game is not
/// paused.
/// </summary>
public class CoopInputReceiver : MonoBehaviour
{
    /// <summary>The area taps must land on; this object's own 2D collider when unset.</summary>
    public Collider2D receiverCollider;
    /// <summary>The camera the tap is read through; the game camera when unset.</summary>
    public Camera inputCamera;

    public event Action OnTap;
    /// <summary>A tap, with the world point it landed on.</summary>
    public event Action<Vector3> OnTapPosition;

    private void Awake()
    {
        if (receiverCollider == null)
        {
            receiverCollider = GetComponent<Collider2D>();
        }
    }

    private void Update()
    {
        if (MonoSingleton<GameManager>.isInstanceReady && MonoSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.Paused)
        {
            return;
        }
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch touch = Input.GetTouch(i);
            if (touch.phase == TouchPhase.Began)
            {
                CheckTap(new Vector3(touch.position.x, touch.position.y, 0f));
            }
        }
    }

    /// <summary>Handles a tap at a screen position; true when it landed on the receiver.</summary>
    public bool CheckTap(Vector3 screenPosition)
    {
        Camera camera = GetCamera();
        if (camera == null || receiverCollider == null)
        {
            return false;
        }
        Vector3 worldPoint = camera.ScreenToWorldPoint(screenPosition);
        worldPoint.z = transform.position.z;
        if (!receiverCollider.OverlapPoint(worldPoint))
        {
            return false;
        }
        if (OnTap != null)
        {
            OnTap();
        }
        if (OnTapPosition != null)
        {
            OnTapPosition(worldPoint);
        }
        return true;
    }

    private Camera GetCamera()
    {
        if (inputCamera != null)
        {
            return inputCamera;
        }
        if (MonoSingleton<GameManager>.isInstanceReady && MonoSingleton<GameManager>.Instance.gameCamera != null)
        {
            return MonoSingleton<GameManager>.Instance.gameCamera;
        }
        return Camera.main;
    }
}
