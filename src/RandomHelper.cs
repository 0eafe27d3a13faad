/*
 * Returns one of the given items, chosen uniformly at random.
 */
using UnityEngine;

public static class RandomHelper
{
    public static T GetRandom<T>(params T[] items)
    {
        return items[Random.Range(0, items.Length)];
    }
}
