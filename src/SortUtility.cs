/*
 * Fisher–Yates shuffle done in place with Unity's random generator; the same list instance is
 * returned.
 */
using System.Collections.Generic;

public static class SortUtility
{
    /// <summary>
    /// シャッフル上下移動
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public static List<T> Shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            // The int Range excludes its upper bound, so i + 1 lets an element keep its place;
            // lists of 0 or 1 items stay unchanged.
            int index = UnityEngine.Random.Range(0, i + 1);
            (list[index], list[i]) = (list[i], list[index]);
        }

        return list;
    }
}
