/*
 * Keeps an avatar URL in step with a per-style set of query fragments, so the user can switch
 * styles, pick option values or randomise. DestructUrl parses a URL into selectedStyle and
 * parameters. GenerateAvatarUrl rebuilds a URL from them. Each change follows the same path: parse
 * or edit, then rebuild, then raise AvatarChanged. The avatars dictionary keeps one URL per style,
 * so leaving a style and returning restores its choices.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using QuaroZo.Client.Pages.Settings.Services;
using QuaroZo.Client.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaroZo.Client.Pages.Settings.Components;

public partial class AvatarBuilderComponent
{
    [Parameter] public required string Avatar { get; set; }

    [Parameter] public EventCallback<string> AvatarChanged { get; set; }

    /// <summary>
    /// Holds one URL per style. OnStyleSelected writes the current choices back here before it
    /// switches, and DestructUrl reads them again on return.
    /// </summary>
    public Dictionary<AvatarStyle, string> avatars = new Dictionary<AvatarStyle, string>();

    /// <summary>
    /// Keyed by the option's query parameter. Each value is a whole fragment such as head=wide, so
    /// the values alone can be joined into a query.
    /// </summary>
    public Dictionary<string, string> parameters = new Dictionary<string, string>();

    private AvatarStyle selectedStyle = AvatarUtil.Styles[0];

    /// <summary>
    /// The style name fills the first slot and the &amp;-joined fragments fill the second.
    /// </summary>
    private string endpoint = "https://api.dicebear.com/9.x/{0}/svg?{1}";

    protected override async Task OnInitializedAsync()
    {
        // Parsing first sets the selected style and its entry in avatars, so the loop only gives
        // random URLs to the other styles.
        await DestructUrl(Avatar);
        foreach (var style in AvatarUtil.Styles)
        {
            if (!avatars.ContainsKey(style))
            {
                avatars[style] = Randomize(style);
            }
        }
    }

    public async Task Randomize()
    {
        foreach (var style in AvatarUtil.Styles)
        {
            avatars[style] = Randomize(style);
        }

        // Reloads parameters from the current style's new random URL, so later edits start from
        // it.
        await DestructUrl(avatars[selectedStyle]);

        Avatar = GenerateAvatarUrl(selectedStyle, parameters.Values);
        await AvatarChanged.InvokeAsync(Avatar);
    }

    private string Randomize(AvatarStyle style)
    {
        var parameters = new List<string>();

        foreach (var option in style.Options)
        {
            var keyValue = option.RandomSelection();
            if (keyValue.Item2 != null) parameters.Add(keyValue.Item2);
        }

        return GenerateAvatarUrl(style, parameters);
    }

    private IEnumerable<(int, string, bool)> WithOptions(AvatarOption selector)
    {
        // Builds a base URL without this option, so each yielded URL differs from the current one
        // only in this option. Example: with head=wide and eyes=happy chosen and selector head,
        // the base ends in ?eyes=happy; index 0 yields ?eyes=happy&head=normal, flagged false.
        var baseAvatar = GenerateAvatarUrl(
            selectedStyle,
            parameters
                .Where(e => e.Key != selector.QueryParameter)
                .Select(e => e.Value)
        );

        var selected = parameters.GetValueOrDefault(selector.QueryParameter, string.Empty);
        for (int i = 0; i < selector.Values.Length; ++i)
        {
            var option = selector.ForSelection(i);
            yield return (i, baseAvatar + '&' + option, option == selected);
        }
    }

    private async Task OnSelection(AvatarOption selector, int i)
    {
        var key = selector.QueryParameter;
        var value = selector.ForSelection(i);
        if (value == null)
        {
            parameters.Remove(key);
        }
        else
        {
            parameters[key] = value;
        }

        // Every selection rebuilds Avatar and fires AvatarChanged, including each one that
        // DestructUrl replays while parsing.
        Avatar = GenerateAvatarUrl(selectedStyle, parameters.Values);
        await AvatarChanged.InvokeAsync(Avatar);
    }

    private string GenerateAvatarUrl(AvatarStyle style, IEnumerable<string> parameters)
    {
        return string.Format(endpoint, style.Name, string.Join("&", parameters));
    }

    private async Task OnStyleSelected(AvatarStyle style)
    {
        avatars[selectedStyle] = GenerateAvatarUrl(selectedStyle, parameters.Values);
        selectedStyle = style;

        await DestructUrl(avatars[style]);
        Avatar = GenerateAvatarUrl(selectedStyle, parameters.Values);
        await AvatarChanged.InvokeAsync(Avatar);
    }

    private async Task DestructUrl(string url)
    {
        foreach (var style in AvatarUtil.Styles)
        {
            // A plain substring test, so the first style in Styles whose name occurs anywhere in
            // the URL wins. If no style matches, nothing changes.
            if (url.Contains(style.Name))
            {
                Console.WriteLine($"{url} contains {style.Name}");
                selectedStyle = style;
                parameters.Clear();

                var optionParameters = style.Options.ToDictionarySafe(e => e.QueryParameter);

                // A URL that holds a style name but no '?' has no second piece, and First throws
                // InvalidOperationException.
                var keyValues = url.Split('?').Skip(1).First().Split('&'); // Urls cant start with a query parameter
                foreach (var keyValue in keyValues)
                {
                    var key = keyValue.Split('=').First();
                    // Pairs whose key names no option, such as a mustacheProbability companion,
                    // are skipped. OnSelection rebuilds that companion from the main pair.
                    if (optionParameters.TryGetValue(key, out var option))
                    {
                        var valueString = keyValue.Split('=').Skip(1).FirstOrDefault();
                        // Only values listed in option.Values are taken. A pair without '=' gives
                        // a null value, which matches a null entry in Values.
                        var valueIndex = Array.IndexOf(option.Values, valueString);
                        if (valueIndex != -1)
                            await OnSelection(option, valueIndex);
                    }
                }
                avatars[style] = GenerateAvatarUrl(style, parameters.Values);
                return;
            }
        }
    }
}
