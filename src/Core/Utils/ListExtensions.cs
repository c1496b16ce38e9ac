/*
 * List helpers using Unity's random source. Shuffle swaps each slot, from the end, with a random
 * slot at or before it. GetRandom picks one element, and on an empty list the index 0 is out of
 * range.
 */
using System.Collections.Generic;

namespace Core.Utils
{
    public static class ListExtensions
    {
        public static void Shuffle<T>(this IList<T> list)
        {
            for (int i = list.Count - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }

        public static T GetRandom<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
