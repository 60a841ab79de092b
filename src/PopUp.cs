/*
 * Base for pop-ups: it shows and hides its GameObject, tracks whether it is opened, closed or sent
 * to the back, plays show and hide sounds and raises shown and hidden events. Init is guarded by
 * isInit so it runs once, whether it is triggered by Awake, by Start or lazily by ShowPopUp and
 * HidePopUp. Subclasses extend Init and add their own wiring only when the base call returns true.
 * ShowPopUp calls PrepareBeforeShowPopUp before activating the object, and that is where
 * subclasses fill in their content.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class PopUp : MonoBehaviour {
    public enum State {
        Closed      = 0,
        Opened      = 1,
        SentToBack  = 2,
    }

    public SpriteButton          closeButton;
    public tk2dUIItem            blackOverlayUiItem;
    public bool                  isCancellable           = true;
    public bool                  closeWhenClickOutside   = true;

    public bool                  canMinimize;
    public bool                  willMinimizeBelow;

    /// <summary>
    /// When set, PrepareBeforeShowPopUp disables the buttons, and ShowPopUp re-enables them after
    /// delayDuration seconds through Invoke.
    /// </summary>
    public bool                  delayButtonsEnabling;
    public float                 delayDuration           = 0.5f;

    protected GameObject     thisGameObject;
    protected bool               isInit;

    protected State              currentState;

    public event Action<PopUp> OnPopUpShown;
    public event Action<PopUp> OnPopUpHidden;

    protected virtual void Awake() {
        if (!isInit) {
            Init();
        }
    }

    protected virtual void Start() {
        if (!isInit) {
            Init();
        }
    }

    public virtual bool Init() {
        if (!isInit) {
            thisGameObject = gameObject;

            if (closeButton != null) {
                closeButton.OnClick += CloseButtonClickHandler;
            }

            if (blackOverlayUiItem != null) {
                blackOverlayUiItem.OnClick += OverlayClickHandler;
            }

            isInit = true;
            return true;
        }

        return false;
    }

    protected virtual void OverlayClickHandler() {
        if (closeWhenClickOutside) {
            HidePopUp();
        }
    }

    protected virtual void CloseButtonClickHandler() {
        HidePopUp();
    }

    public virtual void HidePopUp(bool isSilent = false) {
        // Unity doesn't run Awake on an object that has never been active, so this call makes sure
        // the cached GameObject is set before use.
        if (!isInit) {
            Init();
        }

        thisGameObject.SetActive(false);
        currentState = State.Closed;

        if (!isSilent && MonoSingleton<AudioManager>.isInstanceReady) {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POPUP_HIDE, false, 1.0f);
        }

        if (OnPopUpHidden != null) {
            OnPopUpHidden(this);
        }
    }

    public virtual void ShowPopUpWithEffect(bool isSilent = false) {
    }

    public virtual void ShowPopUp(bool isSilent = false) {
        if (!isInit) {
            Init();
        }

        PrepareBeforeShowPopUp();

        thisGameObject.SetActive(true);
        currentState = State.Opened;

        if (!isSilent && MonoSingleton<AudioManager>.isInstanceReady) {
            MonoSingleton<AudioManager>.Instance.PlaySoundEffect(Audio.POPUP_SHOW, false, 1.0f);
        }

        if (delayButtonsEnabling) {
            // Invoke looks the method up by its name string, so EnableButtons must keep that name
            // for the delayed enabling to run.
            Invoke("EnableButtons", delayDuration);
        }

        if (OnPopUpShown != null) {
            OnPopUpShown(this);
        }
    }

    public void ExternalOnPopUpShown() {
        if (OnPopUpShown != null) {
            OnPopUpShown(this);
        }
    }

    /// <summary>
    /// Unlike HidePopUp, no sound plays and no hidden event fires; BringToFront reopens only
    /// pop-ups in this state, so it never revives a closed one.
    /// </summary>
    public virtual void SendToBack() {
        thisGameObject.SetActive(false);
        currentState = State.SentToBack;
    }

    public virtual void BringToFront() {
        if (currentState == State.SentToBack) {
            thisGameObject.SetActive(true);
            currentState = State.Opened;
        }
    }

    /// <summary>
    /// This goes through the close button handler, so a subclass that overrides that handler
    /// changes cancelling as well.
    /// </summary>
    public virtual void CancelPopUp() {
        CloseButtonClickHandler();
    }

    protected virtual void PrepareBeforeShowPopUp() {
        if (delayButtonsEnabling) {
            DisableButtons();
        }
    }

    public virtual void EnableButtons() {
        if (closeButton != null) {
            closeButton.IsEnabled = true;
        }
    }

    public virtual void DisableButtons() {
        if (closeButton != null) {
            closeButton.IsEnabled = false;
        }
    }

    /// <summary>
    /// For coroutines: the condition is checked each frame, and a pop-up sent to the back does not
    /// count as closed.
    /// </summary>
    public CustomYieldInstruction WaitUntilStateClosed() {
        return new WaitUntil(() => currentState == State.Closed);
    }
}
