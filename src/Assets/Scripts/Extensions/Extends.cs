public static class Extends 
{
    /// <summary>
    /// Whether the current obj equals anyone in a param
    /// </summary>
    public static bool IsOneOf (this object v, params object[] list)
    {
        // A null or empty list never matches.
        if (list == null || list.Length == 0)
            return false;

        foreach (var item in list)
        {
            if (item.Equals(v))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Int overload so the comparison runs without boxing each value.
    /// </summary>
    public static bool IsOneOf (this int v, params int[] list)
    {
        if (list == null || list.Length == 0)
            return false;

        foreach (var item in list)
        {
            if (item == v)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Whether the v is equals to a list paramter
    /// </summary>
    public static bool SameAs<T> (this T v, params T[] list)
    {
        if (list == null || list.Length == 0)
            return false;

        foreach (var item in list)
        {
            if (!item.Equals(v))
                return false;
        }

        return true;
    }
}
