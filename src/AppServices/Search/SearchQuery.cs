/*
 * Holds the criteria of one game search. The record struct exposes IsWildcardSearch to choose
 * between cache-based and collection-scoped search. It can render the criteria as text and convert
 * them to the gRPC request message that the server-side search receives.
 */
using Kallax.Shared;
using Kallax.Shared.Interfaces;
using Kallax.Shared.Model;

namespace QuaroZo.Client.AppServices.Search;

public record struct SearchQuery(IRef<Collection>[] IncludedCollections,
                                    IRef<Collection>[] ExcludedCollections,
                                    string? TitleQuery,
                                    int? Players,
                                    int? PlayersBest,
                                    int? Playtime,
                                    Complexity[] Complexities,
                                    Tag[] IncludedMechanics,
                                    Tag[] ExcludedMechanics,
                                    Tag[] IncludedCategories,
                                    Tag[] ExcludedCategories)
{
    /// <summary>
    /// True when no collection is included, which makes SearchHandler search the whole local cache
    /// instead of named collections.
    /// </summary>
    public readonly bool IsWildcardSearch => IncludedCollections.Length == 0;

    /// <summary>
    /// The parameterless constructor fills every array with an empty one and every optional filter
    /// with null, meaning no constraint.
    /// </summary>
    public SearchQuery() : this([], [], null, null, null, null, [], [], [], [], []) { }

    /// <summary>
    /// The text joins fields with " |". Tags show their Name, and a null optional value appears as
    /// an empty string.
    /// </summary>
    public override readonly string ToString()
    {
        return $"{nameof(IncludedCollections)}: {string.Join(", ", IncludedCollections.Select(e => e.Identifier))} |" +
               $"{nameof(ExcludedCollections)}: {string.Join(", ", ExcludedCollections.Select(e => e.Identifier))} |" +
               $"{nameof(TitleQuery)}: {TitleQuery} |" +
               $"{nameof(Players)}: {Players} |" +
               $"{nameof(PlayersBest)}: {PlayersBest} |" +
               $"{nameof(Playtime)}: {Playtime} |" +
               $"{nameof(Complexities)}: {string.Join(", ", Complexities.Select(e => e.ToString()))} |" +
               $"{nameof(IncludedMechanics)}: {string.Join(", ", IncludedMechanics.Select(e => e.Name))} |" +
               $"{nameof(ExcludedMechanics)}: {string.Join(", ", ExcludedMechanics.Select(e => e.Name))} |" +
               $"{nameof(IncludedCategories)}: {string.Join(", ", IncludedCategories.Select(e => e.Name))} |" +
               $"{nameof(ExcludedCategories)}: {string.Join(", ", ExcludedCategories.Select(e => e.Name))}";
    }

    public readonly GameMetaSearchQuery AsProto()
    {
        // Repeated protobuf fields are read-only, so they are filled through collection
        // initializers. Tags are sent by Ref, not by Name.
        var result = new GameMetaSearchQuery()
        {
            IncludedCollections = { IncludedCollections.Select(e => e.Identifier) },
            ExcludedCollections = { ExcludedCollections.Select(e => e.Identifier) },
            Complexities = { Complexities },
            IncludedMechanics = { IncludedMechanics.Select(e => e.Ref) },
            ExcludedMechanics = { ExcludedMechanics.Select(e => e.Ref) },
            IncludedCategories = { IncludedCategories.Select(e => e.Ref) },
            ExcludedCategories = { ExcludedCategories.Select(e => e.Ref) },
        };

        // Optional values are copied only when present, since assigning null to a protobuf string
        // field throws. An absent number leaves its message field unset.
        if (TitleQuery != null)
        {
            result.Title = TitleQuery;
        }

        if(Players.HasValue)
        {
            result.Players = Players.Value;
        }

        if(PlayersBest.HasValue)
        {
            result.PlayersBest = PlayersBest.Value;
        }

        if(Playtime.HasValue)
        {
            result.Playtime = Playtime.Value;
        }

        return result;
    }
}
