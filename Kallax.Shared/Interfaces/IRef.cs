namespace Kallax.Shared.Interfaces;

/// <summary>
/// Anything that refers to a stored T by its integer key.
/// </summary>
public interface IRef<T>
{
    int Identifier { get; }
}
