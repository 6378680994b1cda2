namespace Kallax.Shared.Interfaces;

/// <summary>
/// Looks values up by key; keys it doesn't know give null, or are left out of the array.
/// </summary>
public interface IDataProvider<TValue, TKey>
{
    Task<TValue?> Get(TKey key);

    Task<TValue[]> Get(IEnumerable<TKey> keys);
}
