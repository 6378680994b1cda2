/*
 * Drives a two-phase board game collection sync with BoardGameGeek: the user enters a username,
 * GeekSync computes differences, the user picks which changes to apply, and GeekSync applies them.
 * StartProcess passes the username to GeekSync.TriggerSyncronization and gets back a list of step
 * statuses. GeekSync later calls DifferencesReady, which stores the differences and preselects
 * every added and deleted game. Continue saves the username to the account settings, then sends
 * only the selected changes to TriggerResolve; OnImportCompleted ends the flow. Three collapsible
 * sections are switched between by the open flags, and the whole tree is built by hand in
 * BuildRenderTree instead of from Razor markup.
 */
using QuaroZo.Client.AppStates;
using QuaroZo.Client.DataStores.Model;
using QuaroZo.Client.Fragments;
using QuaroZo.Client.Fragments.ASCII;
using QuaroZo.Client.Pages.Collections.Data;
using QuaroZo.Client.Pages.Collections.Services;
using QuaroZo.Client.Utils;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace QuaroZo.Client.Pages.Collections;

/// <summary>
/// Only authenticated users can reach this page; it is served at /collection/sync inside
/// MainLayout.
/// </summary>
[Authorize]
[Layout(typeof(Layouts.MainLayout))]
[Route("/collection/sync")]
public class CollectionSyncPage : ComponentBase
{
    /// <summary>
    /// SVG inner markup passed as the Icon or AdornmentIcon parameter of the components below.
    /// </summary>
    const string UsernameIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M18.32,4.26C16.84,3.05,15.01,2.25,13,2.05v2.02c1.46,0.18,2.79,0.76,3.9,1.62L18.32,4.26z M19.93,11h2.02 c-0.2-2.01-1-3.84-2.21-5.32L18.31,7.1C19.17,8.21,19.75,9.54,19.93,11z M18.31,16.9l1.43,1.43c1.21-1.48,2.01-3.32,2.21-5.32 h-2.02C19.75,14.46,19.17,15.79,18.31,16.9z M13,19.93v2.02c2.01-0.2,3.84-1,5.32-2.21l-1.43-1.43 C15.79,19.17,14.46,19.75,13,19.93z M13,12V7h-2v5H7l5,5l5-5H13z M11,19.93v2.02c-5.05-0.5-9-4.76-9-9.95s3.95-9.45,9-9.95v2.02 C7.05,4.56,4,7.92,4,12S7.05,19.44,11,19.93z\"/></g></g>";
    const string PendingIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>";
    const string AddCircleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm5 11h-4v4h-2v-4H7v-2h4V7h2v4h4v2z\"/>";
    const string RemoveCircleIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm5 11H7v-2h10v2z\"/>";
    const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";
    const string ClearIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 6.41L17.59 5 12 10.59 6.41 5 5 6.41 10.59 12 5 17.59 6.41 19 12 13.41 17.59 19 19 17.59 13.41 12z\"/>";
    const string CheckIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>";
    /// <summary>
    /// Raw attribution markup, rendered unescaped at the bottom of the page by BuildRenderTree.
    /// </summary>
    const string ApiLogo = "<div style=\"text-align: center;\"><a href=\"https://boardgamegeek.com/wiki/page/XML_API_Terms_of_Use\"><img src=\"https://cf.geekdo-images.com/HZy35cmzmmyV9BarSuk6ug__thumb/img/gbE7sulIurZE_Tx8EQJXnZSKI6w=/fit-in/200x150/filters:strip_icc()/pic7779581.png\" alt=\"BoardGameGeek API logo\"></a></div>";

    /// <summary>
    /// GeekSync runs both phases and reports progress through the callbacks this page hands it.
    /// </summary>
    [Inject] public required GeekSync BoardGameSync { get; set; }
    [Inject] public required IAccountAppState accountAppState { get; set; }
    [Inject] public required IBrowserViewportService ViewportService { get; set; }
    /// <summary>
    /// Step lists returned by TriggerSyncronization (pre) and TriggerResolve (post); they are
    /// re-read on every render to draw their alerts.
    /// </summary>
    List<GeekSync.StepStatus> preSteps = [];
    List<GeekSync.StepStatus> postSteps = [];

    /// <summary>
    /// Rows the user has chosen to apply; DifferencesReady fills these with every added and deleted
    /// item, and the table checkboxes replace them.
    /// </summary>
    HashSet<GeekThing> selectedAdd = [];
    HashSet<GameEntity> selectedDelete = [];
    /// <summary>
    /// Null until the first phase succeeds; the differences section is not rendered while it is
    /// null.
    /// </summary>
    GeekSync.Differences diffs;

    /// <summary>
    /// Bound two-way to the username field and saved back to the settings in Continue when it
    /// changed.
    /// </summary>
    string bgg_username = string.Empty;

    /// <summary>
    /// Set once a sync starts so the username field is disabled; reset by DifferencesReady when the
    /// sync fails.
    /// </summary>
    bool started;
    /// <summary>
    /// Expanded state of the differences, pre-step and post-step collapses; openPre starts true so
    /// the username field is shown first.
    /// </summary>
    bool open;
    bool openPre = true;
    bool openPost;

    /// <summary>
    /// Set by OnImportCompleted; shows the closing message under the post-step alerts.
    /// </summary>
    bool completed;

    #region Expanded-tracking
    /// <summary>
    /// Backing flags for the three difference panels, which behave as an accordion.
    /// </summary>
    bool addedOpen, removedOpen, upToDateOpen;
    /// <summary>
    /// Setting any of these properties to true clears the other two, so at most one panel is open;
    /// setting one to false leaves the others closed.
    /// </summary>
    public bool AddedExpanded
    {
        get => addedOpen;
        set
        {
            addedOpen = value;
            if (addedOpen)
            {
                removedOpen = false;
                upToDateOpen = false;
            }
        }
    }
    public bool RemovedExpanded
    {
        get => removedOpen;
        set
        {
            removedOpen = value;
            if (removedOpen)
            {
                addedOpen = false;
                upToDateOpen = false;
            }
        }
    }
    public bool UpToDateExpanded
    {
        get => upToDateOpen;
        set
        {
            upToDateOpen = value;
            if (upToDateOpen)
            {
                removedOpen = false;
                addedOpen = false;
            }
        }
    }
    #endregion Expanded-tracking

    /// <summary>
    /// Loads the stored username so the field starts pre-filled.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // When RenderingUtil.IsServer() reports true, settings are not loaded and the username
        // stays empty; the same check keeps the field disabled in RenderPreSteps.
        if (RenderingUtil.IsServer())
            return;

        var settings = await accountAppState.Settings();
        bgg_username = settings?.BggUsername ?? "";
    }

    /// <summary>
    /// Triggered by the adornment button of the username field.
    /// </summary>
    protected void StartProcess()
    {
        started = true;
        // StateHasChanged is handed over as the refresh callback and DifferencesReady as the
        // completion callback; the returned list is drawn by RenderPreSteps on every render.
        preSteps = BoardGameSync.TriggerSyncronization(bgg_username, StateHasChanged, DifferencesReady);
        StateHasChanged();
    }

    /// <summary>
    /// Completion callback for the first phase; a null argument means no differences were produced.
    /// </summary>
    protected async void DifferencesReady(GeekSync.Differences differences)
    {
        // On null, clearing started re-enables the username field so the user can try again.
        if (differences == null)
        {
            started = false;
            StateHasChanged();
        }
        else
        {
            // Every added and deleted item starts selected, so by default Continue applies all
            // changes.
            diffs = differences;
            selectedAdd = differences.Added.ToHashSet();
            selectedDelete = differences.Deleted.ToHashSet();
            StateHasChanged();
            // The first render shows the finished step alerts; after one second the pre-step
            // section closes and the differences section opens.
            await Task.Delay(TimeSpan.FromSeconds(1));
            openPre = false;
            open = true;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Runs from the button under the difference panels.
    /// </summary>
    protected async Task Continue()
    {
        // update settings if needed..
        var settings = await accountAppState.Settings();
        // The settings are written only when they exist and the entered username differs from the
        // stored one.
        if (settings != null && settings.BggUsername != bgg_username)
        {
            settings.BggUsername = bgg_username;
            await accountAppState.UpdateSettings(settings);
        }

        // Builds a new Differences object holding only the selected rows; NoChanges is not set
        // because those items need no action.
        var differences = new GeekSync.Differences()
        {
            Added = [.. selectedAdd],
            Deleted = [.. selectedDelete]
        };

        // Same callback pattern as StartProcess; the view switches from the differences section to
        // the post-step section.
        postSteps = BoardGameSync.TriggerResolve(differences, StateHasChanged, OnImportCompleted);
        open = false;
        openPost = true;
        StateHasChanged();
    }

    /// <summary>
    /// Completion callback for the second phase.
    /// </summary>
    protected void OnImportCompleted()
    {
        completed = true;
        StateHasChanged();
    }

    /// <summary>
    /// Builds the page tree: title, header, then three collapses stacked in a container, with the
    /// attribution markup after the inner div.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "Collection | IXVOVEL for Board Games")));
        builder.CloseComponent();

        builder.OpenComponent<HeaderParallaxFragment>(2);
        builder.AddComponentParameter(3, "Header", "BGG Import");
        builder.CloseComponent();

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "mud-container mud-container-maxwidth-md pa-2");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "style", "min-height:calc(100vh - 285px);");

        // Each collapse gets its flag together with an ExpandedChanged callback, so toggling from
        // the UI writes back into the same field.
        builder.OpenComponent<MudCollapse>(8);
        builder.AddComponentParameter(9, "Expanded", openPre);
        builder.AddComponentParameter(10, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => openPre = value));
        builder.AddAttribute(11, "ChildContent", (RenderFragment)RenderPreSteps);
        builder.CloseComponent();

        // The differences collapse exists only after DifferencesReady has stored a result.
        if (diffs != null)
        {
            builder.OpenComponent<MudCollapse>(12);
            builder.AddComponentParameter(13, "Expanded", open);
            builder.AddComponentParameter(14, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => open = value));
            builder.AddAttribute(15, "ChildContent", (RenderFragment)RenderDifferences);
            builder.CloseComponent();
        }

        builder.OpenComponent<MudCollapse>(16);
        builder.AddComponentParameter(17, "Expanded", openPost);
        builder.AddComponentParameter(18, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => openPost = value));
        builder.AddAttribute(19, "ChildContent", (RenderFragment)RenderPostSteps);
        builder.CloseComponent();

        builder.CloseElement();
        // Placed after the min-height div is closed, so the attribution sits below the page
        // content.
        builder.AddMarkupContent(20, ApiLogo);
        builder.CloseElement();
    }

    /// <summary>
    /// First section: greeting, username field and one alert per pre-step.
    /// </summary>
    void RenderPreSteps(RenderTreeBuilder builder)
    {
        builder.AddContent(0, EmptyNotice("ʕ•ᴥ•ʔ", "Let's bring some games to the den."));

        builder.OpenComponent<MudTextField<string>>(1);
        builder.AddComponentParameter(2, "Label", "BoardGameGeek username");
        builder.AddComponentParameter(3, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, StartProcess));
        // Disabled while a sync is running or when RenderingUtil.IsServer() is true.
        builder.AddComponentParameter(4, "Disabled", started || RenderingUtil.IsServer());
        builder.AddComponentParameter(5, "Variant", Variant.Outlined);
        builder.AddComponentParameter(6, "Adornment", Adornment.End);
        builder.AddComponentParameter(7, "AdornmentIcon", UsernameIcon);
        builder.AddComponentParameter(8, "Value", bgg_username);
        builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, value => bgg_username = value));
        builder.CloseComponent();

        // The same sequence number is used for every alert; each alert is its own fragment.
        foreach (var step in preSteps)
            builder.AddContent(10, StepAlert(step));
    }

    /// <summary>
    /// Second section: the three difference panels followed by the apply button.
    /// </summary>
    void RenderDifferences(RenderTreeBuilder builder)
    {
        // The pre-step section is closed at this point, so only non-success steps are shown again
        // here as warnings.
        foreach (var step in preSteps.Where(e => e.Severity != Severity.Success))
            builder.AddContent(0, StepAlert(step));

        builder.OpenComponent<MudExpansionPanel>(1);
        builder.AddComponentParameter(2, "Gutters", false);
        builder.AddComponentParameter(3, "Expanded", AddedExpanded);
        builder.AddComponentParameter(4, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => AddedExpanded = value));
        // Each panel title shows the full size of its list, not the number of selected rows.
        builder.AddAttribute(5, "TitleContent", PanelTitle(AddCircleIcon, Color.Success, "Ready to be Added", diffs.Added.Count));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)RenderAdded);
        builder.CloseComponent();

        builder.OpenComponent<MudExpansionPanel>(7);
        builder.AddComponentParameter(8, "Gutters", false);
        builder.AddComponentParameter(9, "Expanded", RemovedExpanded);
        builder.AddComponentParameter(10, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => RemovedExpanded = value));
        builder.AddAttribute(11, "TitleContent", PanelTitle(RemoveCircleIcon, Color.Error, "Ready to be Removed", diffs.Deleted.Count));
        // Removed items are drawn with a selectable table bound to selectedDelete.
        builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
        {
            if (diffs.Deleted.Count == 0)
                content.AddContent(0, EmptyNotice("ʕᵔᴥᵔʔ", "No games will be removed!"));
            else
                RenderEntityTable(content, diffs.Deleted, true, ClearIcon, Color.Error, "Removed");
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudExpansionPanel>(13);
        builder.AddComponentParameter(14, "Gutters", false);
        builder.AddComponentParameter(15, "Expanded", UpToDateExpanded);
        builder.AddComponentParameter(16, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, value => UpToDateExpanded = value));
        builder.AddAttribute(17, "TitleContent", PanelTitle(AddCircleIcon, Color.Info, "Already Up-to-Date", diffs.NoChanges.Count));
        // Up-to-date items are drawn read-only, with no selection.
        builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
        {
            if (diffs.NoChanges.Count == 0)
                content.AddContent(0, EmptyNotice("ʕ•ᴥ•ʔ", "Nothing is syncronized, yet."));
            else
                RenderEntityTable(content, diffs.NoChanges, false, CheckIcon, Color.Info, "Up-to-Date");
        }));
        builder.CloseComponent();

        // Clicking the button calls Continue with the current selections.
        builder.OpenComponent<MudButton>(19);
        builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Continue));
        builder.AddComponentParameter(21, "FullWidth", true);
        builder.AddComponentParameter(22, "Variant", Variant.Outlined);
        builder.AddAttribute(23, "ChildContent", (RenderFragment)(content =>
        {
            // Example: 3 added and 2 deleted with one unchecked gives 4 selected of 5 total, so
            // the label reads "4 out of 5 changes"; with nothing unchecked it reads "all 5
            // changes".
            int selected = selectedAdd.Count + selectedDelete.Count;
            int total = diffs.Added.Count + diffs.Deleted.Count;
            content.OpenElement(0, "p");
            content.AddContent(1, "click here to apply ");
            content.OpenElement(2, "b");
            // Up-to-date items are not counted in either number.
            if (selected == total)
            {
                content.AddContent(3, "all ");
                content.AddContent(4, total);
            }
            else
            {
                content.AddContent(5, selected);
                content.AddContent(6, " out of ");
                content.AddContent(7, total);
            }
            content.AddContent(8, " changes");
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Table of games to add, selectable and bound to selectedAdd; a notice is shown instead when
    /// the list is empty.
    /// </summary>
    void RenderAdded(RenderTreeBuilder builder)
    {
        if (diffs.Added.Count == 0)
        {
            builder.AddContent(0, EmptyNotice("ʕ•ᴥ•ʔ", "No games will be added."));
            return;
        }

        builder.OpenComponent<MudTable<GeekThing>>(1);
        // AddTableDefaults uses sequence numbers 20 to 28, which stay apart from the 1 to 8 used
        // here.
        builder.AddComponentParameter(2, "Items", diffs.Added);
        AddTableDefaults(builder);
        builder.AddComponentParameter(3, "MultiSelection", true);
        // The table shows and updates the page's own set, so Continue sees the user's latest
        // choices.
        builder.AddComponentParameter(4, "SelectedItems", selectedAdd);
        builder.AddComponentParameter(5, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<GeekThing>>(this, value => selectedAdd = value));
        builder.AddAttribute(6, "HeaderContent", (RenderFragment)(header =>
        {
            // Header and row helpers take two sequence numbers each (n and n+1), so callers step
            // by 2: 0, 2, 4 and 6.
            AddSortHeader<GeekThing>(header, 0, x => x.Objectid, "Id");
            AddSortHeader<GeekThing>(header, 2, x => x.Collid, "Cid");
            AddSortHeader<GeekThing>(header, 4, x => x.Name.Text, "Title");
            header.OpenComponent<MudTh>(6);
            header.CloseComponent();
        }));
        builder.AddAttribute(7, "RowTemplate", (RenderFragment<GeekThing>)(thing => row =>
        {
            AddCell(row, 0, "Id", thing.Objectid);
            AddCell(row, 2, "Cid", thing.Collid);
            AddCell(row, 4, "Title", thing.Name.Text);
            AddStatusCell(row, 6, AddIcon, Color.Success, "Added");
        }));
        builder.AddAttribute(8, "PagerContent", Pager);
        builder.CloseComponent();
    }

    /// <summary>
    /// Shared table for removed and up-to-date game entities; the chip icon, color and text are
    /// passed in per list.
    /// </summary>
    void RenderEntityTable(RenderTreeBuilder builder, IEnumerable<GameEntity> items, bool selectable, string chipIcon, Color chipColor, string chipText)
    {
        builder.OpenComponent<MudTable<GameEntity>>(1);
        builder.AddComponentParameter(2, "Items", items);
        AddTableDefaults(builder);
        // Only the removed list is selectable, and its selection always goes into selectedDelete.
        if (selectable)
        {
            builder.AddComponentParameter(3, "MultiSelection", true);
            builder.AddComponentParameter(4, "SelectedItems", selectedDelete);
            builder.AddComponentParameter(5, "SelectedItemsChanged", EventCallback.Factory.Create<HashSet<GameEntity>>(this, value => selectedDelete = value));
        }
        builder.AddAttribute(6, "HeaderContent", (RenderFragment)(header =>
        {
            AddSortHeader<GameEntity>(header, 0, x => x.Meta.ExternalId, "Id");
            AddSortHeader<GameEntity>(header, 2, x => x.Instance.ExternalRef, "Cid");
            AddSortHeader<GameEntity>(header, 4, x => x.Meta.Title, "Title");
            header.OpenComponent<MudTh>(6);
            header.CloseComponent();
        }));
        builder.AddAttribute(7, "RowTemplate", (RenderFragment<GameEntity>)(game => row =>
        {
            AddCell(row, 0, "Id", game.Meta.ExternalId);
            AddCell(row, 2, "Cid", game.Instance.ExternalRef);
            AddCell(row, 4, "Title", game.Meta.Title);
            AddStatusCell(row, 6, chipIcon, chipColor, chipText);
        }));
        builder.AddAttribute(8, "PagerContent", Pager);
        builder.CloseComponent();
    }

    /// <summary>
    /// Third section: one alert per post-step, plus the closing message once completed is set.
    /// </summary>
    void RenderPostSteps(RenderTreeBuilder builder)
    {
        foreach (var step in postSteps)
            builder.AddContent(0, StepAlert(step));

        // completed is set only by OnImportCompleted, so the message appears after the second
        // phase reports completion.
        if (completed)
        {
            builder.OpenComponent<AsciiEmojiBlock>(1);
            builder.AddComponentParameter(2, "Emoji", "ʕᵔᴥᵔʔ");
            builder.AddComponentParameter(3, "Class", "fade-in");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(0, "That bear'ly took any time!<br>\r\n                    You can re-syncronize at any time. ");
                content.OpenElement(1, "a");
                content.AddAttribute(2, "href", "search");
                content.AddContent(3, "Let's enjoy your collection.");
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Renders one step as an alert whose look depends on its Severity and Running state.
    /// </summary>
    static RenderFragment StepAlert(GeekSync.StepStatus step) => builder =>
    {
        builder.OpenComponent<MudAlert>(0);
        builder.AddComponentParameter(1, "Severity", step.Severity);
        // A running step hides the alert icon and shows a small indeterminate spinner in its
        // place.
        builder.AddComponentParameter(2, "NoIcon", step.Running);
        builder.AddComponentParameter(3, "Class", "mb-2 mt-3");
        builder.AddComponentParameter(4, "Dense", true);
        // Steps with Normal severity get the pending icon; other severities use the alert's
        // default icon.
        builder.AddComponentParameter(5, "Icon", step.Severity == Severity.Normal ? PendingIcon : null);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(0, "div");
            content.AddAttribute(1, "class", "d-flex align-center gap-3");
            if (step.Running)
            {
                content.OpenComponent<MudProgressCircular>(2);
                content.AddComponentParameter(3, "Color", Color.Default);
                content.AddComponentParameter(4, "Size", Size.Small);
                content.AddComponentParameter(5, "Indeterminate", true);
                content.CloseComponent();
            }
            content.OpenElement(6, "div");
            content.OpenElement(7, "b");
            content.AddContent(8, step.Header);
            content.CloseElement();
            // A Normal, non-running step shows only its header; any other step also shows its
            // message.
            if (step.Running || step.Severity != Severity.Normal)
            {
                content.OpenElement(9, "p");
                // The message is inserted as markup, so HTML it contains is rendered rather than
                // shown as text.
                content.AddContent(10, (MarkupString)step.Message);
                content.CloseElement();
            }
            content.CloseElement();
            content.CloseElement();
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Panel header: icon and text on the left, and the count pushed to the right by
    /// margin-left:auto in the same color.
    /// </summary>
    static RenderFragment PanelTitle(string icon, Color color, string text, int count) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex flex-row align-center ml-n2");
        builder.OpenComponent<MudIcon>(2);
        builder.AddComponentParameter(3, "Icon", icon);
        builder.AddComponentParameter(4, "Size", Size.Medium);
        builder.AddComponentParameter(5, "Color", color);
        builder.CloseComponent();
        builder.OpenComponent<MudText>(6);
        builder.AddComponentParameter(7, "Typo", Typo.h6);
        builder.AddComponentParameter(8, "Class", "ml-3");
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(content => content.AddContent(0, text)));
        builder.CloseComponent();
        builder.OpenComponent<MudText>(10);
        builder.AddComponentParameter(11, "Typo", Typo.h6);
        builder.AddComponentParameter(12, "Class", "mr-3");
        builder.AddComponentParameter(13, "Color", color);
        builder.AddComponentParameter(14, "Style", "margin-left: auto;");
        builder.AddAttribute(15, "ChildContent", (RenderFragment)(content => content.AddContent(0, count)));
        builder.CloseComponent();
        builder.CloseElement();
    };

    /// <summary>
    /// Emoji block with a text line, used for empty lists and for the greeting; the text is added
    /// as markup.
    /// </summary>
    static RenderFragment EmptyNotice(string emoji, string text) => builder =>
    {
        builder.OpenComponent<AsciiEmojiBlock>(0);
        builder.AddComponentParameter(1, "Emoji", emoji);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, text)));
        builder.CloseComponent();
    };

    /// <summary>
    /// One static pager fragment shared by every table; the rows-per-page selector is hidden.
    /// </summary>
    static readonly RenderFragment Pager = builder =>
    {
        builder.OpenComponent<MudTablePager>(0);
        builder.AddComponentParameter(1, "HideRowsPerPage", true);
        builder.AddComponentParameter(2, "HorizontalAlignment", HorizontalAlignment.Center);
        builder.CloseComponent();
    };

    /// <summary>
    /// Shared table parameters; with RowsPerPage 10 and Virtualize off, the pager shows 10 rows per
    /// page.
    /// </summary>
    static void AddTableDefaults(RenderTreeBuilder builder)
    {
        builder.AddComponentParameter(20, "Dense", true);
        builder.AddComponentParameter(21, "Square", true);
        builder.AddComponentParameter(22, "Elevation", 0);
        builder.AddComponentParameter(23, "Breakpoint", Breakpoint.None);
        builder.AddComponentParameter(24, "Class", "mx-2");
        builder.AddComponentParameter(25, "Hover", true);
        builder.AddComponentParameter(26, "FixedHeader", true);
        builder.AddComponentParameter(27, "Virtualize", false);
        builder.AddComponentParameter(28, "RowsPerPage", 10);
    }

    /// <summary>
    /// Adds a sortable column header; sequence and sequence+1 are used, so callers leave a gap of
    /// 2.
    /// </summary>
    static void AddSortHeader<T>(RenderTreeBuilder builder, int sequence, Func<T, object> sortBy, string text)
    {
        builder.OpenComponent<MudTh>(sequence);
        // sortBy picks the value the column sorts by, such as the id or title of a row.
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(th =>
        {
            th.OpenComponent<MudTableSortLabel<T>>(0);
            th.AddComponentParameter(1, "SortBy", sortBy);
            th.AddAttribute(2, "ChildContent", (RenderFragment)(label => label.AddContent(0, text)));
            th.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds one data cell; the label serves as the cell's DataLabel.
    /// </summary>
    static void AddCell(RenderTreeBuilder builder, int sequence, string label, object value)
    {
        builder.OpenComponent<MudTd>(sequence);
        builder.AddComponentParameter(sequence + 1, "DataLabel", label);
        // The value is captured by the fragment and rendered as cell content.
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(td => td.AddContent(0, value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Adds a right-aligned Status cell holding a small colored chip with an icon and text.
    /// </summary>
    static void AddStatusCell(RenderTreeBuilder builder, int sequence, string icon, Color color, string text)
    {
        builder.OpenComponent<MudTd>(sequence);
        builder.AddComponentParameter(sequence + 1, "Style", "text-align: right");
        builder.AddComponentParameter(sequence + 1, "DataLabel", "Status");
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(td =>
        {
            td.OpenComponent<MudChip<string>>(0);
            td.AddComponentParameter(1, "Icon", icon);
            td.AddComponentParameter(2, "Size", Size.Small);
            td.AddComponentParameter(3, "Color", color);
            td.AddAttribute(4, "ChildContent", (RenderFragment)(chip => chip.AddContent(0, text)));
            td.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
