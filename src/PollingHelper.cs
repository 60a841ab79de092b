using System;
using UnityEngine;

/// <summary>
/// Fires shared interval events for UI and managers that poll: every second and every five
/// minutes of real time.
/// </summary>
public class PollingHelper : MonoSingleton<PollingHelper>
{
    private const float ONE_SECOND = 1f;
    private const float FIVE_MINUTES = 300f;

    public event Action OnOneSecondInterval;
    public event Action OnFiveMinuteInterval;

    private float oneSecondElapsed;
    private float fiveMinuteElapsed;

    private void Update()
    {
        float delta = Time.unscaledDeltaTime;
        oneSecondElapsed += delta;
        fiveMinuteElapsed += delta;

        // A long frame fires each interval once and keeps the remainder.
        if (oneSecondElapsed >= ONE_SECOND)
        {
            oneSecondElapsed %= ONE_SECOND;
            if (OnOneSecondInterval != null)
            {
                OnOneSecondInterval();
            }
        }

        if (fiveMinuteElapsed >= FIVE_MINUTES)
        {
            fiveMinuteElapsed %= FIVE_MINUTES;
            if (OnFiveMinuteInterval != null)
            {
                OnFiveMinuteInterval();
            }
        }
    }
}
