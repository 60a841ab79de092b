/*
 * Tells whether a set number of seconds has passed since construction, on Unity's scaled or
 * real-time clock.
 */
using UnityEngine;

public class Timeout
{
    private float startTime;
    private float timeout;
    private bool ignoreTimescale;

    public Timeout(float timeout, bool ignoreTimescale = false)
    {
        this.timeout = timeout;
        this.ignoreTimescale = ignoreTimescale;

        if (ignoreTimescale)
        {
            startTime = Time.realtimeSinceStartup;
        }
        else
        {
            // Time.time is scaled by timeScale, so a paused game delays the deadline.
            startTime = Time.time;
        }
    }

    public bool HasReached
    {
        get
        {
            if (ignoreTimescale)
            {
                // For example, a 5 second timeout started at 10 reports reached from 15 on.
                return Time.realtimeSinceStartup >= startTime + this.timeout;
            }
            return Time.time >= startTime + this.timeout;
        }
    }
}
