/*
 * Builds a single MudTheme from a light palette, a dark palette and layout properties that set a
 * 2px corner radius, and exposes it through Current. The static field is initialised once when the
 * type is first used. Because Current returns that same object on every call, any change made to
 * it is seen by every consumer.
 */
using MudBlazor;
using MudBlazor.Utilities;

namespace QuaroZo.Themes;

public static class GlobalTheme
{
    /// <summary>
    /// Every call returns the same shared MudTheme instance; a new theme is not built per call.
    /// </summary>
    public static MudTheme Current
    {
        get { return IxvovelTheme; }
    }

    private static PaletteLight IxvovelLightPalette()
    {
        // The brand colours from Primary through Error match the dark palette, so only neutral
        // surfaces, text and dividers differ between modes. The background, gray background and
        // drawer all use one light gray.
        return new PaletteLight()
        {
            Primary = "#0984e3",
            Secondary = "#d63031",
            Tertiary = "#6c5ce7",
            Info = "#27689E",
            Success = "#46C284",
            Warning = "#F7996A",
            Error = "#BC5B5B",

            AppbarBackground = "#191919",
            AppbarText = Colors.Shades.White,

            DrawerIcon = "#6c5ce7",
            DrawerBackground = "#F5F5F5",
            DrawerText = Colors.Gray.Darken3,

            TextPrimary = "#212121",
            TextSecondary = "#757575",

            Background = "#F5F5F5",
            BackgroundGray = "#F5F5F5",

            Surface = "F5F5F5",

            Divider = "#BDBDBD",
        };
    }

    /// <summary>
    /// The text colours are white at decreasing opacity, giving three levels of emphasis: 0.95 for
    /// primary, 0.6 for secondary and 0.3 for disabled. Background (#262626) is darker than Surface
    /// and the drawer (#303030), so cards stand out from the page.
    /// </summary>
    private static PaletteDark IxvovelDarkPalette()
    {
        return new PaletteDark()
        {
            Primary = "#0984e3",
            Secondary = "#d63031",
            Tertiary = "#6c5ce7",
            Info = "#27689E",
            Success = "#46C284",
            Warning = "#F7996A",
            Error = "#BC5B5B",

            AppbarBackground = "#191919",
            AppbarText = Colors.Shades.White,

            DrawerIcon = "#6c5ce7",
            DrawerBackground = "#303030",
            DrawerText = "F4F4F4",

            TextPrimary = "rgba(255,255,255, 0.95)",
            TextSecondary = "rgba(255,255,255, 0.6)",
            TextDisabled = "rgba(255,255,255, 0.3)",

            Background = "#262626",
            BackgroundGray = "#303030",

            Surface = "#303030",

            Dark = "#DEDEDE",
            ActionDefault = "#EEEEEE",
            ActionDisabled = "rgba(255,255,255, 0.26)",
            ActionDisabledBackground = "rgba(255,255,255, 0.12)",
            Divider = "#BDBDBD",
            DividerLight = "rgba(255,255,255, 0.08)",
            TableLines = "rgba(0,0,0, 0.1)",
            LinesDefault = "rgba(255,255,255, 0.12)",
            LinesInputs = "rgba(255,255,255, 0.26)"
        };
    }

    private static LayoutProperties IxvovelLayoutProperties()
    {
        return new LayoutProperties()
        {
            DefaultBorderRadius = "2px"
        };
    }

    /// <summary>
    /// This initialiser calls the three builder methods once. The resulting object lives for the
    /// whole app domain.
    /// </summary>
    private static MudTheme IxvovelTheme = new MudTheme
    {
        PaletteLight = IxvovelLightPalette(),
        PaletteDark = IxvovelDarkPalette(),
        LayoutProperties = IxvovelLayoutProperties()
    };
}
