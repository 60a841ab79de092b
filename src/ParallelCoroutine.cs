using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs several coroutines side by side on one MonoBehaviour. OnStepComplete fires as each one
/// finishes; yielding the object itself waits until all of them are done.
/// </summary>
public class ParallelCoroutine : CustomYieldInstruction
{
    public event Action OnStepComplete;

    private readonly MonoBehaviour owner;
    private readonly List<IEnumerator> pending = new List<IEnumerator>();
    private int runningCount;
    private bool isStarted;

    public ParallelCoroutine(MonoBehaviour owner)
    {
        this.owner = owner;
    }

    // Added coroutines that have not finished yet.
    private int RunningCount
    {
        get { return runningCount + pending.Count; }
    }

    /// <summary>
    /// True while any added coroutine is still running (or waiting for Start).
    /// </summary>
    public override bool keepWaiting
    {
        get { return RunningCount > 0; }
    }

    /// <summary>
    /// Queues the coroutine until Start; once started, a newly added coroutine starts at once.
    /// </summary>
    public void AddCoroutine(IEnumerator coroutine)
    {
        if (coroutine == null)
        {
            return;
        }

        if (isStarted)
        {
            Run(coroutine);
        }
        else
        {
            pending.Add(coroutine);
        }
    }

    public void Start()
    {
        isStarted = true;
        List<IEnumerator> toStart = new List<IEnumerator>(pending);
        pending.Clear();
        for (int i = 0; i < toStart.Count; i++)
        {
            Run(toStart[i]);
        }
    }

    private void Run(IEnumerator coroutine)
    {
        runningCount++;
        owner.StartCoroutine(Wrap(coroutine));
    }

    private IEnumerator Wrap(IEnumerator coroutine)
    {
        // The nested coroutine runs to its end before the step counts as complete.
        yield return coroutine;
        runningCount--;
        if (OnStepComplete != null)
        {
            OnStepComplete();
        }
    }
}
