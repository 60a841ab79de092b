/// <summary>
/// Extension methods for arrays that check index bounds, test membership, remove duplicates in
/// order, build unions and differences as new arrays, and fill or swap elements in place. Equality
/// comes from the default comparer that Array.IndexOf and List.Contains use. Each Union copies both
/// inputs into a List and deduplicates it through the List Distinct extension, so the first
/// occurrence of each value keeps its position.
/// </summary>
public static class ArrayExtensions {

    /// <summary>
    /// Returns false for a null array or a negative index. For a length of 3, indices 0 to 2 are
    /// true and 3 is false.
    /// </summary>
    public static bool HasIndex<T>(this T[] array, int index) {
        return array != null && array.Length > index && index >= 0;
    }

    public static bool Contains<T>(this T[] array, T value) {
        if (array == null) {
            return false;
        }

        return System.Array.IndexOf(array, value) >= 0;
    }

    /// <summary>
    /// Returns -1 when the value is absent. Unlike Contains, it has no null guard.
    /// </summary>
    public static int IndexOf<T>(this T[] array, T value) {
        return System.Array.IndexOf(array, value);
    }

    /// <summary>
    /// Keeps the first copy of each value in its original order. The check is linear, so the cost
    /// is quadratic: {3,1,3,2,1} gives {3,1,2}.
    /// </summary>
    public static T[] Distinct<T>(this T[] array) {
        System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>();
        for (int i = 0; i < array.Length; i++) {
            if (!list.Contains(array[i])) {
                list.Add(array[i]);
            }
        }
        return list.ToArray();
    }

    public static T[] Union<T>(this T[] array, T[] otherArray) {
        System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>(array);
        list.AddRange(otherArray);
        // Resolves to ListExtensions.Distinct, so {1,2}.Union({2,3}) gives {1,2,3}, with this
        // array's elements first.
        list = list.Distinct();
        return list.ToArray();
    }

    public static T[] Union<T>(this T[] array, System.Collections.Generic.List<T> otherList) {
        System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>(array);
        list.AddRange(otherList);
        list = list.Distinct();
        return list.ToArray();
    }

    public static T[] Except<T>(this T[] array, T[] otherArray) {
        System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>();
        for (int i = 0; i < array.Length; i++) {
            // This is the array Contains extension above, so a null otherArray removes nothing and
            // returns a copy of the array.
            if (!otherArray.Contains(array[i])) {
                list.Add(array[i]);
            }
        }
        return list.ToArray();
    }

    public static T[] Except<T>(this T[] array, System.Collections.Generic.List<T> otherList) {
        System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>();
        for (int i = 0; i < array.Length; i++) {
            // This is List's own Contains, so a null otherList throws here, unlike the array
            // overload.
            if (!otherList.Contains(array[i])) {
                list.Add(array[i]);
            }
        }
        return list.ToArray();
    }

    public static void SetAllElements<T>(this T[] array, T value) {
        if (array == null) {
            return;
        }
        for (int i = 0; i < array.Length; i++) {
            array[i] = value;
        }
    }
    
    /// <summary>
    /// There is no bounds check: an out-of-range index throws before any write. Equal indices leave
    /// the array unchanged.
    /// </summary>
    public static void SwapElements<T>(this T[] array, int firstIndex, int secondIndex)
    {
        T copy = array[firstIndex];
        array[firstIndex] = array[secondIndex];
        array[secondIndex] = copy;
    }
}
