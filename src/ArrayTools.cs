/*
 * Random helpers for arrays and lists. The four shuffle overloads reorder the given collection in
 * place and return that same collection. The two pickers return one random element, or the default
 * value for null or empty input. The seeded overloads set Unity's global random seed, which also
 * fixes the sequence of every later Random call elsewhere.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ArrayTools 
{
    public static T[] shuffle<T>(T[] _array, int seed)
    {
        UnityEngine.Random.seed = seed;
        // Range(0, i) excludes i, so each pass picks from the not-yet-fixed front 0..i-1 and swaps
        // the pick into slot i-1. For length 3 it draws from 0..2, then from 0..1, then stops;
        // collections of 0 or 1 items are returned untouched.
        for (int i = _array.Length; i > 1; i--)
        {
            int swapPos = UnityEngine.Random.Range(0, i);
            T tempItem = _array[swapPos];
            _array[swapPos] = _array[i - 1];
            _array[i - 1] = tempItem;
        }
        return _array;
    }

    /// <summary>
    /// This is the extension form; without a seed it continues from the current global random
    /// state.
    /// </summary>
    public static List<T> shuffle <T>(this List<T> _array)
    {
        for (int i = _array.Count; i > 1; i--)
        {
            int swapPos = Random.Range(0, i);
            T tempItem = _array[swapPos];
            _array[swapPos] = _array[i - 1];
            _array[i - 1] = tempItem;
        }
        return _array;
    }
    public static List<T> shuffle<T>(List<T> _array, int seed)
    {
		Random.seed = seed;
		
        for (int i = _array.Count; i > 1; i--)
        {
            int swapPos = Random.Range(0, i);
            T tempItem = _array[swapPos];
            _array[swapPos] = _array[i - 1];
            _array[i - 1] = tempItem;
        }
        return _array;
    }
    

    public static T[] shuffle<T>(T[] _array)
    {
        for (int i = _array.Length; i > 1; i--)
        {
            int swapPos = Random.Range(0, i);
            T tempItem = _array[swapPos];
            _array[swapPos] = _array[i - 1];
            _array[i - 1] = tempItem;
        }
        return _array;
    }
    public static T getRandomFromArray<T>(T[] _array)
    {
        if (_array == null || _array.Length< 1)
            return default(T);
        return _array[Random.Range(0, _array.Length)];
    }

    public static T getRandomFromList<T>(List<T> _list)
    {
        if (_list == null || _list.Count < 1)
            return default(T);
        return _list[Random.Range(0, _list.Count)];
    }
}
