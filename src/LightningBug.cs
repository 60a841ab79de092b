/*
 * Wraps a tappable lightning point: it starts hidden and untappable, and it forwards taps from its
 * input receiver as an event carrying itself.
 */
using System;
using UnityEngine;

public class LightningBug : MonoBehaviour
{
    [SerializeField] private GameObject lightningPointObject;

    [SerializeField] private GameObject glowObject;

    [SerializeField] private Collider2D tapCollider;

    [SerializeField] private CoopInputReceiver inputReceiver;

    [SerializeField] private Transform thisTransform;

    public event Action<LightningBug> OnTap;

    public Transform GetTransform()
    {
        return thisTransform;
    }

    private void Awake()
    {
        SetActive(false);
        // Passing this lets one listener handle many bugs.
        inputReceiver.OnTap += InputReceiverTapHandler;
    }

    private void InputReceiverTapHandler()
    {
        OnTap?.Invoke(this);
    }

    /// <summary>
    /// Show and Hide change only the visuals, while SetActive also switches the tap collider.
    /// </summary>
    public void ShowLightning()
    {
        lightningPointObject.SetActiveWithCheck(true);
        glowObject.SetActiveWithCheck(true);
    }

    public void HideLightning()
    {
        lightningPointObject.SetActiveWithCheck(false);
        glowObject.SetActiveWithCheck(false);
    }

    public void SetActive(bool isActive)
    {
        lightningPointObject.SetActiveWithCheck(isActive);
        glowObject.SetActiveWithCheck(isActive);
        tapCollider.enabled = isActive;
    }
}
