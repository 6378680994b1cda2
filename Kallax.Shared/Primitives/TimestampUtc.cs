/*
 * Copies a DateTime's Ticks as they are, with no time-zone conversion.
 */
namespace Kallax.Shared.Primitives;

public partial class TimestampUtc
{
    public static TimestampUtc FromDateTimeUTC(DateTime dateTime) => new() { Ticks = dateTime.Ticks };
}
