namespace Kallax.Shared.Model;

/// <summary>
/// A key of a stored T.
/// </summary>
public readonly record struct AnyRef<T>(int Identifier)
{
    public static AnyRef<T> Create(int identifier) => new(identifier);
}

public static class StableTextRef
{
    /// <summary>
    /// The text that stands for a ref in addresses; it never changes for the same key.
    /// </summary>
    public static string StableTextIdentifier<T>(AnyRef<T> reference) => reference.Identifier.ToString(System.Globalization.CultureInfo.InvariantCulture);
}
