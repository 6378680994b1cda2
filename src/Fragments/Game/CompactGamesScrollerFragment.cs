/*
 * Lays out a sequence of games as compact cards in one horizontal scroller, with each card wrapped
 * in a div of class mr-3 for spacing. Games must be set before render: it is enumerated afresh on
 * each render, and a null value throws when iterated.
 */
using Kallax.Shared.Model;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace QuaroZo.Client.Fragments.Game
{
    public class CompactGamesScrollerFragment : ComponentBase
    {
        [Parameter]
        public IEnumerable<GameMeta> Games { get; set; } = null!;

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<HorizontalScrollerFragment>(0);
            __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
                foreach (var game in Games)
                {
                    __builder2.OpenElement(2, "div");
                    __builder2.AddAttribute(3, "class", "mr-3");
                    __builder2.OpenComponent<CompactGameFragment>(4);
                    __builder2.AddComponentParameter(5, "Game", game);
                    __builder2.CloseComponent();
                    __builder2.CloseElement();
                }
            }
            ));
            __builder.CloseComponent();
        }
    }
}
