/*
 * Small sorting, searching and mapping helpers over arrays and lists, each taking a delegate that
 * selects a key or tests an item. The sorts work in place by comparing each position against every
 * later one and swapping, so the key selector runs twice per comparison. Min, Max and Shuffle are
 * extension methods.
 */
using System;
using System.Collections.Generic;

public static class CollectionHelper
{

    public delegate TKey SelectHandler<TSource, TKey>(TSource source);

    public delegate bool FindHandler<T>(T item);

    public static void OrderBy<T, TKey>(T[] array, SelectHandler<T, TKey> handler) where TKey : IComparable<TKey>
    {
        // For keys 3, 1, 2, position 0 swaps with position 1 to give 1, 3, 2, then position 1
        // swaps with position 2 to give 1, 2, 3. Swaps jump over other items, so equal keys may
        // not keep their starting order.
        for (int i = 0; i < array.Length - 1; i++)
        {
            for (int j = i + 1; j < array.Length; j++)
            {
                if (handler(array[i]).CompareTo(handler(array[j])) > 0)
                {
                    T temp = array[i];
                    array[i] = array[j];
                    array[j] = temp;
                }
            }
        }
    }

    public static void OrderBy<T, TKey>(List<T> list, SelectHandler<T, TKey> handler) where TKey : IComparable<TKey>
    {
        for (int i = 0; i < list.Count - 1; i++)
        {
            for (int j = i + 1; j < list.Count; j++)
            {
                if (handler(list[i]).CompareTo(handler(list[j])) > 0)
                {
                    T temp = list[i];
                    list[i] = list[j];
                    list[j] = temp;
                }
            }
        }
    }


    public static void OrderByDescending<T, TKey>(T[] array, SelectHandler<T, TKey> handler) where TKey : IComparable
    {
        for (int i = 0; i < array.Length - 1; i++)
        {
            for (int j = i + 1; j < array.Length; j++)
            {
                // Same exchange as OrderBy with the test reversed, so larger keys move to the
                // front.
                if (handler(array[i]).CompareTo(handler(array[j])) < 0)
                {
                    T temp = array[i];
                    array[i] = array[j];
                    array[j] = temp;
                }
            }
        }
    }

    public static T Find<T>(IList<T> array, FindHandler<T> handler)
    {
        foreach (T item in array)
        {
            if (handler(item))
            {
                return item;
            }
        }

        // No match gives default(T): null for reference types, and zero or false for value types.
        return default(T);
    }

    public static T[] FindAll<T>(T[] array, FindHandler<T> handler)
    {
        List<T> list = new List<T>();

        foreach (T item in array)
        {
            if (handler(item))
            {
                list.Add(item);
            }
        }

        // No match gives null rather than an empty array.
        return list.Count > 0 ? list.ToArray() : null;
    }

    public static TKey[] Select<T, TKey>(T[] array, SelectHandler<T, TKey> handler)
    {
        TKey[] keys = new TKey[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            keys[i] = handler(array[i]);
        }
        return keys;
    }
    public static T Min<T, TKey>(this IList<T> array, SelectHandler<T, TKey> handler) where TKey : IComparable
    {
        // Needs at least one item, since index 0 is read even for an empty list; ties keep the
        // earliest item.
        int minIndex = 0;
        for (int i = 1; i < array.Count; i++)
        {
            if (handler(array[i]).CompareTo(handler(array[minIndex])) < 0)
            {
                minIndex = i;
            }
        }

        return array[minIndex];
    }

    public static T Max<T, TKey>(this IList<T> array, SelectHandler<T, TKey> handler) where TKey : IComparable
    {
        int maxIndex = 0;
        for (int i = 1; i < array.Count; i++)
        {
            if (handler(array[i]).CompareTo(handler(array[maxIndex])) > 0)
            {
                maxIndex = i;
            }
        }

        return array[maxIndex];
    }
    
    public static void Shuffle<T>(this IList<T> list, int? seed = null)
    {  
        // Walks from the end, swapping each position with a random one at or before it. The same
        // seed gives the same order for the same input.
        System.Random rng = seed.HasValue ? new System.Random(seed.Value) : new System.Random();
        int n = list.Count;  
        while (n > 1) {  
            n--;  
            int k = rng.Next(n + 1);  
            T value = list[k];  
            list[k] = list[n];  
            list[n] = value;  
        }  
    }
}
