using QuaroZo.Client.Pages.Settings.Components;

namespace QuaroZo.Client.Pages.Settings.Services
{
    public class AvatarUtil
    {
        public static AvatarStyle MiniAvs;

        public static AvatarStyle OpenPeeps;

        public static AvatarStyle Personas;

        public static AvatarStyle[] Styles;

        public static string[] BackgroundPalette { get; set; }

        public static string[] HairPalette { get; set; }

        public static string[] SkinPalette { get; set; }

        public static string[] OtherPalette { get; set; }
    }

    public class AvatarStyle
    {
        public required string Name { get; set; }

        public required AvatarOption[] Options { get; set; }
    }

    public class AvatarOption
    {
        public required string Title { get; init; }

        public required string[] Values;

        public required string QueryParameter { get; init; }

        public bool IsProbabilityType { get; init; } = false;

        public bool SkipRandomization { get; init; } = false;

        /// <summary>
        /// Builds one "key=value" query fragment for the choice at index i; an empty string when
        /// that value is null.
        /// </summary>
        public string ForSelection(int i)
        {
            var selection = Values[i];
            if (selection == null)
            {
                return string.Empty;
            }

            // Probability styles also need "{key}Probability=100", e.g.
            // "hair=x&hairProbability=100", so the feature is always drawn.
            return IsProbabilityType
                ? $"{QueryParameter}={selection}&{QueryParameter}Probability=100"
                : $"{QueryParameter}={selection}";
        }

        public (string, string) RandomSelection() => (
            QueryParameter,
            ForSelection(SkipRandomization ? 0 : System.Random.Shared.Next(Values.Length)));
    }
}
