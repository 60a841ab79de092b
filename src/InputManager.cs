/*
 * Turns touches into tap events. In normal mode, each touch that begins is first tested against
 * the UI layer, and a UI hit swallows it. Otherwise it is raycast onto tapCollider, and the hit
 * point goes to OnTap subscribers and the click statistic. In auto-tap mode, holding a finger
 * fires taps at fixed autoTapCooldown steps at the first touch's position, and an effect follows
 * the finger. Pause state comes from GameManager events, which Start subscribes to, so GameManager
 * must exist by then.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
public class InputManager : MonoSingleton<InputManager>
{
    public Camera mainCamera;
    public Camera uiCamera;
    public LayerMask uiLayer;
    public Collider tapCollider;
   
    public event Action<Vector3> OnTap;

    public bool IsAutoTapEnabled { get; set; }
    /// <summary>
    /// Seconds between auto taps; 0.02 gives up to 50 taps per second of game time.
    /// </summary>
    public float autoTapCooldown = 0.02f; 
    /// <summary>
    /// Game time of the last auto tap. It advances in cooldown steps, so slow frames catch up on
    /// the taps they missed.
    /// </summary>
    float previousAutoTapTime;
    /// <summary>
    /// Set while a hold has started the auto-tap effect and timing, and cleared on release or when
    /// auto-tap mode is off.
    /// </summary>
    bool isAutoTapStarted;
    bool isPaused = false;
    
    protected override void init(){
        base.init();
        IsAutoTapEnabled = false;
    }
    void Start(){
        MonoSingleton<GameManager>.Instance.OnGamePaused += GameManagerGamePausedHandler;
        MonoSingleton<GameManager>.Instance.OnGameResumed += GameManagerGameResumedHandler;
    }
    
    void GameManagerGameResumedHandler(){
        isPaused = false;
    }
    
    void GameManagerGamePausedHandler(){
        isPaused = true;
    }
    
    void Update(){
        // Touches that begin during a pause are dropped, not queued.
        if(isPaused) return;
        if(!IsAutoTapEnabled)
        {
            if(isAutoTapStarted)
            {
                isAutoTapStarted = false;
            }
            if(Input.touchCount > 0){
                for (int i = 0; i < Input.touches.Length; i++){
                    Touch touch = Input.touches[i];
                    // Only the Began phase counts, so a held finger taps once while each new
                    // finger taps separately.
                    if(touch.phase == TouchPhase.Began){
                        CheckTap(new Vector3(touch.position.x, touch.position.y, 0));
                    }    
                }
            }
        }
        else
        {
            if(Input.touchCount == 1){
                if(Input.touches[0].phase == TouchPhase.Began)
                {
                    MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.TapperCrab);
                    // Rebases an idle timer so the loop below fires once now instead of catching
                    // up. For example, with cooldown 0.02, previous 5.0 and now 10.0, previous
                    // becomes 9.98 and one tap brings it to 10.0.
                    if(previousAutoTapTime + autoTapCooldown <= Time.time){
                        previousAutoTapTime = Time.time - autoTapCooldown;
                    }
                    isAutoTapStarted = true;
                }   
                else if(Input.touches[0].phase == TouchPhase.Ended)
                {
                    MonoSingleton<EffectsManager>.Instance.StopEffect(EffectsManager.Effects.TapperCrab);
                    isAutoTapStarted = false;
                }
            }
            if(Input.touchCount > 0){
                Vector2 position = Input.touches[0].position;
                Vector3 touchSpawnPoint = mainCamera.ScreenToWorldPoint(new Vector3(position.x,position.y,0));
                // The point is flattened onto the collider's depth, so effect and taps sit in its
                // plane.
                touchSpawnPoint.z = tapCollider.transform.position.z;
                MonoSingleton<EffectsManager>.Instance.GetSceneEffect(EffectsManager.Effects.TapperCrab).transform.position = touchSpawnPoint;
            }
            if(previousAutoTapTime + autoTapCooldown <= Time.time){
                // Taps fire while several fingers are down, or while a single finger has not ended
                // or been cancelled.
                if(Input.touchCount > 1 || (Input.touchCount == 1 && Input.touches[0].phase != TouchPhase.Ended && Input.touches[0].phase != TouchPhase.Canceled))
                {
                    // Starts a hold that the Began branch missed, for example one with several
                    // touches, which that branch skips.
                    if(!isAutoTapStarted)
                    {
                        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.TapperCrab);
                        if(previousAutoTapTime + autoTapCooldown <= Time.time){
                            previousAutoTapTime = Time.time - autoTapCooldown;
                        }
                        isAutoTapStarted = true;
                    }
                    //while loop is used to update for fps drop
                    while(previousAutoTapTime + autoTapCooldown <= Time.time){
                        Vector2 position = Input.touches[0].position;
                        Vector3 touchSpawnPoint = mainCamera.ScreenToWorldPoint(new Vector3(position.x,position.y,0));
                        touchSpawnPoint.z = tapCollider.transform.position.z;
                        Vector3 autoTapAnimSpawnPoint = uiCamera.ScreenToWorldPoint(new Vector3(position.x,position.y,50));
                        MonoSingleton<EffectsManager>.Instance.PlayEffect(EffectsManager.Effects.SpecialPowerUp_AutoTap, autoTapAnimSpawnPoint);
                        MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks, 1);
                        if (OnTap != null)
                        {
                            OnTap(touchSpawnPoint);
                        }
                        // Adding the cooldown, not assigning Time.time, keeps the leftover
                        // fraction and holds the average rate.
                        previousAutoTapTime += autoTapCooldown;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Auto taps never come here, so they skip both the UI block and the collider test.
    /// </summary>
    void CheckTap(Vector3 tapPosition){
        Ray ray = uiCamera.ScreenPointToRay(tapPosition);
        
        // Any UI-layer hit within 1000 units of the UI camera consumes the tap.
        if (Physics.Raycast(ray,1000,uiLayer)) return;

        ray = mainCamera.ScreenPointToRay(tapPosition);
        RaycastHit hit;
        
        // Collider.Raycast tests only tapCollider, so other scene colliders cannot take the tap.
        if (tapCollider.Raycast(ray, out hit, 1000))
        {
            if (hit.collider == tapCollider){
                Vector3 tappedPoint = hit.point;
                MonoSingleton<StatisticsManager>.Instance.UpdateStatistic(StatisticsManager.AllTimeStatisticsType.AccumulatedClicks, 1);
                if (OnTap != null)
                {
                    OnTap(tappedPoint);
                }
            }
        }
    }
  
}
