/*
 * Keeps one double-valued statistic whose update rule depends on a selectable mode: add to a
 * running total, keep the highest, keep the lowest, or replace with a differing value.
 * UpdateProgress applies the current mode and raises OnProgressUpdated only when the stored value
 * changes. ResetProgress always raises the event, while SetProgress never does.
 */
using System;

[Serializable]
public class StatisticProgress 
{
    protected StatisticProgressType type;
    protected double progress;

    public StatisticProgress() : this(StatisticProgressType.Cumulative)
    {
    }

    public StatisticProgress(StatisticProgressType type)
    {
        this.type = type;
    }

    public event Action OnProgressUpdated;

    /// <summary>
    /// Switching mode keeps the current value, so later updates build on it.
    /// </summary>
    public bool ChangeProgressType(StatisticProgressType type)
    {
        this.type = type;
        return true;
    }

    public bool UpdateProgress(double newProgress)
    {
        var isChanged = false;
        switch (type)
        {
        case StatisticProgressType.Cumulative:
            progress += newProgress;
            isChanged = true;
            break;
        case StatisticProgressType.Highest:
            if (newProgress > progress)
            {
                progress = newProgress;
                isChanged = true;
            }
            break;
        // Progress starts at 0, so inputs 5 then 3 leave Lowest at 0; Highest likewise stays 0 for
        // only negative inputs.
        case StatisticProgressType.Lowest:
            if (newProgress < progress)
            {
                progress = newProgress;
                isChanged = true;
            }
            break;
        case StatisticProgressType.Record:
            // Values within double.Epsilon count as equal, so repeating a value fires no event.
            if (Math.Abs(newProgress - progress) > double.Epsilon)
            {
            progress = newProgress;
                isChanged = true;
            }
            break;
        }
        // Handlers run after the store, so GetProgress inside them returns the new value.
        if (isChanged && OnProgressUpdated != null)
        {
            OnProgressUpdated();
        }
        return isChanged;
    }

    public void SetProgress(double newProgress)
    {
        progress = newProgress;
    }

    public double GetProgress()
    {
        return progress;
    }

    public void ResetProgress()
    {
        progress = 0;
        if (OnProgressUpdated != null)
        {
            OnProgressUpdated();
        }
    }
}
