using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keys with float scores, kept in insertion order until Sort orders them by score.
/// </summary>
public class SortedMap<T>
{
    List<KeyValuePair<T, float>> pairs = new List<KeyValuePair<T, float>>();

    public int Count
    {
        get
        {
            return pairs.Count;
        }
    }

    public List<T> Keys
    {
        get
        {
            return pairs.ConvertAll(pair => pair.Key);
        }
    }

    public KeyValuePair<T, float> First
    {
        get
        {
            return pairs[0];
        }
    }

    public void Add(T key, float score)
    {
        pairs.Add(new KeyValuePair<T, float>(key, score));
    }

    public void Update(T key, float score)
    {
        int index = pairs.FindIndex(pair => EqualityComparer<T>.Default.Equals(pair.Key, key));
        if (index < 0)
        {
            Add(key, score);
        }
        else
        {
            pairs[index] = new KeyValuePair<T, float>(key, score);
        }
    }

    public void Remove(T key)
    {
        pairs.RemoveAll(pair => EqualityComparer<T>.Default.Equals(pair.Key, key));
    }

    public void Sort(bool descending)
    {
        pairs = ToSortedList(descending);
    }

    /// <summary>
    /// A stable sort: pairs with equal scores keep their order.
    /// </summary>
    public List<KeyValuePair<T, float>> ToSortedList(bool descending)
    {
        return descending ? pairs.OrderByDescending(pair => pair.Value).ToList() : pairs.OrderBy(pair => pair.Value).ToList();
    }

    public KeyValuePair<T, float> getFirst()
    {
        return First;
    }

    public KeyValuePair<T, float> getRandomPair()
    {
        return pairs[Random.Range(0, pairs.Count)];
    }

    /// <summary>
    /// Draws a pair with chance in proportion to its score; scores of 0 or less are never drawn
    /// unless no score is above 0, then any pair is.
    /// </summary>
    public KeyValuePair<T, float> getRandomWeightedPair()
    {
        float total = 0;
        foreach (var pair in pairs)
        {
            total += Mathf.Max(pair.Value, 0);
        }
        if (total <= 0)
        {
            return getRandomPair();
        }

        float draw = Random.value * total;
        float sum = 0;
        foreach (var pair in pairs)
        {
            sum += Mathf.Max(pair.Value, 0);
            if (pair.Value > 0 && draw <= sum)
            {
                return pair;
            }
        }
        return pairs.Last(pair => pair.Value > 0);
    }
}
