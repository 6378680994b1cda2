using System.Text.RegularExpressions;

namespace Kallax.Shared.Model;

public partial class GameMeta
{
    /// <summary>
    /// The lower-case title with every run of other characters as one dash, e.g. "Ticket to Ride:
    /// Europe" gives "ticket-to-ride-europe".
    /// </summary>
    public string PrettySlug() => Regex.Replace(Title.ToLowerInvariant(), "[^a-z0-9]+", "-").Trim('-');
}

public partial class IntRange
{
    public bool InRange(int value) => Minimum <= value && value <= Maximum;
}

public partial class GameImages
{
    private static readonly GameImage Fallback = new() { Source = "image/logo/dice_2x.png" };

    public GameImage DefaultOrFallback => Default ?? Fallback;
}
