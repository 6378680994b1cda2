using MudBlazor;

namespace QuaroZo.Client.Utils;

public static class Constants
{
    /// <summary>
    /// The site's name as the brand line shows it: the name in bold, then its suffix.
    /// </summary>
    public static class Brand
    {
        public const string Name = "IXVOVEL";
        public const string Suffix = " for Board Games";
        public const string Slogan = "Unlimited Virtual Shelf Space™";

        public enum Variant
        {
            Small,
            Normal,
            Large,
            Massive
        }

        public static Typo GetTypography(Variant variant) => variant switch
        {
            Variant.Small => Typo.h6,
            Variant.Normal => Typo.h5,
            Variant.Large => Typo.h3,
            Variant.Massive => Typo.h1,
            _ => throw new ArgumentOutOfRangeException(nameof(variant)),
        };
    }
}
