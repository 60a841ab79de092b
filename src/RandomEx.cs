using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Random helpers on top of UnityEngine.Random.
/// </summary>
public static class RandomEx
{
    /// <summary>
    /// A random point in the square from (-1, -1) to (1, 1).
    /// </summary>
    public static Vector2 insideUnitSquare
    {
        get { return new Vector2(UnityEngine.Random.Range(-1f, 1f), UnityEngine.Random.Range(-1f, 1f)); }
    }

    /// <summary>
    /// -1 or 1 with equal chance.
    /// </summary>
    public static int Sign()
    {
        return UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;
    }

    /// <summary>
    /// A uniformly chosen element. Throws on an empty collection.
    /// </summary>
    public static T Choice<T>(this IList<T> choices)
    {
        if (choices == null || choices.Count == 0)
        {
            throw new ArgumentException("RandomEx.Choice needs at least one element");
        }
        return choices[UnityEngine.Random.Range(0, choices.Count)];
    }

    /// <summary>
    /// Chooses choices[i] with chance weights[i] / sum of weights; a weight of 0 or less never
    /// wins. Throws when no weight is positive.
    /// </summary>
    public static T WeightedChoice<T>(IList<T> choices, IList<int> weights)
    {
        int count = Math.Min(choices.Count, weights.Count);
        int total = 0;
        for (int i = 0; i < count; i++)
        {
            if (weights[i] > 0)
            {
                total += weights[i];
            }
        }
        if (total <= 0)
        {
            throw new ArgumentException("RandomEx.WeightedChoice needs a positive weight");
        }

        int roll = UnityEngine.Random.Range(0, total);
        for (int i = 0; i < count; i++)
        {
            if (weights[i] <= 0)
            {
                continue;
            }
            if (roll < weights[i])
            {
                return choices[i];
            }
            roll -= weights[i];
        }
        // Not reached: roll is always below the total.
        return choices[count - 1];
    }

    /// <summary>
    /// Draws count integers from [start, end), skipping the excluded values. With unique the
    /// values are distinct, and fewer than count come back when the range runs out.
    /// </summary>
    public static int[] RangeN(int start, int end, int count, bool unique = false, ICollection<int> exclude = null)
    {
        List<int> candidates = new List<int>();
        for (int value = start; value < end; value++)
        {
            if (exclude == null || !exclude.Contains(value))
            {
                candidates.Add(value);
            }
        }

        if (candidates.Count == 0 || count <= 0)
        {
            return new int[0];
        }

        List<int> result = new List<int>(count);
        for (int i = 0; i < count; i++)
        {
            if (unique)
            {
                if (candidates.Count == 0)
                {
                    break;
                }
                int index = UnityEngine.Random.Range(0, candidates.Count);
                result.Add(candidates[index]);
                // Swap-remove keeps each later draw uniform over what is left.
                candidates[index] = candidates[candidates.Count - 1];
                candidates.RemoveAt(candidates.Count - 1);
            }
            else
            {
                result.Add(candidates[UnityEngine.Random.Range(0, candidates.Count)]);
            }
        }
        return result.ToArray();
    }
}
