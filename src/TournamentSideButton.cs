/*
 * A side button that shows the tournament state with one of three sprites and an availability
 * effect. The SetStatus methods set the state from outside, but a once-per-second poll also moves
 * the button to Ended by itself and updates its alert icon.
 */
using UnityEngine;

public class TournamentSideButton : SpriteButton 
{
    public tk2dBaseSprite sprite;

    public tk2dSpriteData availableSpriteData;

    public tk2dSpriteData inProgressSpriteData;

    public tk2dSpriteData endedSpriteData;

    public GameObject availableEffectObject;

    public AlertIcon alertIcon;

    #region Mono
    protected override void Start()
    {
        base.Start();

        // The poll starts with Start, after base setup, and it lets the button switch to Ended
        // without an outside call.
        MonoSingleton<PollingHelper>.Instance.OnOneSecondInterval += PollingHelperOneSecondIntervalHandler;
    }

    private void PollingHelperOneSecondIntervalHandler()
    {
        //If server time is sync, a tournament room is known, its end time is set and the tournament has ended
        if(MonoSingleton<TimeManager>.Instance.IsServerTimeSync && MonoSingleton<TournamentManager>.Instance.HasTournamentRoomId && MonoSingleton<TournamentManager>.Instance.HasValueForTournamentEndTime && MonoSingleton<TournamentManager>.Instance.HasTournamentEnded)
        {
            SetStatusEnded();
        }
        // The alert follows the manager's showAlert flag only while server time is synced and the
        // tournament can be joined.
        if(MonoSingleton<TimeManager>.Instance.IsServerTimeSync && MonoSingleton<TournamentManager>.Instance.IsTournamentAvailableForJoin) {
            alertIcon.SetActive(MonoSingleton<TournamentManager>.Instance.showAlert);
        }
    }
    #endregion

    public void SetStatusAvailable()
    {
        sprite.SetSprite(availableSpriteData);
        availableEffectObject.SetActiveWithCheck(true);
    }

    public void SetStatusInProgress()
    {
        sprite.SetSprite(inProgressSpriteData);
        availableEffectObject.SetActiveWithCheck(false);
    }

    public void SetStatusEnded()
    {
        sprite.SetSprite(endedSpriteData);
        availableEffectObject.SetActiveWithCheck(false);

        alertIcon.SetActive(MonoSingleton<TournamentManager>.Instance.showAlert);
    }

    /// <summary>
    /// Uses the available sprite without the effect, so it looks like Available minus the
    /// highlight.
    /// </summary>
    public void SetStatusNotAvailable()
    {
        sprite.SetSprite(availableSpriteData);
        availableEffectObject.SetActiveWithCheck(false);
    }
}
