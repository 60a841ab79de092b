using System.Collections.Generic;

/// <summary>
/// Shuffled copies of arrays and lists. They draw from UnityEngine.Random, so a seeded
/// Random.InitState replays the same order.
/// </summary>
public static class ShuffleExtensions
{
    public static T[] Shuffle<T>(this T[] array)
    {
        T[] shuffled = (T[])array.Clone();
        ShuffleInPlace(shuffled);
        return shuffled;
    }

    public static List<T> Shuffle<T>(this List<T> list)
    {
        List<T> shuffled = new List<T>(list);
        ShuffleInPlace(shuffled);
        return shuffled;
    }

    // Fisher-Yates: each position from the end swaps with a random one at or before it.
    private static void ShuffleInPlace<T>(IList<T> items)
    {
        for (int i = items.Count - 1; i > 0; i--)
        {
            int j = UnityEngine.Random.Range(0, i + 1);
            T temp = items[i];
            items[i] = items[j];
            items[j] = temp;
        }
    }
}
