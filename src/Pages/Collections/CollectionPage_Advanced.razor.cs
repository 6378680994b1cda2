/*
 * Loads the signed-in user's board game entities and shows them in a MudDataGrid, with a settings
 * table above it for renaming or hiding columns and toolbar buttons for CSV download and
 * fullscreen. Both the settings table and the grid are built by hand in BuildRenderTree from one
 * shared Columns array. Flipping a switch changes a column's Hidden flag, and ColoumnMeta passes
 * that change to the grid column it captured by reference. OnInitializedAsync fills Elements.
 * OnDownloadClick reads the grid's rendered columns and filtered rows and turns them into CSV text
 * through each column's lazily compiled selector.
 */
using Blazored.LocalStorage;
using QuaroZo.Client.AppStates;
using QuaroZo.Client.DataStores;
using QuaroZo.Client.DataStores.Model;
using QuaroZo.Client.Layouts;
using QuaroZo.Client.Utils;
using Kallax.Shared.Model;
using Kallax.Shared.Primitives;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using System.Linq.Expressions;
using System.Text;

namespace QuaroZo.Client.Pages.Collections
{
    /// <summary>
    /// Only authorized users can open the page, at /collection/beta, inside MainLayout; there is no
    /// Razor markup, so all output comes from the BuildRenderTree override.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/collection/beta")]
    public class CollectionPage_Advanced : ComponentBase
    {
        /// <summary>
        /// Inner SVG markup strings are given to MudButton as StartIcon; the toolbar picks one of
        /// the two fullscreen icons from isFullscreen.
        /// </summary>
        private const string DownloadIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M5,20h14v-2H5V20z M19,9h-4V3H9v6H5l7,7L19,9z\"/></g>";
        private const string FullscreenExitIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M5 16h3v3h2v-5H5v2zm3-8H5v2h5V5H8v3zm6 11h2v-3h3v-2h-5v5zm2-11V5h-2v5h5V8h-3z\"/>";
        private const string FullscreenIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7 14H5v5h5v-2H7v-3zm-2-4h2V7h3V5H5v5zm12 7h-3v2h5v-5h-2v3zM14 5v2h3v3h2V5h-5z\"/>";

        /// <summary>
        /// Services injected by Blazor; required lets the class build without constructor arguments
        /// while Inject assigns them before initialization.
        /// </summary>
        [Inject] public required IAccountAppState accountAppState { get; set; }
        [Inject] public required IGameEntityStore gameEntityStore { get; set; }
        [Inject] public required IDataStore<Collection> collectionStore { get; set; }
        [Inject] public required ISaveFileUtil saveFile { get; set; }
        [Inject] public required IFullscreenUtil fullscreen { get; set; }
        /// <summary>
        /// Starts empty, so the grid shows NoRecordsContent until OnInitializedAsync assigns the
        /// loaded entities; it stays empty when any lookup in that chain returns null.
        /// </summary>
        private IEnumerable<GameEntity> Elements = [];

        /// <summary>
        /// Filled by the reference capture on the grid after it renders; it is null until then,
        /// which is why OnDownloadClick checks it first.
        /// </summary>
        private MudDataGrid<GameEntity> DataGrid = null!;

        /// <summary>
        /// One shared array drives both the settings table rows and the grid columns, and its order
        /// sets the first column order. Each entry's Type picks a branch in the Columns render
        /// loop, so an entry whose T has no branch there gets no grid column. The Added selector
        /// runs DateOnly.Parse on every row, so AddedDate must hold parsable date text.
        /// </summary>
        private BaseColoumn[] Columns { get; set; } = [
            new ColoumnMeta<string>() { Title = "Title", Selector = (x) => x.Meta.Title, Visible = true, Description = "The name of the board game." },
            new ColoumnMeta<string>() { Title = "Title - Primary", Selector = (x) => x.Meta.PrimaryTitle, Visible = false, Description = "The primary name of the board game." },
            new ColoumnMeta<string>() { Title = "Title - Secondary", Selector = (x) => x.Meta.SecondaryTitle, Visible = false, Description = "The secondary or sub-title of the board game." },
            new ColoumnMeta<int>() { Title = "Players - minimum", Alias = "Players ↓", Selector = (x) => x.Meta.Players.Minimum, Visible = true, Description = "The minimum number of players needed to play the game, according to the rules." },
            new ColoumnMeta<int>() { Title = "Players - maximum", Alias = "Players ↑", Selector = (x) => x.Meta.Players.Maximum, Visible = true, Description = "The maximum number of players who can play at the same time, according to the rules." },
            new ColoumnMeta<int>() { Title = "Players - best mininum", Alias = "Players ↓", Selector = (x) => x.Meta.PlayersRecommended.Minimum, Visible = false, Description = "Minimum number of players suggested for the best experience, community recommendation." },
            new ColoumnMeta<int>() { Title = "Players - best maximum", Alias = "Players ↑", Selector = (x) => x.Meta.PlayersRecommended.Maximum, Visible = false, Description = "Maximum number of players suggested for the best experience, community recommendation." },
            new ColoumnMeta<int>() { Title = "Playtime - mininum", Alias = "Playtime ↓", Selector = (x) => x.Meta.Playtime.Minimum, Visible = true, Description = "The shortest estimated time to complete the game, in minutes." },
            new ColoumnMeta<int>() { Title = "Playtime - maximum", Alias = "Playtime ↑", Selector = (x) => x.Meta.Playtime.Maximum, Visible = true, Description = "The longest estimated time to complete the game, in minutes." },
            new ColoumnMeta<Complexity>() { Title = "Complexity", Selector = (x) => x.Meta.Complexity, Visible = true, Description = "The difficulty or learning curve of the game." },
            new ColoumnMeta<DateOnly>() { Title = "Added", Selector = (x) => DateOnly.Parse(x.Instance.AddedDate), Visible = false, Description = "The date when this copy of the game was added to the collection." },
        ];

        /// <summary>
        /// Sets the grid height and the fullscreen icon; OnFullscreenClick flips it only after the
        /// fullscreen call has finished.
        /// </summary>
        private bool isFullscreen = false;

        /// <summary>
        /// Sequence numbers are fixed literals because Blazor's diff matches frames by them. Every
        /// call site keeps its own number, and the helper methods open a region so their inner
        /// numbers can restart at 0.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "mud-container mud-container-maxwidth-md mt-n14");

            builder.OpenComponent<MudPaper>(2);
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(paperBuilder =>
            {
                paperBuilder.OpenComponent<MudExpansionPanels>(4);
                paperBuilder.AddAttribute(5, "ChildContent", (RenderFragment)(panelsBuilder =>
                {
                    panelsBuilder.OpenComponent<MudExpansionPanel>(6);
                    panelsBuilder.AddAttribute(7, "TitleContent", (RenderFragment)(titleBuilder =>
                    {
                        titleBuilder.OpenComponent<MudText>(8);
                        titleBuilder.AddAttribute(9, "Typo", Typo.h6);
                        titleBuilder.AddAttribute(10, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(11, "Settings")));
                        titleBuilder.CloseComponent();
                    }));
                    panelsBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(contentBuilder =>
                    {
                        contentBuilder.OpenComponent<MudText>(13);
                        contentBuilder.AddAttribute(14, "ChildContent", (RenderFragment)(textBuilder =>
                        {
                            textBuilder.AddMarkupContent(15,
                                "Customize your collection view by selecting which columns to display. " +
                                "Show or hide specific information to browse and manage your collection according to your preferences. " +
                                "You can <b>alias</b> a field to change how it appears in the table.");
                        }));
                        contentBuilder.CloseComponent();

                        // The table's Items are the same BaseColoumn objects the grid uses, so
                        // edits made in its rows change the grid's column settings directly.
                        contentBuilder.OpenComponent<MudTable<BaseColoumn>>(16);
                        contentBuilder.AddAttribute(17, "Items", this.Columns);
                        contentBuilder.AddAttribute(18, "Dense", true);
                        contentBuilder.AddAttribute(19, "Hover", true);
                        contentBuilder.AddAttribute(20, "Bordered", true);
                        contentBuilder.AddAttribute(21, "Striped", true);
                        contentBuilder.AddAttribute(22, "Outlined", true);
                        contentBuilder.AddAttribute(23, "Class", "mx-n6 mb-n4 mt-4");
                        contentBuilder.AddAttribute(24, "Elevation", 0);
                        contentBuilder.AddAttribute(25, "HeaderContent", (RenderFragment)(headerBuilder =>
                        {
                            this.BuildHeaderCell(headerBuilder, 26, "Field");
                            this.BuildHeaderCell(headerBuilder, 27, "Alias");
                            this.BuildHeaderCell(headerBuilder, 28, "Type");
                            this.BuildHeaderCell(headerBuilder, 29, "Description");
                            this.BuildHeaderCell(headerBuilder, 30, "Show");
                        }));
                        // RenderFragment<BaseColoumn> gets each column meta as context, so the row
                        // cells read and write that object.
                        contentBuilder.AddAttribute(31, "RowTemplate", (RenderFragment<BaseColoumn>)(context => rowBuilder =>
                        {
                            rowBuilder.OpenComponent<MudTd>(32);
                            rowBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(34, context.Title)));
                            rowBuilder.CloseComponent();

                            rowBuilder.OpenComponent<MudTd>(35);
                            rowBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(cellBuilder =>
                            {
                                cellBuilder.OpenComponent<MudTextField<string>>(37);
                                cellBuilder.AddAttribute(38, "Value", context.Alias);
                                // The callback is created with this as receiver, so after Alias is
                                // set the page renders again and BuildPropertyColumn passes the
                                // new alias as the grid column Title.
                                cellBuilder.AddAttribute(39, "ValueChanged", EventCallback.Factory.Create<string>(this, value => context.Alias = value));
                                cellBuilder.CloseComponent();
                            }));
                            rowBuilder.CloseComponent();

                            rowBuilder.OpenComponent<MudTd>(40);
                            // HumanType turns the column's generic type argument into a label,
                            // e.g. int gives "Whole Number".
                            rowBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(42, this.HumanType(context.Type))));
                            rowBuilder.CloseComponent();

                            rowBuilder.OpenComponent<MudTd>(43);
                            rowBuilder.AddAttribute(44, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(45, context.Description)));
                            rowBuilder.CloseComponent();

                            rowBuilder.OpenComponent<MudTd>(46);
                            rowBuilder.AddAttribute(47, "ChildContent", (RenderFragment)(cellBuilder =>
                            {
                                cellBuilder.OpenComponent<MudSwitch<bool>>(48);
                                cellBuilder.AddAttribute(49, "Color", Color.Primary);
                                cellBuilder.AddAttribute(50, "Value", context.Visible);
                                // Setting Visible sets Hidden to the opposite value; for
                                // ColoumnMeta that calls HideAsync or ShowAsync on the grid
                                // column, if one has been captured.
                                cellBuilder.AddAttribute(51, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => context.Visible = value));
                                cellBuilder.CloseComponent();
                            }));
                            rowBuilder.CloseComponent();
                        }));
                        contentBuilder.CloseComponent();
                    }));
                    panelsBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudDataGrid<GameEntity>>(52);
            builder.AddAttribute(53, "id", "data_grid");
            // Reading Elements on every render is what shows the list that OnInitializedAsync
            // assigns later.
            builder.AddAttribute(54, "Items", this.Elements);
            builder.AddAttribute(55, "SortMode", SortMode.Single);
            builder.AddAttribute(56, "ColumnResizeMode", ResizeMode.Column);
            builder.AddAttribute(57, "FilterMode", DataGridFilterMode.ColumnFilterMenu);
            builder.AddAttribute(58, "FilterCaseSensitivity", DataGridFilterCaseSensitivity.CaseInsensitive);
            // Fullscreen takes a smaller fixed offset from the viewport height, so the grid grows
            // to fill the fullscreen element.
            builder.AddAttribute(59, "Height", this.isFullscreen ? "calc(100vh - 75px)" : "calc(100vh - 212px)");
            builder.AddAttribute(60, "Dense", true);
            builder.AddAttribute(61, "Striped", true);
            builder.AddAttribute(62, "Hover", true);
            builder.AddAttribute(63, "Filterable", true);
            builder.AddAttribute(64, "DragDropColumnReordering", true);
            builder.AddAttribute(65, "ShowMenuIcon", false);
            // The grid-level setting is false, while each PropertyColumn built in
            // BuildPropertyColumn sets its own Hideable to true.
            builder.AddAttribute(66, "Hideable", false);
            builder.AddAttribute(67, "Bordered", true);
            builder.AddAttribute(68, "ShowFilterIcons", false);
            builder.AddAttribute(69, "ToolBarContent", (RenderFragment)(toolbarBuilder =>
            {
                toolbarBuilder.OpenComponent<MudText>(70);
                toolbarBuilder.AddAttribute(71, "Typo", Typo.h6);
                toolbarBuilder.AddAttribute(72, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(73, "Collection")));
                toolbarBuilder.CloseComponent();

                toolbarBuilder.OpenComponent<MudSpacer>(74);
                toolbarBuilder.CloseComponent();

                toolbarBuilder.OpenComponent<MudButton>(75);
                toolbarBuilder.AddAttribute(76, "Variant", Variant.Text);
                toolbarBuilder.AddAttribute(77, "StartIcon", DownloadIcon);
                toolbarBuilder.AddAttribute(78, "Color", Color.Default);
                // The handlers are async void, so the EventCallback treats them as plain Actions
                // and cannot await them; OnFullscreenClick therefore calls StateHasChanged itself
                // after it toggles.
                toolbarBuilder.AddAttribute(79, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnDownloadClick));
                toolbarBuilder.CloseComponent();

                toolbarBuilder.OpenComponent<MudButton>(80);
                toolbarBuilder.AddAttribute(81, "Variant", Variant.Text);
                toolbarBuilder.AddAttribute(82, "StartIcon", this.isFullscreen ? FullscreenExitIcon : FullscreenIcon);
                toolbarBuilder.AddAttribute(83, "Color", Color.Default);
                toolbarBuilder.AddAttribute(84, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, this.OnFullscreenClick));
                toolbarBuilder.CloseComponent();
            }));
            builder.AddAttribute(85, "Columns", (RenderFragment)(columnsBuilder =>
            {
                // The selection checkbox column gets no Tag, so OnDownloadClick's
                // Tag-as-BaseColoumn filter leaves it out of the export.
                columnsBuilder.OpenComponent<SelectColumn<GameEntity>>(86);
                columnsBuilder.CloseComponent();

                // Each branch closes the generic type for PropertyColumn and has its own sequence
                // number because the component type differs. Several columns of the same type
                // share one region sequence, as a loop in Razor markup would.
                foreach (var f in this.Columns)
                {
                    if (f.Type == typeof(string))
                    {
                        this.BuildPropertyColumn<string>(columnsBuilder, 87, f);
                    }
                    else if (f.Type == typeof(int))
                    {
                        this.BuildPropertyColumn<int>(columnsBuilder, 88, f);
                    }
                    else if (f.Type == typeof(double))
                    {
                        this.BuildPropertyColumn<double>(columnsBuilder, 89, f);
                    }
                    else if (f.Type == typeof(IsoCountry))
                    {
                        this.BuildPropertyColumn<IsoCountry>(columnsBuilder, 90, f);
                    }
                    else if (f.Type == typeof(Complexity))
                    {
                        this.BuildPropertyColumn<Complexity>(columnsBuilder, 91, f);
                    }
                    else if (f.Type == typeof(DateOnly))
                    {
                        // Passing false removes the filter for the Added column; the other
                        // branches pass null and so keep the grid's Filterable setting.
                        this.BuildPropertyColumn<DateOnly>(columnsBuilder, 92, f, false);
                    }
                }
            }));
            // Shown when Items is empty, which includes every early return in OnInitializedAsync.
            builder.AddAttribute(93, "NoRecordsContent", (RenderFragment)(emptyBuilder =>
            {
                this.BuildNotice(emptyBuilder, 94, Typo.h3, "pt-8", "(⊙＿⊙')");
                this.BuildNotice(emptyBuilder, 95, Typo.h5, "pb-8", "I got nothing to show you.");
            }));
            builder.AddAttribute(96, "LoadingContent", (RenderFragment)(loadingBuilder =>
            {
                this.BuildNotice(loadingBuilder, 97, Typo.h3, "pt-8", "( ꈍᴗꈍ)");
                this.BuildNotice(loadingBuilder, 98, Typo.h5, "pb-8", "Finding something good for you.");
            }));
            // The captured grid is what OnDownloadClick reads RenderedColumns and FilteredItems
            // from.
            builder.AddComponentReferenceCapture(99, value => this.DataGrid = (MudDataGrid<GameEntity>)value);
            builder.CloseComponent();

            builder.CloseElement();
        }

        /// <summary>
        /// The region scopes the inner numbers 0 to 2, so each header call only needs its own outer
        /// number (26 to 30).
        /// </summary>
        private void BuildHeaderCell(RenderTreeBuilder builder, int sequence, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudTh>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(cellBuilder => cellBuilder.AddContent(2, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Writes one centered gray line in the given typography and CSS class; it is called twice
        /// each for the empty and loading placeholders.
        /// </summary>
        private void BuildNotice(RenderTreeBuilder builder, int sequence, Typo typo, string cssClass, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudText>(0);
            builder.AddAttribute(1, "Typo", typo);
            builder.AddAttribute(2, "Class", cssClass);
            builder.AddAttribute(3, "Style", "color:" + Colors.Gray.Lighten1 + ";");
            builder.AddAttribute(4, "Align", Align.Center);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(6, text)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// The cast to ColoumnMeta&lt;T&gt; matches because the caller picks T by comparing
        /// column.Type, which is typeof(T). Tag stores the meta so the export can map rendered
        /// columns back to it. Title uses Alias when it is not null, and Filterable is set only
        /// when a value is passed.
        /// </summary>
        private void BuildPropertyColumn<T>(RenderTreeBuilder builder, int sequence, BaseColoumn column, bool? filterable = null)
        {
            var typedColumn = (ColoumnMeta<T>)column;

            builder.OpenRegion(sequence);
            builder.OpenComponent<PropertyColumn<GameEntity, T>>(0);
            builder.AddAttribute(1, "Tag", column);
            builder.AddAttribute(2, "Property", typedColumn.Selector);
            builder.AddAttribute(3, "Title", column.Alias ?? column.Title);
            builder.AddAttribute(4, "Hideable", true);
            if (filterable != null)
            {
                builder.AddAttribute(5, "Filterable", filterable);
            }
            // The captured PropertyColumn goes to the Parent setter, which on first assignment
            // applies the column's current hidden state. For example, "Title - Primary" starts
            // with Visible false and so gets HideAsync.
            builder.AddComponentReferenceCapture(6, value => typedColumn.Parent = (PropertyColumn<GameEntity, T>)value);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Loads in a chain: current account, then its collection by CollectionRef, then that
        /// collection's game entities. It returns early when RenderingUtil.IsServer() is true or
        /// when a step yields null, leaving Elements empty.
        /// </summary>
        protected async override Task OnInitializedAsync()
        {
            if (RenderingUtil.IsServer())
            {
                return;
            }

            var self = await accountAppState.Self();
            if (self == null)
            {
                return;
            }

            var collection = await this.collectionStore.Get(self.CollectionRef);
            if (collection == null)
            {
                return;
            }

            // Blazor renders again once OnInitializedAsync completes, and that render hands the
            // new list to the grid.
            this.Elements = await this.gameEntityStore.Get(collection);
        }

        /// <summary>
        /// Enters fullscreen on the element with id "data_grid", the id given to the grid at
        /// sequence 53, or exits when already fullscreen. Then it flips the flag and renders so the
        /// height and icon follow.
        /// </summary>
        private async void OnFullscreenClick()
        {
            if (this.isFullscreen)
            {
                await this.fullscreen.ExitFullscreen();
            }
            else
            {
                await this.fullscreen.EnterFullscreen("data_grid");
            }

            this.isFullscreen = !this.isFullscreen;
            this.StateHasChanged();
        }

        /// <summary>
        /// Exports what the grid shows. RenderedColumns keeps the current drag-and-drop order,
        /// columns with Visible false are skipped, and FilteredItems applies the active column
        /// filters. It does nothing before the grid reference is captured.
        /// </summary>
        private async void OnDownloadClick()
        {
            if (this.DataGrid == null)
            {
                return;
            }

            // Tag as BaseColoumn gives null for columns without a meta Tag, such as the selection
            // column, and the null check drops them.
            var columns = this.DataGrid.RenderedColumns.Select(e => e.Tag as BaseColoumn).Where(e => e != null && e.Visible).ToArray();
            var rows = this.DataGrid.FilteredItems;

            var sb = new StringBuilder();
            // The header cells use Alias when set, otherwise Title, matching the grid headers.
            sb.AppendLine(string.Join(",", columns.Select(e => EscapeCsvField(e!.Alias ?? e.Title))));
            foreach (var item in rows)
            {
                // Each cell is GetValue's string form, e.g. a maximum of 4 players becomes "4" and
                // a Complexity value becomes its enum name.
                sb.AppendLine(string.Join(",", columns.Select(column => EscapeCsvField(column!.GetValue(item)))));
            }

            var self = await this.accountAppState.Self();
            // A user named "user1" gets "user1_kallax.csv"; without an account the fixed fallback
            // name is used.
            var name = self != null ? self.Name + "_kallax.csv" : "kallax_export.csv";
            // The CSV text and file name go to ISaveFileUtil, which handles the actual saving.
            await this.saveFile.SaveFile(name, sb.ToString());
        }

        /// <summary>
        /// Checks exact types in order: float and double both give "Decimal Number", any enum type
        /// gives "Choice", and null or any type not listed gives "Other".
        /// </summary>
        public string HumanType(Type type)
        {
            if (type == null)
            {
                return "Other";
            }

            if (type == typeof(string))
            {
                return "Text";
            }

            if (type == typeof(int))
            {
                return "Whole Number";
            }

            if (type == typeof(float))
            {
                return "Decimal Number";
            }

            if (type == typeof(double))
            {
                return "Decimal Number";
            }

            if (type == typeof(DateTime))
            {
                return "Date and Time";
            }

            if (type == typeof(DateOnly))
            {
                return "Date";
            }

            if (type.IsEnum)
            {
                return "Choice";
            }

            return "Other";
        }

        /// <summary>
        /// Null or empty input becomes an empty field, so a missing value leaves nothing between
        /// the commas.
        /// </summary>
        private static string EscapeCsvField(string field)
        {
            if (string.IsNullOrEmpty(field))
            {
                return string.Empty;
            }

            // Escape double quotes by replacing them with two double quotes
            var escapedField = field.Replace("\"", "\"\"");

            // If the field contains a comma or a double quote, enclose it in double quotes
            if (escapedField.Contains(",") || escapedField.Contains("\""))
            {
                // For example, a,"b" becomes "a,""b""" after the doubling step and the wrapping
                // quotes.
                return $"\"{escapedField}\"";
            }

            return escapedField;
        }

        /// <summary>
        /// Meta data about a single board game collection coloumn
        /// </summary>
        private abstract class BaseColoumn
        {
            /// <summary>
            /// Protected so ColoumnMeta's Parent setter can read the state without going through
            /// the Hidden override and its Hide/Show calls.
            /// </summary>
            protected bool hidden = false;
            public required string Title { get; set; }
            public string? Alias { get; set; }
            public required string Description { get; set; }
            public abstract Type Type { get; }
            /// <summary>
            /// Visible only inverts Hidden and goes through the virtual property, so a subclass
            /// override of Hidden also runs when the settings switch sets Visible.
            /// </summary>
            public virtual bool Visible
            {
                get
                {
                    return !this.Hidden;
                }
                set
                {
                    this.Hidden = !value;
                }
            }
            public virtual bool Hidden
            {
                get
                {
                    return this.hidden;
                }
                set
                {
                    this.hidden = value;
                }
            }
            /// <summary>
            /// Used by the CSV export to turn one entity's value in this column into text.
            /// </summary>
            public abstract string GetValue(GameEntity entity);
        }

        /// <summary>
        /// Ties a typed selector to the grid PropertyColumn it produced, so that visibility changes
        /// and exports both go through this object.
        /// </summary>
        private class ColoumnMeta<T> : BaseColoumn
        {
            /// <summary>
            /// Assigned by the render tree's reference capture in BuildPropertyColumn.
            /// </summary>
            private PropertyColumn<GameEntity, T>? parent;
            /// <summary>
            /// Caches the compiled Selector so each column compiles its expression at most once.
            /// </summary>
            private Func<GameEntity, T>? selectorFunc;

            public override Type Type { get => typeof(T); }

            /// <summary>
            /// The grid column for this meta; its setter also syncs the column's first visibility.
            /// </summary>
            public PropertyColumn<GameEntity, T>? Parent
            {
                get => parent;
                set
                {
                    // Only the first assignment (parent still null) pushes the stored hidden state
                    // to the new column; later captures just replace the reference. The returned
                    // tasks are not awaited.
                    if (this.parent == null && this.hidden)
                    {
                        value?.HideAsync();
                    }
                    else if (this.parent == null)
                    {
                        value?.ShowAsync();
                    }

                    this.parent = value;
                }
            }

            /// <summary>
            /// The expression tree serves as the grid's Property, and GetValue compiles it for
            /// export.
            /// </summary>
            public required Expression<Func<GameEntity, T>> Selector { get; set; }

            /// <summary>
            /// Overrides Hidden so changing visibility also hides or shows the grid column.
            /// </summary>
            public override bool Hidden
            {
                get
                {
                    return this.hidden;
                }

                // Before a column is captured, Parent is null, so only the flag changes, and the
                // Parent setter applies it later.
                set
                {
                    this.hidden = value;
                    if (this.hidden)
                    {
                        this.Parent?.HideAsync();
                    }
                    else
                    {
                        this.Parent?.ShowAsync();
                    }
                }
            }

            public override string GetValue(GameEntity entity)
            {
                // ??= compiles on the first call only; later calls reuse the delegate.
                this.selectorFunc ??= this.Selector.Compile();
                // A null selector result becomes an empty string; other values use their ToString.
                return this.selectorFunc(entity)?.ToString() ?? string.Empty;
            }
        }
    }
}
