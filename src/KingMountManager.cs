/*
 * Manages the single KingMount object and exposes its ownership, visibility, skill timing and save
 * state to the rest of the game. Load registers save data under "KingMount" and subscribes to
 * event loaded and updated notifications. Each notification compares the "MONTHLY" event id with
 * the saved one, resets the skill cooldown when it changed or when there is no such event, and
 * then calls CheckMount. CheckMount grants the eligibility stat or withdraws it and starts a
 * retreat. Pause, UI or game state switches and tween sequences are forwarded to kingMount, and
 * most are skipped when the mount isn't owned.
 */
using System;
using System.Collections;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

public class KingMountManager : MonoSingleton<KingMountManager>, ISaveGameDataHandler
{
    public KingMount kingMount;
    
    private const int REQSKILLPOINTS = 0;
    /// <summary>
    /// The 1900 UTC value marks "never activated", and ResetAttackSkillCooldown writes the same
    /// value back.
    /// </summary>
    public DateTime lastActivatedDateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// The monthly event id seen last; it is compared in CheckEventHandler and persisted.
    /// </summary>
    private string savedEventId;
    private bool _hasKingMount = false;
    /// <summary>
    /// Setting true runs kingMount.Init first; setting false only clears the flag and leaves the
    /// object visible. LoadSaveGameData writes the field directly and skips Init.
    /// </summary>
    public bool HasKingMount
    {
        get { return _hasKingMount; }
        set
        {
            if (value) 
            { 
                kingMount.Init();
            }

            _hasKingMount = value;
        }
    }
    
    public Transform KingMountTransform { get { return kingMount.transform; } }
    public bool IsKingMountActive { 
        get { return kingMount.gameObject.activeSelf; }
        set 
        {
            if (value) { 
                kingMount.Init();
            }
            
            kingMount.gameObject.SetActiveWithCheck(value); 
        }
    }

    /// <summary>
    /// One shared instance is added and removed, so RemoveStat targets exactly the stat AddStat put
    /// in.
    /// </summary>
    Stat kingMountEligibleStat = new Stat(Stat.Type.KingMountCreature, 1);


    public float TimeWhenSkillReady { get { return kingMount.GetTimeRemainingUntilSkillReady(); } }
    public float SkillCooldown { get { return kingMount.CurrentCooldown; } }
    public float SkillDuration { get { return kingMount.CurrentDuration; } }
    public float SkillDamageMultiplier { get { return kingMount.CurrentDamageMultiplier; } }
    public float SkillLaserCount {get {return kingMount.CurrentLaserCount;}}
    public bool IsAttacking {get { return kingMount.IsAttacking;}}
    public string DPSText {  get { return kingMount.GetDPSText(); } }
    public bool IsPaused { get { return kingMount.isPaused; } }

    public void InstantPause(){
        if(!MonoSingleton<KingMountManager>.Instance.IsPaused)
            kingMount.Pause();
    }

    public IEnumerator Pause(){
        return PauseRoutine();
    }
    public IEnumerator Resume(){
       return ResumeRoutine();
    }

    public void InstantResume(){
        if(MonoSingleton<KingMountManager>.Instance.IsPaused)
            kingMount.Resume();
    }

    Coroutine retreatRoutine;
    bool isPlayingRetreatKingMountSequence;

    /// <summary>
    /// Pauses, waits for any running attack to finish, then waits for the move-to-centre tween and
    /// 0.1 s more. It does nothing if already paused.
    /// </summary>
    public IEnumerator PauseRoutine(){
        if(!MonoSingleton<KingMountManager>.Instance.IsPaused){
            kingMount.Pause();
            yield return new WaitUntil(()=> !MonoSingleton<KingMountManager>.Instance.IsAttacking);
            yield return kingMount.MoveToCenterPointStatic().WaitForCompletion();
            yield return new WaitForSeconds(0.1f);
        }
    }
    
    public IEnumerator ResumeRoutine(){
        if(MonoSingleton<KingMountManager>.Instance.IsPaused) {
            // Waits half a second before resuming, and only if currently paused.
            yield return new WaitForSeconds(0.5f);
            kingMount.Resume();
        }
        
    }

    public void Load()
    {
        SaveGameSystem.Instance.RegisterSaveGameData("KingMount",this);
        MonoSingleton<EventsManager>.Instance.OnEventLoaded += CheckEventHandler;
        MonoSingleton<EventsManager>.Instance.OnEventUpdated += CheckEventHandler;
        kingMount.RecalculateStats();
    }

    private void CheckEventHandler()
    {
        // With saved id "A" and current id "B", the cooldown resets and "B" is stored; later
        // updates with "B" do not reset. With no monthly event, every notification resets and the
        // old id is kept.
        if (MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY") != null)
        {
            if (MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY").id != savedEventId)
            {
                ResetOnMonthly();
            }

            savedEventId = MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY").id;
        }

        else if (MonoSingleton<EventsManager>.Instance.GetEventByEventCode("MONTHLY") == null)
        {
            ResetOnMonthly();
        }
        CheckMount();
    }

    private void ResetOnMonthly()
    {
        ResetAttackSkillCooldown();
    }


    public void Init()
    {
        kingMount.InitOnLoad(0f);
    }

    public void ActivateSkill()
    {
        if (!HasKingMount) { return; }
        kingMount.ActivateAttackSkill(false);
    }

    public void UpdateActivatedTime()
    {
        lastActivatedDateTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime;
    }

    public void ResetAttackSkillCooldown()
    {
        lastActivatedDateTime = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        kingMount.ResetCooldown();
    }

    /// <summary>
    /// The mount is eligible only while MONTHLY is active, MONTHLY_GENE is not, and skill points
    /// plus activated skills exceed zero. For example, 0 points and 2 activated skills gives 2,
    /// which counts. Otherwise the stat is removed and a retreat is requested. The return value
    /// reports eligibility.
    /// </summary>
    public bool CheckMount(){
        if(MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY", true) && !MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY_GENE", true)){
            if (MonoSingleton<MonthlySkillManager>.Instance.SkillPoints + MonoSingleton<MonthlySkillManager>.Instance.ActivatedSkillsCount > 0)
            {
                MonoSingleton<GlobalStatSystem>.Instance.AddStat( kingMountEligibleStat);
                return true;
            }
        }
        MonoSingleton<GlobalStatSystem>.Instance.RemoveStat(kingMountEligibleStat);
        RetreatMount();
        return false;
    }


    float GetCurrentCooldown()
    {
        double currTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.Subtract(lastActivatedDateTime).TotalSeconds;
        return Mathf.Clamp(Time.realtimeSinceStartup - Convert.ToSingle(currTime), float.MinValue, float.MaxValue);
    }

    /// <summary>
    /// Subtracts the server-clock seconds since activation from realtimeSinceStartup. For example,
    /// at 100 s since startup with activation 30 s ago, it returns 70. The 1900 value yields a
    /// large negative number.
    /// </summary>
    float CheckCooldown()
    {
        double currTime = MonoSingleton<TimeManager>.Instance.ServerUtcTime.Subtract(lastActivatedDateTime).TotalSeconds;
        return Mathf.Clamp(Time.realtimeSinceStartup - Convert.ToSingle(currTime), float.MinValue, float.MaxValue);
    }

    public void SwitchToUiState(Action onComplete)
    {
        if(!HasKingMount)
            return;
        kingMount.SwitchToUiState(onComplete);
    }
    
    public void SwitchToGameState(Action onComplete)
    {
        if(!HasKingMount)
            return;
        kingMount.SwitchToGameState(onComplete);
    }

    /// <summary>
    /// An empty sequence lets callers append or wait on the result without a null check.
    /// </summary>
    public Sequence SwitchToUiSequence()
    {
        if(!HasKingMount)
            return DOTween.Sequence();
        return kingMount.SwitchToUiSequence();
    }

    public Sequence SwitchToGameSequence()
    {
        if(!HasKingMount)
            return DOTween.Sequence();
        return kingMount.SwitchToGameSequence();
    }

    public Sequence LandSequence()
    {
        if(!HasKingMount)
            return DOTween.Sequence();
        return kingMount.LandSequence();    
    }

    public void ShowMount(bool isVisible)
    {
        if(isVisible)
        {
            kingMount.Init();
        }
        kingMount.gameObject.SetActiveWithCheck(isVisible);
    }
    
    /// <summary>
    /// Starts a retreat only when none is running and the mount is visible, and keeps the coroutine
    /// so UnsummonKingMount can stop it.
    /// </summary>
    public Coroutine RetreatMount()
    {
        if(!isPlayingRetreatKingMountSequence && IsKingMountActive){
            return retreatRoutine = StartCoroutine(RetreatKingMount());
        }
        return null;
    }

    public void ResetKingMount()
    {
        kingMount.Reset();
    }

    public void UnsummonKingMount()
    {
        // A stopped coroutine never reaches its final lines, so the flag is cleared here.
        if(isPlayingRetreatKingMountSequence){
            StopCoroutine(retreatRoutine);
            isPlayingRetreatKingMountSequence = false;
        }
        ResetKingMount();
    }

    public IEnumerator RetreatKingMount()
    {
        isPlayingRetreatKingMountSequence = true;
        // Waits a frame at a time while the mount is in the UI layer, paused, attacking or frozen.
        while(kingMount.CurrentLayerState == KingMount.LayerState.UI || kingMount.isPaused || kingMount.IsAttacking || kingMount.IsFrozen){
            yield return null;
        }
        
        ResetKingMount();
        
        // Flies 2000 units up relative to its position over one second, then hides.
        yield return kingMount.transform.DOMoveY(2000,1).SetRelative().WaitForCompletion();
        IsKingMountActive = false;
        isPlayingRetreatKingMountSequence = false;
    }
    
    public Sequence DissolveMountSequence(float duration, float delay=0f)
    {
        Sequence sequence = DOTween.Sequence();
        if (delay > 0f)
        {
            sequence.AppendInterval(delay);
        }
        sequence.Append(kingMount.DissolveSequence(duration));
        return sequence;
    }

    public void ToggleKingCrabVisible(bool isVisible){
        kingMount.ToggleKingCrabVisible(isVisible);
    }
    public void ToggleMountLightningPoints(bool isVisible){
        kingMount.ToggleLightningPoints(isVisible);
    }
    
    public Sequence ShellSequence(bool isOpen){
        return kingMount.ShellSequence(isOpen);
    }

    public string GetSaveGameData()
    {
        KingMountManagerSaveData dataObj = new KingMountManagerSaveData()
        {
            EventId = savedEventId,
            LastActivateSkill = lastActivatedDateTime,
            KingMount = _hasKingMount
        };
        
        return JsonConvert.SerializeObject(dataObj);
        
    }

    public void LoadSaveGameData(int versionNumber, string dataString)
    {
        KingMountManagerSaveData dataObj = JsonConvert.DeserializeObject<KingMountManagerSaveData>(dataString);
        // Data is applied only if it parsed, its version exceeds 43 and it has an event id;
        // otherwise all fields keep their current values.
        if (dataObj != null && versionNumber > 43 && dataObj.EventId != null)
        {
            savedEventId = dataObj.EventId;
            lastActivatedDateTime = dataObj.LastActivateSkill;
            _hasKingMount = dataObj.KingMount;
            // The restored activation time becomes a startup-relative timer that seeds kingMount's
            // cooldown.
            float currTimer = CheckCooldown();
            kingMount.InitOnLoad(currTimer);
        }
    }

    
}
