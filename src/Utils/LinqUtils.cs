/*
 * Extension helpers for LINQ and dictionaries: dictionary builders where a later duplicate key
 * overwrites an earlier one, filters that become no-ops when a flag is false, an object is null or
 * a filter set is empty, a counting check that stops early, and a lookup that removes what it
 * returns. The filters return lazy Where sequences, so their predicates and selectors run only
 * when the result is enumerated.
 */
using System.Linq.Expressions;

namespace QuaroZo.Client.Utils;

public static class LinqUtils
{
    /// <summary>
    /// Assigns through the indexer, so a duplicate key keeps the last value instead of throwing;
    /// keys a, b, a with values 1, 2, 3 give {a: 3, b: 2}.
    /// </summary>
    public static Dictionary<TKey, TValue> ToDictionarySafe<TKey, TValue>(this IEnumerable<TValue> values, Func<TValue, TKey> keySelector)
        where TKey : notnull
    {
        Dictionary<TKey, TValue> result = [];

        foreach (TValue value in values)
        {
            result[keySelector(value)] = value;
        }

        return result;
    }

    /// <summary>
    /// Same last-wins rule as the overload above, with the stored value taken from valueSelector.
    /// </summary>
    public static Dictionary<TKey, TValue> ToDictionarySafe<TObj,TKey,TValue>(this IEnumerable<TObj> values, Func<TObj,TKey> keySelector, Func<TObj,TValue> valueSelector)
        where TKey : notnull
    {
        Dictionary<TKey, TValue> result = [];

        foreach (TObj value in values)
        {
            result[keySelector(value)] = valueSelector(value);
        }

        return result;
    }

    public static IEnumerable<TValue> Where_Conditional<TValue>(this IEnumerable<TValue> values, bool shouldApply, Func<TValue,bool> predicate)
    {
        if (shouldApply)
            return values.Where(predicate);

        return values;
    }

    /// <summary>
    /// Only the nullness of obj is tested; the predicate never receives it.
    /// </summary>
    public static IEnumerable<TValue> Where_IfNotNull<TValue>(this IEnumerable<TValue> values, object? obj, Func<TValue,bool> predicate)
    {
        if (obj != null)
            return values.Where(predicate);

        return values;
    }

    /// <summary>
    /// Stops after reading n + 1 elements, so n = 2 over five items reads three; an empty source
    /// gives false and a negative n gives true on the first element.
    /// </summary>
    public static bool HasMoreThanN<T>(this IEnumerable<T?> source, int n)
    {
        using var iter = source.GetEnumerator();
        int count = 0;
        while (iter.MoveNext())
        {
            count++;
            if (count > n) return true;
        }
        return false;
    }

    /// <summary>
    /// The check is for an empty valid, not a null one; valid.Contains runs once per element,
    /// enumerating valid again each time.
    /// </summary>
    public static IEnumerable<TValue> Contains_IfNotNull<TValue,T>(this IEnumerable<TValue> values, IEnumerable<T> valid, Func<TValue,T> selector)
    {
        if (valid.Any())
            return values.Where(e => valid.Contains(selector(e)));

        return values;
    }

    /// <summary>
    /// Keeps elements whose selected items include every item of valid: valid {1, 2} keeps [1, 2,
    /// 3] but drops [1, 3].
    /// </summary>
    public static IEnumerable<TValue> IsSubSet_IfNotEmpty<TValue,T>(this IEnumerable<TValue> values, IEnumerable<T> valid, Func<TValue,IEnumerable<T>> selector)
    {
        if (!valid.Any())
            return values;

        var hash = valid.ToHashSet();

        return values.Where(e => hash.IsSubsetOf(selector(e)));
    }

    /// <summary>
    /// Keeps elements that share no item with valid; an empty valid keeps all of them.
    /// </summary>
    public static IEnumerable<TValue> IsDisjoint<TValue,T>(this IEnumerable<TValue> values, IEnumerable<T> valid, Func<TValue,IEnumerable<T>> selector)
    {
        if (!valid.Any())
            return values;

        var hash = valid.ToHashSet();

        return values.Where(e => !selector(e).Any(hash.Contains));
    }

    /// <summary>
    /// The key is removed when found, so a second call with the same key returns _default.
    /// </summary>
    public static TValue TakeValueOrDefault<TKey,TValue>(this IDictionary<TKey,TValue> dict, TKey key, TValue _default)
    {
        if (dict.TryGetValue(key, out var value))
        {
            dict.Remove(key);
            return value;
        }

        return _default;
    }
}
