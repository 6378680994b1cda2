/*
 * Runs a staged import of a user's BoardGameGeek collection into the local collection, then
 * applies the changes the user approves. TriggerSyncronization builds a five-step status list,
 * starts Syncronize in the background and returns the list at once. Syncronize fetches the export
 * with retries through DownloadCollection, loads local instances, filters the export and calls
 * Compare, then passes the resulting Differences to onComplete, or null when it stops early.
 * TriggerResolve does the same with a three-step list for ResolveChanges. Both runs change the
 * shared StepStatus objects in place and call onStateChange so the caller can redraw.
 */
using QuaroZo.Client.AppStates;
using QuaroZo.Client.DataStores.Model;
using QuaroZo.Client.Pages.Collections.Data;
using QuaroZo.Client.Utils;
using MudBlazor;
using System.Web;
using System.Xml.Serialization;

namespace QuaroZo.Client.Pages.Collections.Services;

public class GeekSync
{
    private ICollectionAppState collectionAppState;
    /// <summary>
    /// Minimum spacing between visible step completions; each completion waits on a delay of this
    /// length started after the previous one.
    /// </summary>
    private TimeSpan minimumLoadTime;

    public GeekSync(ICollectionAppState collectionState)
    {
        collectionAppState = collectionState;
        minimumLoadTime = TimeSpan.FromMilliseconds(100);
    }

    /// <summary>
    /// Step order here must match the order in which Syncronize advances taskIndex: export, local
    /// download, validation, differences, approval.
    /// </summary>
    public List<StepStatus> CreateTaskList()
    {
        var steps = 5;

        var list = new List<StepStatus>(steps); // preallocate

        list.Add(new StepStatus
        {
            IdleHeader = "Export collection from BoardGameGeek",
            RunningHeader = "Exporting collection from BoardGameGeek...",
            Message = "This might take a while. Your collection is being downloaded from BoardGameGeek."
        });

        list.Add(new StepStatus
        {
            IdleHeader = "Download collection from Kallax.io",
            RunningHeader = "Downloading collection from Kallax.io...",
            Message = "Ensuring you have the latest version of your collection."
        });

        list.Add(new StepStatus
        {
            IdleHeader = "Data Validation",
            RunningHeader = "Validating data...",
            Message = "Ensuring all the data is ready to be imported."
        });

        list.Add(new StepStatus
        {
            IdleHeader = "Check for differences",
            RunningHeader = "Checking for differences...",
            Message = "Checking to see if any games were added, removed or modified."
        });

        list.Add(new StepStatus
        {
            IdleHeader = "Manual approval of changes",
            RunningHeader = "Waiting for you to approve changes...",
            Message = "No data will be modified until you have confirmed the changes. "
        });

        return list;
    }

    /// <summary>
    /// The list is returned before any work happens; the background task then mutates its entries
    /// and calls onStateChange after each change.
    /// </summary>
    public List<StepStatus> TriggerSyncronization(string username, Action onStateChange, Action<Differences> onComplete)
    {
        var statusTracker = CreateTaskList();
        // The task is not awaited, so Syncronize catches its own exceptions and always reports
        // through onComplete rather than to this caller.
        _ = Task.Run(async () => await Syncronize(statusTracker, username, onStateChange, onComplete));
        return statusTracker;
    }

    public async Task Syncronize(List<StepStatus> statusTracker, string username, Action onStateChanged, Action<Differences> onComplete)
    {
        // The local functions below capture this variable; only SetStatusForTaskWrapped advances
        // it, so the error, warning and info helpers mark the current step without moving on.
        var taskIndex = 0;

        // add a delay so its not too fast :)
        var artificialDelayTask = Task.Delay(minimumLoadTime);

        // Success helper: completes the current step and moves to the next. The other three leave
        // the run on the current step and return false, which callers use as the signal to stop.
        async Task<bool> SetStatusForTask(Severity severity = Severity.Success, string? message = null) { return await SetStatusForTaskWrapped(severity, message, taskIndex); }

        bool SetStatusForTaskError(string message) { return SetStatusForTaskWrappedComplete(Severity.Error, message, taskIndex); }
        bool SetStatusForTaskWarning(string message) { return SetStatusForTaskWrappedComplete(Severity.Warning, message, taskIndex); }
        bool SetStatusForTaskInfo(string message) { return SetStatusForTaskWrappedComplete(Severity.Info, message, taskIndex); }
        void SetStatusForTaskRunning(string message) { SetStatusForTaskWrappedRunning(message, taskIndex); }

        // Marks step taskId finished, marks the following step running if one exists, then waits
        // out the pending minimum delay before starting a new one and notifying. Returning true
        // lets a caller treat the step as passed.
        async Task<bool> SetStatusForTaskWrapped(Severity severity, string? message, int taskId)
        {
            var task = statusTracker[taskId];

            task.Running = false;
            task.Severity = severity;

            if (message != null)
            {
                task.Message = message;
            }

            // Advancing before the wait means the next step already shows as running during the
            // pause; after the last step the index equals Count and nothing more is marked.
            if (++taskIndex < statusTracker.Count)
            {
                statusTracker[taskIndex].Running = true;
            }

            await artificialDelayTask;

            artificialDelayTask = Task.Delay(minimumLoadTime);
            onStateChanged();
            return true;
        }

        void SetStatusForTaskWrappedRunning(string message, int taskId)
        {
            var task = statusTracker[taskId];

            task.Running = true;
            task.Severity = Severity.Normal;
            task.Message = message;

            onStateChanged();
        }

        // Always returns false, so assigning its result to proceed ends the run without reaching
        // onComplete(differences).
        bool SetStatusForTaskWrappedComplete(Severity severity, string message, int taskId)
        {
            var task = statusTracker[taskId];

            task.Running = false;
            task.Severity = severity;
            task.Message = message;

            onStateChanged();

            return false;
        }

        try
        {
            RootGeekData? bggData = null;

            try
            {
                int baseTimeout = 2;
                int maxAttempts = 5;

                // Add a random hex value as part of the query string, to make sure we don't get a cached response
                var ticks = DateTime.UtcNow.Ticks - 637521320610000000L;
                var tickHex = ticks.ToString("x");

                // Only the username is URL-encoded; the finished collection address is then
                // inserted into the proxy template as it is.
                var endpoint = String.Format(PROXY_API, String.Format(COLLECTION_API, HttpUtility.UrlEncode(username.Trim()), tickHex));

                // Attempt k waits baseTimeout * 2^k seconds after a Retry, so five Retry answers
                // wait 2, 4, 8, 16 and 32 seconds, 62 in all, before leaving the loop with bggData
                // still null.
                for (int attempt = 0; attempt < maxAttempts; attempt++)
                {
                    // Each attempt resets the step to running and replaces the previous attempt's
                    // warning message.
                    SetStatusForTaskRunning($"Attempting to export the collection of '{username}' from BoardGameGeek");

                    // download data and retry
                    var result = await DownloadCollection(endpoint);

                    // handle non retry cases
                    if (result.status == GeekStatus.Success)
                    {
                        bggData = result.data;
                        break;
                    }
                    else if (result.status == GeekStatus.NotFound)
                    {
                        SetStatusForTaskError($"BoardGameGeek could not find '{username}'");

                        onComplete(null);
                        return;
                    }
                    else if (result.status == GeekStatus.UnknownError)
                    {
                        SetStatusForTaskError("Unexpected error. Possibly a connection issue.");

                        onComplete(null);
                        return;
                    }

                    // handle retries
                    var delay = baseTimeout * (int)Math.Pow(2, attempt);

                    SetStatusForTaskWarning($"[{attempt + 1}/{maxAttempts}] BoardGameGeek is still processing your request, will try again in {delay} seconds...");

                    await Task.Delay(TimeSpan.FromSeconds(delay));
                }
            }
            catch (Exception ex)
            {
                SetStatusForTaskError(ex.Message);
                onComplete(null);
                return;
            }

            // some form of timeout
            if (bggData == null)
            {
                SetStatusForTaskError("BoardGameGeek.com is taking longer than usual to prepare your export.<br/>Their servers might be overloaded, or the collection you're requesting is larger than usual. Try again later.");
                onComplete(null);
                return;
            }

            // An empty export stops the run on the export step with a warning, before any local
            // data is requested.
            if (bggData.Totalitems == 0)
            {
                SetStatusForTaskWarning($"The collection of '{username}' did not contain any items. Nothing to import.");

                onComplete(null);
                return;
            }

            // Completes the export step; the next step, downloading the local collection, becomes
            // the running one.
            await SetStatusForTask(message: $"Found {bggData?.Totalitems} items in the collection of '{username}' on BoardGameGeek");
            onStateChanged();

            var ixvovelData = await collectionAppState.Instances();

            if (ixvovelData == null)
            {
                SetStatusForTaskError("Could not download your collection. Check connection and try again.");
                onComplete(null);
                return;
            }

            // Both branches complete the local download step; the message only reports which kind
            // of local games exist.
            if (ixvovelData.Count == 0)
            {
                await SetStatusForTask(message: "You don't have any games in your collection on Kallax. Let's change that.");
            }
            else
            {
                var bggGames = ixvovelData.Where(e => e.Instance.Source == Kallax.Shared.Model.Source.BoardGameGeek).Count();
                var ixvovelGames = ixvovelData.Where(e => e.Instance.Source == Kallax.Shared.Model.Source.Kallax).Count();

                // When imported games exist, the count of directly added games is not reported.
                if (bggGames != 0)
                {
                    await SetStatusForTask(message: $"Found {bggGames} previously imported game(s)");
                }
                else
                {
                    await SetStatusForTask(message: $"Found {ixvovelGames} games added directly to Kallax. They will not be affected.");
                }
            }

            onStateChanged();

            var ownDeleted = 0;
            var wishlistDeleted = 0;

            // Iterates over a copy so items can be removed from bggData.Item inside the loop. For
            // example, an item with Wishlist 1 and WishlistPriority 5 is dropped and counted as
            // wishlist, whatever Own is; one with Own 0 and Wishlist 0 is dropped and counted as
            // unowned; Own 1 and Wishlist 0 is kept.
            foreach (var t in bggData!.Item.ToArray())
            {
                if (t.Status.Wishlist == 1 && t.Status.WishlistPriority == 5)
                {
                    bggData.Item.Remove(t);
                    wishlistDeleted++;
                }
                else if (t.Status.Own + t.Status.Wishlist == 0)
                {
                    bggData.Item.Remove(t);
                    ownDeleted++;
                }
            }

            // The first entry is a header, so a Count of 1 later means no notices were added.
            var additionalInfoList = new List<string> { "Everything is fine, but you should know:" };
            // These are local BoardGameGeek imports with ExternalRef 0, which Compare places in
            // Deleted while the export may bring the same games back as Added.
            var affectedLegacyGames = ixvovelData.Where(e => e.Instance.Source == Kallax.Shared.Model.Source.BoardGameGeek && e.Instance.ExternalRef == 0).Count();

            if (ownDeleted != 0)
                additionalInfoList.Add($"- Kallax only import items marked 'own', 'wishlist' or 'want', {ownDeleted} item(s) will be ignored.");

            if (wishlistDeleted != 0)
                additionalInfoList.Add($"- {wishlistDeleted} item(s) on your 'wishlist' is marked 'Don't buy this'. They will be ignored.");

            if (affectedLegacyGames != 0)
                additionalInfoList.Add($"<b>Legacy sync detected:</b> {affectedLegacyGames} affected game(s) will be re-imported. They appear as Cid 0 under delete.<br/><b>Comments and other custom data will be lost for these games, if synchronized.</b>");

            if (additionalInfoList.Count == 1)
            {
                await SetStatusForTask(message: "Everything looks great. Easy peasy!");
            }
            else
            {
                // Legacy games raise the validation step to a warning, other notices only to info;
                // either way the step completes and the run continues.
                if (affectedLegacyGames != 0)
                    await SetStatusForTask(Severity.Warning, string.Join("<br/>", additionalInfoList));
                else
                    await SetStatusForTask(Severity.Info, string.Join("<br/>", additionalInfoList));
            }

            // Runs on the filtered export, so dropped items count as neither added nor unchanged,
            // and their matching local games land in Deleted.
            var differences = Compare(ixvovelData, bggData);

            var addedCount = differences.Added.Count;
            var deletedCount = differences.Deleted.Count;
            var unchangedCount = differences.NoChanges.Count;

            bool proceed;

            // With nothing to add or delete the run ends on the differences step: a warning when
            // nothing matched at all, info when every game is already present; both set proceed to
            // false.
            if (addedCount == 0 && deletedCount == 0)
            {
                if (unchangedCount == 0)
                {
                    proceed = SetStatusForTaskWarning("Found no changes.");
                }
                else
                {
                    proceed = SetStatusForTaskInfo($"Found {differences.NoChanges.Count} game(s). Everything is already syncronized.");
                }
            }
            else
            {
                // Any add or delete completes the differences step and marks the approval step
                // running, which stays running when onComplete receives the differences.
                if (deletedCount == 0)
                    proceed = await SetStatusForTask(message: $"Found {differences.Added.Count} game(s) that can be added to Kallax!");
                else if (addedCount == 0)
                    proceed = await SetStatusForTask(message: $"{differences.Deleted.Count} game(s) have been removed from your BoardGameGeek collection");
                else
                    proceed = await SetStatusForTask(message: $"Found {differences.Added.Count} game(s) to add, {differences.Deleted.Count} game(s) to remove");
            }

            if (!proceed)
            {
                onComplete(null);
                return;
            }

            onComplete(differences);
        }
        catch (Exception e)
        {
            // The exception text is appended to the message, and the step at the current taskIndex
            // shows it.
            SetStatusForTaskError("Something unexpected happened" + e);
            onComplete(null);
        }
    }

    public List<StepStatus> TriggerResolve(Differences diff, Action onStateChange, Action onComplete)
    {
        var resolveSteps = 3;

        var list = new List<StepStatus>(resolveSteps); // preallocate

        // Unlike the sync list, the first step starts as running, because ResolveChanges never
        // marks a step running before completing it, and the catch below looks for the running
        // step.
        list.Add(new StepStatus
        {
            IdleHeader = "Add games to Kallax collection",
            RunningHeader = "Adding games to Kallax collection...",
            Message = "Creating new instances and adding to your collection. This might take a while.",
            Running = true
        });

        list.Add(new StepStatus
        {
            IdleHeader = "Move games to wishlist folder",
            RunningHeader = "Moving games to wishlist folder...",
            Message = "Games on your wishlist will not appear in regular searches"
        });
        list.Add(new StepStatus
        {
            IdleHeader = "Remove games from collection on Kallax",
            RunningHeader = "Removing games from collection on Kallax...",
            Message = "Sad to see those games go. Ohh well, room for more."
        });

        _ = Task.Run(async () =>
        {
            try
            {
                await ResolveChanges(list, diff, onStateChange, onComplete);
            }
            catch (Exception e)
            {
                // The step under way when a call fails shows the error, and the run ends there.
                var step = list.First(s => s.Running);
                step.Running = false;
                step.Severity = Severity.Error;
                step.Message = e.Message;
                onStateChange();
            }
        });
        return list;
    }

    /// <summary>
    /// Runs three steps in order: import added items, tag newly imported wishlist items, remove
    /// deleted instances. Each step completes after its collection call returns, and onComplete is
    /// called once all three are done.
    /// </summary>
    public async Task ResolveChanges(List<StepStatus> statusTracker, Differences diff, Action onStateChanged, Action onComplete)
    {
        var taskIndex = 0;

        // add a delay so its not too fast :)
        var artificialDelayTask = Task.Delay(3);

        async Task<bool> SetStatusForTask(string? message = null, bool skipWait = false) { return await SetStatusForTaskWrapped(Severity.Success, message, taskIndex, skipWait); }
        async Task<bool> SetStatusForTaskInfo(string? message = null, bool skipWait = false) { return await SetStatusForTaskWrapped(Severity.Info, message, taskIndex, skipWait); }

        // Unlike the sync version, this waits before advancing, so the next step is marked running
        // only after the pause; skipWait lets skipped steps complete without waiting.
        async Task<bool> SetStatusForTaskWrapped(Severity severity, string? message, int taskId, bool skipWait)
        {
            var task = statusTracker[taskId];

            task.Running = false;
            task.Severity = severity;

            if (message != null)
            {
                task.Message = message;
            }

            if (!skipWait)
                await artificialDelayTask;

            artificialDelayTask = Task.Delay(minimumLoadTime);

            if (++taskIndex < statusTracker.Count)
            {
                statusTracker[taskIndex].Running = true;
            }

            onStateChanged();
            return true;
        }

        // Each added export item becomes a request keyed by its Objectid and Collid. The import
        // call runs even when the array is empty.
        var added = diff.Added.Select(e => new Kallax.Shared.BGGThing { GameId = e.Objectid, InstanceId = e.Collid }).ToArray();

        var newlyImported = await collectionAppState.ImportInstances(added);

        if (added.Length == 0)
        {
            await SetStatusForTask("Skipped - no games were added to your collection", true);
        }
        else
        {
            await SetStatusForTask($"{added.Length} game(s) were added to our collection");
        }

        var movedToFolder = new List<Kallax.Shared.Model.GameInstance>();
        // Collids of added items on the wishlist; imported instances are matched against this set
        // through ExternalRef, the same key Compare uses.
        var wishlistIdSet = diff.Added.Where(e => e.Status.Wishlist == 1).Select(e => e.Collid).ToHashSet(); //used later

        foreach (var game in newlyImported)
        {
            if (wishlistIdSet.Contains(game.Instance.ExternalRef))
            {
                // The tag plus Searchable false is what places the instance in the wishlist folder
                // and keeps it out of regular searches.
                game.Instance.Tags.Add(new Kallax.Shared.Model.CustomInstanceTag { Tag = "g|WANT" });
                game.Instance.Searchable = false;
                movedToFolder.Add(game.Instance);
            }
        }

        // Called even when no instance was tagged, with an empty list.
        await collectionAppState.UpdateInstances(movedToFolder);

        if (movedToFolder.Count == 0)
        {
            await SetStatusForTask("Skipped - no games were moved to your wishlist folder", true);
        }
        else
        {
            await SetStatusForTaskInfo($"{movedToFolder.Count} newly imported game(s) were moved to your wishlist folder. They do not appear in regular searches.");
        }


        // Deleted holds the BoardGameGeek imports missing from the export, legacy ones with
        // ExternalRef 0 included; games added directly are never in it.
        var delete = diff.Deleted.Select(e => e.Instance).ToArray().AsReadOnly();

        // Removal runs before the count check, so an empty array is also passed.
        await collectionAppState.RemoveInstances(delete);

        if (delete.Count == 0)
        {
            await SetStatusForTask("Skipped - no games were removed from your collection", true);
        }
        else
        {
            await SetStatusForTask($"{delete.Count} game(s) were removed from your collection");
        }


        onComplete();
    }

    /// <summary>
    /// Template whose single placeholder receives the complete collection address, so requests go
    /// through a proxy instead of directly to BoardGameGeek.
    /// </summary>
    public static string PROXY_API = "https://corsproxy.io/?{0}";
    /// <summary>
    /// Asks for board games without expansions in brief form; the first placeholder takes the
    /// encoded username and the second the per-request hex value.
    /// </summary>
    static string COLLECTION_API = "https://boardgamegeek.com/xmlapi2/collection/?username={0}&subtype=boardgame&excludesubtype=boardgameexpansion&brief=1&ixvovel={1}";

    /// <summary>
    /// Downloads the collection export from BoardGameGeek and tells whether it is ready, still being prepared, or failed
    /// </summary>
    /// <param name="endpoint"></param>
    /// <returns></returns>
    private static async Task<(GeekStatus status, RootGeekData? data)> DownloadCollection(string endpoint)
    {
        // A new client is created and disposed for each attempt.
        using var client = new HttpClient();

        // A non-success HTTP status or network failure throws here, and the caller's catch around
        // the retry loop reports it.
        var response = await client.GetStringAsync(endpoint);

        // Only the root element's local name decides the outcome; a missing root gives an empty
        // string and falls through to UnknownError.
        var firstXmlTag = System.Xml.Linq.XDocument.Parse(response)?.Root?.Name.LocalName ?? "";

        switch (firstXmlTag)
        {
            case "errors": // invalid request or not found
                return (GeekStatus.NotFound, null);
            case "message": // export is still being prepared
                return (GeekStatus.Retry, null);
            case "items": //success
                //deserialize into the BGG datatype
                XmlSerializer serializer = new XmlSerializer(typeof(RootGeekData));

                using (StringReader reader = new StringReader(response))
                {
                    RootGeekData bgg = (RootGeekData)serializer.Deserialize(reader);
                    return (GeekStatus.Success, bgg);
                }

            default:

                return (GeekStatus.UnknownError, null);
        }
    }

    /// <summary>
    /// Retry is the only status that makes the loop in Syncronize try again; the others either
    /// return data or end the run.
    /// </summary>
    public enum GeekStatus : int
    {
        Success = 0,
        Retry = 1,
        NotFound = 2,
        UnknownError = 3
    };

    /// <summary>
    /// Matches the filtered export against local BoardGameGeek imports by ExternalRef and Collid.
    /// For local refs {10, 20} and export Collids {20, 30}, the result is NoChanges [20], Added
    /// [30] and Deleted [10]. Games added directly are never looked at.
    /// </summary>
    private static Differences Compare(IReadOnlyCollection<GameEntity> localGames, RootGeekData data)
    {
        // build lookup
        var ixvovelInstances = localGames
            .Where(e => e.Instance.Source == Kallax.Shared.Model.Source.BoardGameGeek)
            .Where(e => e.Instance.ExternalRef != 0)
            .ToDictionarySafe(e => e.Instance.ExternalRef);

        // build lookup
        var ixvovelInstancesLegacy = localGames
          .Where(e => e.Instance.Source == Kallax.Shared.Model.Source.BoardGameGeek)
          .Where(e => e.Instance.ExternalRef == 0)
          .ToList();

        var result = new Differences();

        foreach (var thing in data.Item)
        {
            if (ixvovelInstances.TryGetValue(thing.Collid, out GameEntity match))
            {
                result.NoChanges.Add(match);
                // Removing the match leaves only unmatched local games for Deleted; a second
                // export item with the same Collid then falls into Added.
                ixvovelInstances.Remove(thing.Collid);
            }
            else
            {
                result.Added.Add(thing);
            }
        }

        result.Deleted.AddRange(ixvovelInstances.Values);

        // Legacy imports with ExternalRef 0 can never match a Collid here, so all of them are
        // scheduled for deletion.
        if (ixvovelInstancesLegacy.Count > 0)
        {
            result.Deleted.AddRange(ixvovelInstancesLegacy);
        }

        return result;
    }

    /// <summary>
    /// Header follows Running, so the same entry shows its running or idle title as the sync code
    /// flips the flag.
    /// </summary>
    public class StepStatus
    {
        public string Header => Running ? RunningHeader : IdleHeader;
        public required string RunningHeader { get; set; }
        public required string IdleHeader { get; set; }
        public required string Message { get; set; }

        public bool Running { get; set; }
        public Severity Severity { get; set; }
    }

    /// <summary>
    /// Added holds export items still to be imported, while Deleted and NoChanges hold existing
    /// local entities.
    /// </summary>
    public class Differences
    {
        public List<GeekThing> Added { get; set; } = new List<GeekThing>();
        public List<GameEntity> Deleted { get; set; } = new List<GameEntity>();
        public List<GameEntity> NoChanges { get; set; } = new List<GameEntity>();
    }
}
