/// <summary>
/// Extension methods for List&lt;T&gt; that mirror the array helpers. They check bounds, remove
/// duplicates keeping the first occurrence in order, and return new lists for unions and
/// differences. Move reorders an element in place. Membership tests are linear scans with the
/// default comparer.
/// </summary>
public static class ListExtensions {

    public static bool HasIndex<T>(this System.Collections.Generic.List<T> list, int index) {
        // Unlike the array version, a null list throws here instead of returning false.
        return list.Count > index && index >= 0;
    }

    public static System.Collections.Generic.List<T> Distinct<T>(this System.Collections.Generic.List<T> list) {
        System.Collections.Generic.List<T> uniques = new System.Collections.Generic.List<T>();
        for (int i = 0; i < list.Count; i++) {
            // The linear Contains makes this quadratic in the list length.
            if(!uniques.Contains(list[i])) {
                uniques.Add(list[i]);
            }
        }
        return uniques;
    }

    public static System.Collections.Generic.List<T> Union<T>(this System.Collections.Generic.List<T> list, System.Collections.Generic.List<T> otherList) {
        System.Collections.Generic.List<T> distinct = new System.Collections.Generic.List<T>(list);
        distinct.AddRange(otherList);
        // Resolves to the Distinct above. [1,2] with [2,3] gives [1,2,3].
        distinct = distinct.Distinct();
        return distinct;
    }

    public static System.Collections.Generic.List<T> Union<T>(this System.Collections.Generic.List<T> list, T[] otherArray)
    {
        System.Collections.Generic.List<T> distinct = new System.Collections.Generic.List<T>(list);
        distinct.AddRange(otherArray);
        distinct = distinct.Distinct();
        return distinct;
    }

    public static System.Collections.Generic.List<T> Except<T>(this System.Collections.Generic.List<T> list, System.Collections.Generic.List<T> otherList)
    {
        System.Collections.Generic.List<T> notInOther = new System.Collections.Generic.List<T>();
        for (int i = 0; i < list.Count; i++)
        {
            if(!otherList.Contains(list[i]))
            {
                notInOther.Add(list[i]);
            }
        }
        return notInOther;
    }

    public static System.Collections.Generic.List<T> Except<T>(this System.Collections.Generic.List<T> list, T[] otherArray)
    {
        System.Collections.Generic.List<T> notInOther = new System.Collections.Generic.List<T>();
        for (int i = 0; i < list.Count; i++)
        {
            // This is the array Contains extension, so a null otherArray removes nothing.
            if (!otherArray.Contains(list[i]))
            {
                notInOther.Add(list[i]);
            }
        }
        return notInOther;
    }

    /// <summary>
    /// newIndex is a position in the original list, and the element is placed before whatever was
    /// there. For [A,B,C,D], Move(0,3) removes A, adjusts 3 to 2 and gives [B,C,A,D]. Move(0,4)
    /// gives [B,C,D,A].
    /// </summary>
    public static void Move<T>(this System.Collections.Generic.List<T> list, int originalIndex, int newIndex)
    {
        T element = list[originalIndex];
        list.RemoveAt(originalIndex);
        // The removal shifts later elements down by one, so a target after the original slot is
        // reduced to match.
        newIndex = newIndex > originalIndex ? newIndex - 1 : newIndex;
        list.Insert(newIndex, element);
    }

}
