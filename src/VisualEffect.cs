using System;
using UnityEngine;

/// <summary>
/// Base of the game's effects. PlayEffect keeps the caller's completion and trigger handlers;
/// a subclass raises them through InvokeTriggerEvent (the effect's key moment, e.g. a burst) and
/// InvokeCompleteEvent (the end). Each handler passed to PlayEffect is called at most once per play.
/// </summary>
public class VisualEffect : MonoBehaviour
{
    /// <summary>Raised on every completion, after the handler of the current play.</summary>
    public event Action OnComplete;

    private Action onCompleteHandler;
    private Action onTriggerHandler;

    public void PlayEffect()
    {
        PlayEffect(null, null);
    }

    public virtual void PlayEffect(Action onCompleteHandler, Action onTriggerHandler)
    {
        this.onCompleteHandler = onCompleteHandler;
        this.onTriggerHandler = onTriggerHandler;
    }

    /// <summary>
    /// Stops the effect; the base has nothing running to stop. It raises nothing: an effect that
    /// must report completion on stop calls InvokeCompleteEvent itself.
    /// </summary>
    public virtual void StopEffect()
    {
    }

    protected void InvokeTriggerEvent()
    {
        Action handler = onTriggerHandler;
        onTriggerHandler = null;
        if (handler != null)
        {
            handler();
        }
    }

    protected void InvokeCompleteEvent()
    {
        Action handler = onCompleteHandler;
        onCompleteHandler = null;
        if (handler != null)
        {
            handler();
        }
        if (OnComplete != null)
        {
            OnComplete();
        }
    }
}
