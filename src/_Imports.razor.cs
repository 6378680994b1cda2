/*
 * Declares a component with no state, parameters or markup.
 */
namespace QuaroZo.Client
{
    #pragma warning disable 1591

    public class _Imports : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        /// <summary>
        /// This adds no frames to the builder, so placing the component on a page renders nothing.
        /// </summary>
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }
        #pragma warning restore 1998
    }
}
#pragma warning restore 1591
