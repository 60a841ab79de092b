using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// Creates Timeout objects for polling waits, and runs named one-shot timers that call back
/// once their time has passed. Timers use the real clock, so timeScale does not delay them.
/// </summary>
public class TimeoutHelper : MonoSingleton<TimeoutHelper>
{
    private class NamedTimeout
    {
        public Timeout timeout;
        public Action callback;
    }

    private readonly Dictionary<string, NamedTimeout> timeouts = new Dictionary<string, NamedTimeout>();

    /// <summary>
    /// A timeout that HasReached once the given seconds of real time have passed.
    /// </summary>
    public static Timeout CreateTimeout(float seconds)
    {
        return new Timeout(seconds, true);
    }

    /// <summary>
    /// Waits, a frame at a time, for a server task, giving up after the given seconds: done gets
    /// null once it succeeded, else its error (a TimeoutException when the server did not answer).
    /// </summary>
    public static IEnumerator AwaitTask(Task task, float seconds, Action<Exception> done)
    {
        Timeout timeout = CreateTimeout(seconds);
        while (!task.IsCompleted && !timeout.HasReached)
        {
            yield return null;
        }

        if (!task.IsCompleted)
        {
            done(new TimeoutException("The game server did not answer."));
        }
        else if (task.IsFaulted)
        {
            done(task.Exception.InnerException ?? task.Exception);
        }
        else if (task.IsCanceled)
        {
            done(new OperationCanceledException());
        }
        else
        {
            done(null);
        }
    }

    /// <summary>
    /// Starts a named timer; an existing timer with the same name is replaced.
    /// </summary>
    public void SetTimeout(string name, float seconds, Action callback)
    {
        timeouts[name] = new NamedTimeout { timeout = CreateTimeout(seconds), callback = callback };
    }

    public void CancelTimeout(string name)
    {
        timeouts.Remove(name);
    }

    private void Update()
    {
        if (timeouts.Count == 0)
        {
            return;
        }

        List<string> reached = null;
        foreach (KeyValuePair<string, NamedTimeout> pair in timeouts)
        {
            if (pair.Value.timeout.HasReached)
            {
                if (reached == null)
                {
                    reached = new List<string>();
                }
                reached.Add(pair.Key);
            }
        }

        if (reached == null)
        {
            return;
        }

        for (int i = 0; i < reached.Count; i++)
        {
            NamedTimeout entry;
            if (!timeouts.TryGetValue(reached[i], out entry))
            {
                continue;
            }
            // Removed before the call so the callback may set the same name again.
            timeouts.Remove(reached[i]);
            if (entry.callback != null)
            {
                entry.callback();
            }
        }
    }
}
