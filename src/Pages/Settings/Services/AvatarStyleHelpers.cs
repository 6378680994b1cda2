/*
 * Defines the fixed set of avatar styles, each a name with an ordered list of options, and the
 * rules that turn an option index into a query fragment. The palette arrays are shared by the
 * matching options of all three styles. ForSelection maps an index to a fragment and adds a forced
 * probability pair for optional features. RandomSelection chooses that index, and it stays at 0
 * for options that skip randomisation.
 */
using QuaroZo.Client.Pages.Settings.Components;

namespace QuaroZo.Client.Pages.Settings.Services
{
    /// <summary>
    /// DiceBear 9.x styles with their options. Static fields initialise in the order they are
    /// written, so the palettes come before the styles that use them, and the styles before Styles.
    /// A null value draws none of that feature.
    /// </summary>
    public class AvatarUtil
    {
        /// <summary>
        /// Options copy this array reference when the styles are built. Reassigning the property
        /// later leaves existing options on the old array, but changing its elements shows in all
        /// three styles.
        /// </summary>
        public static string[] BackgroundPalette { get; set; } = ["b6e3f4", "c0aede", "d1d4f9", "ffd5dc", "ffdfbf", "transparent"];

        public static string[] HairPalette { get; set; } = ["2c1b18", "4a312c", "724133", "a55728", "b58143", "d6b370", "e8e1e1", "f59797"];

        public static string[] SkinPalette { get; set; } = ["ffdbb4", "edb98a", "d08b5b", "ae5d29", "614335", "f8d25c"];

        public static string[] OtherPalette { get; set; } = ["0984e3", "d63031", "6c5ce7", "46c284", "f7996a", "262e33"];

        /// <summary>
        /// Name must match the path segment the endpoint expects. DestructUrl also finds it by
        /// substring. QueryParameter must be unique within a style, because the builder keys its
        /// parameters by it. Glasses skips randomisation, so a random pick takes index 0, which is
        /// null and draws none.
        /// </summary>
        public static AvatarStyle MiniAvs = new()
        {
            Name = "miniavs",
            Options =
            [
                new() { Title = "Background", QueryParameter = "backgroundColor", Values = BackgroundPalette },
                new() { Title = "Head", QueryParameter = "head", Values = ["normal", "wide", "thin"] },
                new() { Title = "Hair", QueryParameter = "hair", Values = ["balndess", "slaughter", "ponyTail", "long", "curly", "stylish", "elvis", "classic02", "classic01"] },
                new() { Title = "Eyes", QueryParameter = "eyes", Values = ["normal", "confident", "happy"] },
                new() { Title = "Mouth", QueryParameter = "mouth", Values = ["default", "missingTooth"] },
                new() { Title = "Mustache", QueryParameter = "mustache", Values = [null, "pencilThinBeard", "pencilThin", "horshoe", "freddy"], IsProbabilityType = true },
                new() { Title = "Glasses", QueryParameter = "glasses", Values = [null, "normal"], IsProbabilityType = true, SkipRandomization = true },
                new() { Title = "Body", QueryParameter = "body", Values = ["tShirt", "golf"] },
                new() { Title = "Skin", QueryParameter = "skinColor", Values = SkinPalette },
                new() { Title = "Hair Color", QueryParameter = "hairColor", Values = HairPalette },
                new() { Title = "Clothing", QueryParameter = "bodyColor", Values = OtherPalette },
            ]
        };

        /// <summary>
        /// Accessories and mask skip randomisation, so random avatars of this style never have
        /// them. A user can still pick them.
        /// </summary>
        public static AvatarStyle OpenPeeps = new()
        {
            Name = "open-peeps",
            Options =
            [
                new() { Title = "Background", QueryParameter = "backgroundColor", Values = BackgroundPalette },
                new() { Title = "Head", QueryParameter = "head", Values = ["afro", "bangs", "bangs2", "bantuKnots", "bear", "bun", "bun2", "buns", "cornrows", "cornrows2", "dreads1", "dreads2", "flatTop", "flatTopLong", "grayBun", "grayMedium", "grayShort", "hatBeanie", "hatHip", "hijab", "long", "longAfro", "longBangs", "longCurly", "medium1", "medium2", "medium3", "mediumBangs", "mediumBangs2", "mediumBangs3", "mediumStraight", "mohawk", "mohawk2", "noHair1", "noHair2", "noHair3", "pomp", "shaved1", "shaved2", "shaved3", "short1", "short2", "short3", "short4", "short5", "turban", "twists", "twists2"] },
                new() { Title = "Face", QueryParameter = "face", Values = ["angryWithFang", "awe", "blank", "calm", "cheeky", "concerned", "concernedFear", "contempt", "cute", "cyclops", "driven", "eatingHappy", "explaining", "eyesClosed", "fear", "hectic", "lovingGrin1", "lovingGrin2", "monster", "old", "rage", "serious", "smile", "smileBig", "smileLOL", "smileTeethGap", "solemn", "suspicious", "tired", "veryAngry"] },
                new() { Title = "Facial Hair", QueryParameter = "facialHair", Values = [null, "chin", "full", "full2", "full3", "full4", "goatee1", "goatee2", "moustache1", "moustache2", "moustache3", "moustache4", "moustache5", "moustache6", "moustache7", "moustache8", "moustache9"], IsProbabilityType = true },
                new() { Title = "Accessories", QueryParameter = "accessories", Values = [null, "eyepatch", "glasses", "glasses2", "glasses3", "glasses4", "glasses5", "sunglasses", "sunglasses2"], IsProbabilityType = true, SkipRandomization = true },
                new() { Title = "Mask", QueryParameter = "mask", Values = [null, "medicalMask", "respirator"], IsProbabilityType = true, SkipRandomization = true },
                new() { Title = "Skin", QueryParameter = "skinColor", Values = SkinPalette },
                new() { Title = "Hair Color", QueryParameter = "hairColor", Values = HairPalette },
                new() { Title = "Clothing", QueryParameter = "clothingColor", Values = OtherPalette },
            ]
        };

        /// <summary>
        /// Every option here takes part in randomisation.
        /// </summary>
        public static AvatarStyle Personas = new()
        {
            Name = "personas",
            Options =
            [
                new() { Title = "Background", QueryParameter = "backgroundColor", Values = BackgroundPalette },
                new() { Title = "Hair", QueryParameter = "hair", Values = ["long", "sideShave", "shortCombover", "curlyHighTop", "bobCut", "curly", "pigtails", "curlyBun", "buzzcut", "bobBangs", "bald", "balding", "cap", "bunUndercut", "fade", "beanie", "straightBun", "extraLong", "shortComboverChops", "mohawk"] },
                new() { Title = "Eyes", QueryParameter = "eyes", Values = ["open", "sleep", "wink", "glasses", "happy", "sunglasses"] },
                new() { Title = "Nose", QueryParameter = "nose", Values = ["mediumRound", "smallRound", "wrinkles"] },
                new() { Title = "Mouth", QueryParameter = "mouth", Values = ["smile", "frown", "surprise", "pacifier", "bigSmile", "smirk", "lips"] },
                new() { Title = "Facial Hair", QueryParameter = "facialHair", Values = [null, "beardMustache", "pyramid", "walrus", "goatee", "shadow", "soulPatch"], IsProbabilityType = true },
                new() { Title = "Body", QueryParameter = "body", Values = ["squared", "rounded", "small", "checkered"] },
                new() { Title = "Skin", QueryParameter = "skinColor", Values = SkinPalette },
                new() { Title = "Hair Color", QueryParameter = "hairColor", Values = HairPalette },
                new() { Title = "Clothing", QueryParameter = "clothingColor", Values = OtherPalette },
            ]
        };

        /// <summary>
        /// Order matters. Styles[0] is the builder's default, and DestructUrl takes the first name
        /// in this order that the URL contains.
        /// </summary>
        public static AvatarStyle[] Styles = [MiniAvs, OpenPeeps, Personas];
    }

    public class AvatarStyle
    {
        public required string Name { get; set; }

        /// <summary>
        /// Randomize emits fragments in this order, so it sets the parameter order of a generated
        /// URL.
        /// </summary>
        public required AvatarOption[] Options { get; set; }
    }

    public class AvatarOption
    {
        public required string Title { get; init; }

        /// <summary>
        /// Every null entry shown sits at index 0, so SkipRandomization always lands on none.
        /// </summary>
        public required string[] Values;

        public required string QueryParameter { get; init; }

        /// <summary>
        /// Adds a companion Probability=100 pair, so a chosen feature is always drawn rather than
        /// left to chance.
        /// </summary>
        public bool IsProbabilityType { get; init; } = false;

        public bool SkipRandomization { get; init; } = false;

        /// <summary>
        /// Example: Mustache index 4 gives mustache=freddy&amp;mustacheProbability=100, and Head
        /// index 1 gives head=wide. A null entry gives an empty string, not null. An index outside
        /// Values throws IndexOutOfRangeException.
        /// </summary>
        public string ForSelection(int i)
        {
            var selection = Values[i];
            if (selection == null)
            {
                return string.Empty;
            }

            return IsProbabilityType
                ? $"{QueryParameter}={selection}&{QueryParameter}Probability=100"
                : $"{QueryParameter}={selection}";
        }

        /// <summary>
        /// Random.Shared.Next(Values.Length) returns 0 to Length-1 with equal chance, so a null
        /// entry is as likely as any feature. Returns the key together with its fragment.
        /// </summary>
        public (string, string) RandomSelection() => (
            QueryParameter,
            ForSelection(SkipRandomization ? 0 : System.Random.Shared.Next(Values.Length)));
    }
}
