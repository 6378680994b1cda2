using System.Diagnostics.CodeAnalysis;

namespace Kallax.Shared.Interfaces;

/// <summary>
/// Values kept on this side, keyed by their Identifier.
/// </summary>
public interface ILocalCache<TValue>
{
    bool TryGetValue(int key, [NotNullWhen(true)] out TValue? value);

    /// <summary>
    /// The values found, and the keys that were not.
    /// </summary>
    (IEnumerable<TValue>, IEnumerable<int>) Get(IEnumerable<int> keys);

    IEnumerable<TValue> Get();

    void Add(TValue value);

    void Add(IEnumerable<TValue> values);

    void Remove(TValue value);

    void Remove(IEnumerable<TValue> values);

    void Clear();
}
