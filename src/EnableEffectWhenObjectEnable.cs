/*
 * Plays the assigned visual effect each time this object becomes enabled, unless startEffect is
 * cleared.
 */
using UnityEngine;

public class EnableEffectWhenObjectEnable : MonoBehaviour
{
    public VisualEffect visualEffect;
    public bool startEffect = true;

    void OnEnable()
    {
        gameObject.SetActive(true);

        if (visualEffect != null && startEffect)
        {
            visualEffect.PlayEffect();
        }
    }
}
