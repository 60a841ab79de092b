using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The event's bugs. A premium burst (bought with gems in PremiumBurstSpawnPopup) releases
/// burstSpawnCount bugs over burstSpawnDuration seconds; each crosses the field from the bottom
/// towards the top in bugFlyTime seconds and is caught by a tap near it, which collects event
/// currency (the EventCurrencyCollected mission objective) and, while the monthly event runs, jade
/// exp of the monthly level (MonthlyLevelManager). The burst ends once every bug of it has
/// been caught or has flown off; OnPremiumSpawnBegin and OnPremiumSpawnEnded frame it.
/// </summary>
public class EventBugManager : MonoSingleton<EventBugManager>
{
    public int burstSpawnCount = 30;
    public float burstSpawnDuration = 10f;
    public float bugFlyTime = 4f;
    public int currencyPerBug = 1;
    public int jadeExpPerBug = 10;
    /// <summary>A tap this close to a bug catches it.</summary>
    public float bugTapRadius = 80f;
    /// <summary>The bug's look; a bare object when unset.</summary>
    public GameObject eventBugPrefab;
    public Transform bugsContainer;
    /// <summary>Bugs start along the bottom edge of this area and fly to its top edge.</summary>
    public Vector3 flightAreaCenter = new Vector3(0f, 0f, 0f);
    public Vector2 flightAreaSize = new Vector2(700f, 1400f);

    private readonly List<GameObject> activeBugs = new List<GameObject>();
    private int spawnedCount;
    private float burstElapsed;
    private InputManager subscribedInputManager;

    public event Action OnPremiumSpawnBegin;
    public event Action OnPremiumSpawnEnded;

    public bool IsPremiumSpawning { get; private set; }

    /// <summary>Starts a premium burst of bugs; does nothing while one is running.</summary>
    public void BurstSpawnBug()
    {
        if (IsPremiumSpawning)
        {
            return;
        }
        IsPremiumSpawning = true;
        spawnedCount = 0;
        burstElapsed = 0f;
        if (subscribedInputManager == null)
        {
            subscribedInputManager = MonoSingleton<InputManager>.Instance;
            subscribedInputManager.OnTap += TapHandler;
        }
        if (OnPremiumSpawnBegin != null)
        {
            OnPremiumSpawnBegin();
        }
    }

    private void Update()
    {
        if (!IsPremiumSpawning || MonoSingleton<GameManager>.Instance.CurrentGameState == GameManager.GameState.Paused)
        {
            return;
        }
        burstElapsed += Time.deltaTime;
        int due = burstSpawnDuration <= 0f ? burstSpawnCount : Mathf.Min(burstSpawnCount, Mathf.CeilToInt(burstSpawnCount * burstElapsed / burstSpawnDuration));
        while (spawnedCount < due)
        {
            SpawnBug();
        }
        if (spawnedCount >= burstSpawnCount && activeBugs.Count == 0)
        {
            EndBurst();
        }
    }

    private void SpawnBug()
    {
        spawnedCount++;
        GameObject bug = eventBugPrefab != null ? Instantiate(eventBugPrefab, bugsContainer) : new GameObject("EventBug");
        if (eventBugPrefab == null && bugsContainer != null)
        {
            bug.transform.SetParent(bugsContainer, false);
        }
        float x = flightAreaCenter.x + UnityEngine.Random.Range(-0.5f, 0.5f) * flightAreaSize.x;
        float bottom = flightAreaCenter.y - flightAreaSize.y * 0.5f;
        float top = flightAreaCenter.y + flightAreaSize.y * 0.5f;
        float endX = Mathf.Clamp(x + UnityEngine.Random.Range(-0.25f, 0.25f) * flightAreaSize.x, flightAreaCenter.x - flightAreaSize.x * 0.5f, flightAreaCenter.x + flightAreaSize.x * 0.5f);
        bug.transform.position = new Vector3(x, bottom, flightAreaCenter.z);
        bug.SetActive(true);
        activeBugs.Add(bug);
        // A bug that reaches the top has flown off uncaught.
        bug.transform.DOMove(new Vector3(endX, top, flightAreaCenter.z), bugFlyTime).SetEase(Ease.Linear).OnComplete(() => RemoveBug(bug));
    }

    /// <summary>A tap catches the nearest bug within bugTapRadius.</summary>
    private void TapHandler(Vector3 tapPosition)
    {
        GameObject nearest = null;
        float nearestDistance = bugTapRadius * bugTapRadius;
        foreach (GameObject bug in activeBugs)
        {
            Vector3 offset = bug.transform.position - tapPosition;
            offset.z = 0f;
            if (offset.sqrMagnitude <= nearestDistance)
            {
                nearestDistance = offset.sqrMagnitude;
                nearest = bug;
            }
        }
        if (nearest == null)
        {
            return;
        }
        MonoSingleton<MissionManager>.Instance.UpdateObjective(MissionManager.Objective.EventCurrencyCollected, currencyPerBug);
        if (MonoSingleton<EventsManager>.Instance.CheckIsEventActive("MONTHLY"))
        {
            MonoSingleton<MonthlyLevelManager>.Instance.AddExp(jadeExpPerBug);
        }
        RemoveBug(nearest);
    }

    private void RemoveBug(GameObject bug)
    {
        if (!activeBugs.Remove(bug))
        {
            return;
        }
        if (bug != null)
        {
            bug.transform.DOKill();
            Destroy(bug);
        }
    }

    private void EndBurst()
    {
        IsPremiumSpawning = false;
        if (subscribedInputManager != null)
        {
            subscribedInputManager.OnTap -= TapHandler;
            subscribedInputManager = null;
        }
        if (OnPremiumSpawnEnded != null)
        {
            OnPremiumSpawnEnded();
        }
    }
}
