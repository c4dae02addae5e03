/*
 * Keeps three static sets of unit-price data, each built by its own background task: rows read per
 * catalogue category from the price-kind databases, a small tree made from the construction's
 * registered prices, and rows from a separate database file. Create cancels and waits out any
 * earlier run, records the district, year, month and revision as the key, and starts all three
 * tasks. The Get methods call Create only when that key differs, then block on each task and
 * concatenate the three sets in that fixed order. Each task clears and refills only its own three
 * lists, and errors in a task are posted to the dispatcher captured by the last Create. The
 * Recreate methods rebuild one set on the current token, and only after the whole current run has
 * completed.
 */
using Prism.Ioc;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Privizo.Core.StackData
{
    /// <summary>
    /// All state is static, so there is one cache per process, keyed by the price kind last passed
    /// to Create or cleared by Reset.
    /// </summary>
    internal static class BasicUnitPriceDataStore
    {
        /// <summary>
        /// The unprefixed list of each group holds the catalogue set, Registration the
        /// registered-price set and Original the file-based set; each list is cleared and refilled
        /// only by the task that builds its set.
        /// </summary>
        private static List<BasicUnitPriceHierarchyCategoryEntity> LocalBasicUnitPriceCategories { get; } = new List<BasicUnitPriceHierarchyCategoryEntity>();
        private static List<BasicUnitPriceHierarchyCategoryEntity> LocalRegistrationBasicUnitPriceCategories { get; } = new List<BasicUnitPriceHierarchyCategoryEntity>();
        private static List<BasicUnitPriceHierarchyCategoryEntity> LocalOriginalBasicUnitPriceCategories { get; } = new List<BasicUnitPriceHierarchyCategoryEntity>();

        /// <summary>
        /// Tree nodes of each set; every node carries its set's type and category entity.
        /// </summary>
        private static List<BasicUnitPriceHierarchyInformationEntity> LocalBasicUnitPriceHierarchies { get; } = new List<BasicUnitPriceHierarchyInformationEntity>();
        private static List<BasicUnitPriceHierarchyInformationEntity> LocalRegistrationBasicUnitPriceHierarchies { get; } = new List<BasicUnitPriceHierarchyInformationEntity>();
        private static List<BasicUnitPriceHierarchyInformationEntity> LocalOriginalBasicUnitPriceHierarchies { get; } = new List<BasicUnitPriceHierarchyInformationEntity>();

        /// <summary>
        /// Price rows of each set, returned after the matching categories and hierarchies by the
        /// Get methods.
        /// </summary>
        private static List<BasicUnitPriceInformationEntity> LocalBasicUnitPrices { get; } = new List<BasicUnitPriceInformationEntity>();
        private static List<BasicUnitPriceInformationEntity> LocalRegistrationBasicUnitPrices { get; } = new List<BasicUnitPriceInformationEntity>();
        private static List<BasicUnitPriceInformationEntity> LocalOriginalBasicUnitPrices { get; } = new List<BasicUnitPriceInformationEntity>();

        /// <summary>
        /// Key of the run that was last started; empty strings with revision 0 mean no run since
        /// start-up or Reset, which IsEmptyUnitPriceKind tests.
        /// </summary>
        private static string UnitPriceDistrictCode { get; set; } = string.Empty;
        private static string UnitPriceKindYear { get; set; } = string.Empty;
        private static string UnitPriceKindMonth { get; set; } = string.Empty;
        private static short UnitPriceKindRevision { get; set; } = 0;
        /// <summary>
        /// Copied from the construction in Create before the tasks start, and read by each task
        /// when it runs; when false, every task leaves its lists empty.
        /// </summary>
        private static bool ExistsUnitPriceKindDB { get; set; }

        /// <summary>
        /// One source is shared by all three tasks of a run; Create and Reset cancel and replace
        /// it, so tasks from an earlier run see their token as cancelled.
        /// </summary>
        private static CancellationTokenSource Cancellation { get; set; } = new CancellationTokenSource();
        /// <summary>
        /// Dispatcher of the thread that last ran Create far enough to start tasks;
        /// CallbackExceptions posts task errors to it.
        /// </summary>
        private static Dispatcher CurrentDispatcher { get; set; }
        /// <summary>
        /// Null until the first Create and after Reset, and CommonGet and IsRecreatable throw while
        /// any is null. Each field holds the task returned by ContinueWith, not the work task
        /// itself.
        /// </summary>
        private static Task CreateBasicUnitPriceDataTask { get; set; } = null;
        private static Task CreateRegistrationBasicUnitPriceDataTask { get; set; } = null;
        private static Task CreateOriginalBasicUnitPriceDataTask { get; set; } = null;

        /// <summary>
        /// Cancels the current run and waits for it to end, forgets its tasks, and empties the key
        /// and all nine lists, so the next Get call with a non-empty key starts a new run.
        /// </summary>
        internal static void Reset()
        {
            // Cancel comes before Dispose so tasks still holding the old token can observe the
            // request; the new source serves the next run.
            Cancellation.Cancel();
            Cancellation.Dispose();
            Cancellation = new CancellationTokenSource();
            try
            {
                Task.WaitAll(new[] { CreateBasicUnitPriceDataTask, CreateRegistrationBasicUnitPriceDataTask, CreateOriginalBasicUnitPriceDataTask }.Where(x => x != null).ToArray());
            }
            catch (AggregateException)
            {
                // The discarded run's faults were already handed to the dispatcher.
            }

            CreateBasicUnitPriceDataTask = null;
            CreateRegistrationBasicUnitPriceDataTask = null;
            CreateOriginalBasicUnitPriceDataTask = null;

            ClearUnitPriceKind();
            LocalBasicUnitPriceCategories.Clear();
            LocalRegistrationBasicUnitPriceCategories.Clear();
            LocalOriginalBasicUnitPriceCategories.Clear();
            LocalBasicUnitPriceHierarchies.Clear();
            LocalRegistrationBasicUnitPriceHierarchies.Clear();
            LocalOriginalBasicUnitPriceHierarchies.Clear();
            LocalBasicUnitPrices.Clear();
            LocalRegistrationBasicUnitPrices.Clear();
            LocalOriginalBasicUnitPrices.Clear();
        }

        /// <summary>
        /// Starts a new run unless the same key's three tasks have all completed. Throws
        /// ArgumentNullException when the construction, its price kind, its registered prices or
        /// its catalogue list is null, or the catalogue list is empty.
        /// </summary>
        internal static void Create(ConstructionEntity construction)
        {
            if (construction == null || construction.UnitPriceKind == null || construction.RegistrationBasicUnitPrices == null || construction.UnitPriceKind.BasicUnitPrices == null || !construction.UnitPriceKind.BasicUnitPrices.Any()) { throw new ArgumentNullException(); }

            // With no price-kind database a run of the same key is kept; for another key the run
            // below leaves every list empty.
            if (!construction.ExistsUnitPriceKindDB.Value && IsEqualUnitPriceKind(construction)) { return; }

            if (IsEqualUnitPriceKind(construction) && ExistsUnitPriceKindDB)
            {
                // A matching key alone is not enough: a run made without the database, a task
                // still running or one that ended cancelled makes the whole run start over.
                if (CreateBasicUnitPriceDataTask?.Status == TaskStatus.RanToCompletion && CreateRegistrationBasicUnitPriceDataTask?.Status == TaskStatus.RanToCompletion && CreateOriginalBasicUnitPriceDataTask?.Status == TaskStatus.RanToCompletion)
                {
                    return;
                }
            }

            // Cancelling first lets earlier tasks stop at their next token check, and the waits
            // below keep an old task from clearing or filling the shared lists after the new tasks
            // have started.
            Cancellation.Cancel();
            Cancellation.Dispose();
            Cancellation = new CancellationTokenSource();

            // A cancelled task ends quietly inside WaitTask; any other error is rethrown to the
            // caller of Create.
            WaitTask(CreateBasicUnitPriceDataTask);
            WaitTask(CreateRegistrationBasicUnitPriceDataTask);
            WaitTask(CreateOriginalBasicUnitPriceDataTask);

            // Dispatcher.CurrentDispatcher returns the calling thread's dispatcher, creating one
            // if that thread has none; called from the UI thread, task errors are raised there.
            CurrentDispatcher = Dispatcher.CurrentDispatcher;

            // The key is set before the tasks start, so a Get call made during the build matches
            // it and waits on these tasks instead of starting another run.
            SetUnitPriceKind(construction);
            ExistsUnitPriceKindDB = construction.ExistsUnitPriceKindDB.Value;

            // All three tasks share one token and run at the same time.
            CreateBasicUnitPriceDataTask = CreateBasicUnitPriceData(construction, Cancellation.Token);
            CreateRegistrationBasicUnitPriceDataTask = CreateRegistrationBasicUnitPriceData(construction, Cancellation.Token);
            CreateOriginalBasicUnitPriceDataTask = CreateOriginalBasicUnitPriceData(construction, Cancellation.Token);
        }

        /// <summary>
        /// Rebuilds only the registered-price set on the current token; does nothing when
        /// IsRecreatable returns false and throws when no run has been started.
        /// </summary>
        internal static void RecreateRegistrationBasicUnitPriceData(ConstructionEntity construction)
        {
            if (!IsRecreatable()) { return; }

            // Only this field changes; the other two keep their completed tasks, so later Get
            // calls wait on the new task for this set alone.
            CreateRegistrationBasicUnitPriceDataTask = CreateRegistrationBasicUnitPriceData(construction, Cancellation.Token);
        }

        /// <summary>
        /// Same as RecreateRegistrationBasicUnitPriceData, for the file-based set.
        /// </summary>
        internal static void RecreateOriginalBasicUnitPriceData(ConstructionEntity construction)
        {
            if (!IsRecreatable()) { return; }

            CreateOriginalBasicUnitPriceDataTask = CreateOriginalBasicUnitPriceData(construction, Cancellation.Token);
        }

        /// <summary>
        /// Blocks until the current run's three tasks end, then returns true only when the run was
        /// not cancelled meanwhile and all three ended RanToCompletion. Throws when the key is
        /// empty or any task field is null.
        /// </summary>
        private static bool IsRecreatable()
        {
            if (IsEmptyUnitPriceKind() || CreateBasicUnitPriceDataTask == null || CreateRegistrationBasicUnitPriceDataTask == null || CreateOriginalBasicUnitPriceDataTask == null)
            {
                throw new Exception("データ作成処理未実行");
            }

            // The token and tasks are copied first so that, if Create or Reset replaces the fields
            // during the waits, the checks below still judge this run, and its cancellation is
            // seen through its own token.
            var token = Cancellation.Token;
            var basicTask = CreateBasicUnitPriceDataTask;
            var registrationTask = CreateRegistrationBasicUnitPriceDataTask;
            var originalTask = CreateOriginalBasicUnitPriceDataTask;

            WaitTask(basicTask);
            WaitTask(registrationTask);
            WaitTask(originalTask);

            // A cancelled run returns false even when its tasks completed, because Create or Reset
            // has replaced it.
            if (token.IsCancellationRequested) { return false; }

            return basicTask.Status == TaskStatus.RanToCompletion && registrationTask.Status == TaskStatus.RanToCompletion && originalTask.Status == TaskStatus.RanToCompletion;
        }

        /// <summary>
        /// Blocks until the task ends and returns at once for null. Cancellation ends quietly and
        /// other errors are rethrown, so callers see only non-cancellation failures.
        /// </summary>
        private static void WaitTask(Task createDataDataTask)
        {
            try
            {
                createDataDataTask?.Wait();
            }
            catch (OperationCanceledException)
            {
                //do nothing
            }
            catch (AggregateException ae)
            {
                // A cancelled task surfaces from Wait as an AggregateException holding a
                // TaskCanceledException, which is skipped; the first other inner exception is
                // thrown, e.g. a TaskCanceledException and an IOException throw the IOException.
                foreach (var e in ae.InnerExceptions)
                {
                    if (e is TaskCanceledException) { continue; }

                    throw e;
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Ordinal comparison of the stored key with the construction's district, year, month and
        /// revision.
        /// </summary>
        private static bool IsEqualUnitPriceKind(ConstructionEntity construction)
        {
            return UnitPriceDistrictCode == construction.UnitPriceDistrictCode.Value && UnitPriceKindYear == construction.UnitPriceYear.UnitPriceKindYear.Value && UnitPriceKindMonth == construction.UnitPriceYear.UnitPriceKindMonth.Value && UnitPriceKindRevision == construction.UnitPriceYear.UnitPriceKindRevision.Value;
        }

        private static void SetUnitPriceKind(ConstructionEntity construction)
        {
            UnitPriceDistrictCode = construction.UnitPriceDistrictCode.Value;
            UnitPriceKindYear = construction.UnitPriceYear.UnitPriceKindYear.Value;
            UnitPriceKindMonth = construction.UnitPriceYear.UnitPriceKindMonth.Value;
            UnitPriceKindRevision = construction.UnitPriceYear.UnitPriceKindRevision.Value;
        }

        /// <summary>
        /// Also true for a construction whose own key is empty strings with revision 0, since the
        /// two states look the same.
        /// </summary>
        private static bool IsEmptyUnitPriceKind()
        {
            return UnitPriceDistrictCode == string.Empty && UnitPriceKindYear == string.Empty && UnitPriceKindMonth == string.Empty && UnitPriceKindRevision == 0;
        }

        private static void ClearUnitPriceKind()
        {
            UnitPriceDistrictCode = string.Empty;
            UnitPriceKindYear = string.Empty;
            UnitPriceKindMonth = string.Empty;
            UnitPriceKindRevision = 0;
        }

        /// <summary>
        /// Reads every catalogue category of the price kind in parallel, one inner task per
        /// category over one shared connection pool, and merges the results once all have finished.
        /// </summary>
        private static Task CreateBasicUnitPriceData(ConstructionEntity construction, CancellationToken token)
        {
            return Task.Run(
                    async () =>
                    {
                        // The lists are cleared when the task starts, so a cancelled or failed run
                        // leaves them empty or partly filled rather than holding the previous
                        // kind's rows.
                        LocalBasicUnitPriceCategories.Clear();
                        LocalBasicUnitPriceHierarchies.Clear();
                        LocalBasicUnitPrices.Clear();

                        if (!ExistsUnitPriceKindDB) { return; }

                        // WhenAll is awaited inside the using block, so the pool is disposed only
                        // after every inner task has finished.
                        using (var p = new BasicUnitPriceDBConnectionPool(construction.UnitPriceKind.BasicUnitPrices))
                        {
                            DbData[] db = await Task.WhenAll
                            (
                                construction.UnitPriceKind.BasicUnitPrices.Select(async k =>
                                {
                                    // Each inner task gets the same token; if one is cancelled
                                    // before it starts, awaiting WhenAll throws and the outer task
                                    // ends cancelled, so its continuation does not run.
                                    return await Task.Run
                                    (
                                        () =>
                                        {
                                            // The type tag tells rows of this set from
                                            // REGISTRATION and ORIGINAL rows in the merged
                                            // results.
                                            var type = BasicUnitPriceHierarchyCategoryType.CONSTRUCTION;

                                            var category = new BasicUnitPriceCategoryEntity(k.BasicUnitPriceYear.Value, k.BasicUnitPriceMonth.Value, k.BasicUnitPriceRevision.Value, k.BasicUnitPriceCategoryCode.Value);
                                            using (var l = new BasicUnitPriceCategoryDBLibrary(category.BasicUnitPriceYear, category.BasicUnitPriceMonth, category.BasicUnitPriceRevision))
                                            {
                                                // A category code missing from the category database
                                                // gives an empty name instead of an error.
                                                var name = l.Select(category.BasicUnitPriceCategoryCode)?.BasicUnitPriceCategoryName ?? string.Empty;
                                                using (var l1 = new MarketUnitPriceSiteClosingCoeffisientDBLibrary(k.BasicUnitPriceYear.Value, k.BasicUnitPriceMonth.Value, k.BasicUnitPriceRevision.Value, k.BasicUnitPriceCategoryCode.Value))
                                                {
                                                    // The coefficient rows are turned into an array
                                                    // while l1 is still open.
                                                    var infos = l1.Select().Select(x => new MarketUnitPriceSiteClosingCoefficientInfo(x)).ToArray();
                                                    var hierarchyCategory = new BasicUnitPriceHierarchyCategoryEntity(type, category, name, infos);
                                                    // Returning null for a cancelled category leaves a
                                                    // null entry in db, which the OfType filter below
                                                    // drops.
                                                    if(token.IsCancellationRequested) { return null; }

                                                    // This query is not turned into an array here, so
                                                    // its entities are built when AddRange enumerates it
                                                    // below.
                                                    var hierarchies = p.SelectAllHierarchies(category).Select(x => new BasicUnitPriceHierarchyInformationEntity(type, category, x));
                                                    if (token.IsCancellationRequested) { return null; }

                                                    // Each price entity also receives the construction's
                                                    // aggregate master data.
                                                    var prices = p.SelectAllBasicUnitPrices(category).Select(x => new BasicUnitPriceInformationEntity(type, category, x, construction.DynamicMasterData.BasicUnitPriceAggregateMasterData)).ToArray();

                                                    return new DbData(hierarchyCategory, hierarchies, prices);
                                                }
                                            }
                                        },
                                        token
                                    );
                                })
                            );
                            // Results are discarded when cancellation arrives after all categories
                            // finished, leaving the lists empty.
                            if (token.IsCancellationRequested) { return; }
                            if (db == null) { return; }

                            // WhenAll keeps input order, so for catalogue categories A then B the
                            // lists end with A's rows followed by B's.
                            foreach (var d in db.OfType<DbData>())
                            {
                                LocalBasicUnitPriceCategories.Add(d.Category);
                                LocalBasicUnitPriceHierarchies.AddRange(d.Hierarchies);
                                LocalBasicUnitPrices.AddRange(d.Infos);
                            }
                        }
                    },
                    token
               ).ContinueWith(task => CallbackExceptions(task), TaskContinuationOptions.NotOnCanceled);
        }

        /// <summary>
        /// Builds a one-level tree from the construction's registered prices under fixed
        /// registration category constants, with no database reads.
        /// </summary>
        private static Task CreateRegistrationBasicUnitPriceData(ConstructionEntity construction, CancellationToken token)
        {
            return Task.Run(
                    () =>
                    {
                        // Checked inside the task because the Recreate path passes the
                        // construction without Create's checks; the exception faults the work task
                        // and is posted to the dispatcher.
                        if (construction?.RegistrationBasicUnitPrices == null) { throw new ArgumentNullException(); }
                        LocalRegistrationBasicUnitPriceCategories.Clear();
                        LocalRegistrationBasicUnitPriceHierarchies.Clear();
                        LocalRegistrationBasicUnitPrices.Clear();

                        // With no registered prices all three lists stay empty, without even a
                        // category row.
                        if (!construction.RegistrationBasicUnitPrices.Any()) { return; }

                        if (!ExistsUnitPriceKindDB) { return; }

                        var type = BasicUnitPriceHierarchyCategoryType.REGISTRATION;
                        var category = new BasicUnitPriceCategoryEntity(RegistrationBasicUnitPriceConstant.Year, RegistrationBasicUnitPriceConstant.Month, RegistrationBasicUnitPriceConstant.Revision, RegistrationBasicUnitPriceConstant.CategoryCode);
                        var name = StackType.REGISTRATION_BASIC_UNIT_PRICE.GetDisplayName();

                        // No site-closing coefficients apply to this set.
                        var hierarchyCategory = new BasicUnitPriceHierarchyCategoryEntity(type, category, name, Enumerable.Empty<MarketUnitPriceSiteClosingCoefficientInfo>());
                        // The category is added before the token check, so cancelling here leaves
                        // a category without hierarchies or prices.
                        LocalRegistrationBasicUnitPriceCategories.Add(hierarchyCategory);
                        if(token.IsCancellationRequested) { return; }

                        // The root gets node 1 and parent 0, then parentNode becomes 1; with two
                        // registered prices the children are nodes 2 and 3 under parent 1, with
                        // display orders 1 and 2 and each carrying its price's code.
                        var parentNode = 0L;
                        var node = 0L;
                        var hierarchies = new List<BasicUnitPriceHierarchyInformationEntity>();
                        hierarchies.Add(new BasicUnitPriceHierarchyInformationEntity(type, category, ++node, parentNode++, BasicUnitPriceElementType.LARGE, string.Empty, name, string.Empty, 1));

                        var displayOrder = 0L;
                        hierarchies.AddRange(construction.RegistrationBasicUnitPrices.Select(x => new BasicUnitPriceHierarchyInformationEntity(type, category, ++node, parentNode, BasicUnitPriceElementType.MEDIUM, string.Empty, string.Empty, x.Item1.BasicUnitPriceCode.Value, ++displayOrder)));
                        LocalRegistrationBasicUnitPriceHierarchies.AddRange(hierarchies);
                        if(token.IsCancellationRequested) { return; }

                        // Display order restarts at 0 so the n-th price gets order n, the same as
                        // its node; the query is enumerated once by AddRange, so the counter
                        // advances once per price.
                        displayOrder = 0;
                        var prices = construction.RegistrationBasicUnitPrices.Select(x => new BasicUnitPriceInformationEntity(x.Item1, ++displayOrder));
                        LocalRegistrationBasicUnitPrices.AddRange(prices);
                    },
                    token
               ).ContinueWith(task => CallbackExceptions(task), TaskContinuationOptions.NotOnCanceled);
        }

        /// <summary>
        /// Loads the file-based set: one fixed category, all hierarchy rows from one library and
        /// all price rows from another.
        /// </summary>
        private static Task CreateOriginalBasicUnitPriceData(ConstructionEntity construction, CancellationToken token)
        {
            return Task.Run(
                    () =>
                    {
                        LocalOriginalBasicUnitPriceCategories.Clear();
                        LocalOriginalBasicUnitPriceHierarchies.Clear();
                        LocalOriginalBasicUnitPrices.Clear();

                        // A missing database file is not an error; the set is simply empty,
                        // without even a category row.
                        if (!File.Exists(OriginalBasicUnitPriceDBFile.DatabaseFilePath)) { return; }

                        if (!ExistsUnitPriceKindDB) { return; }

                        var type = BasicUnitPriceHierarchyCategoryType.ORIGINAL;
                        var category = new BasicUnitPriceCategoryEntity(OriginalBasicUnitPriceConstant.Year, OriginalBasicUnitPriceConstant.Month, OriginalBasicUnitPriceConstant.Revision, OriginalBasicUnitPriceConstant.CategoryCode);
                        var name = StackType.ORIGINAL_BASIC_UNIT_PRICE.GetDisplayName();

                        // Added before the token check, as in the registered-price set.
                        var hierarchyCaategory = new BasicUnitPriceHierarchyCategoryEntity(type, category, name, Enumerable.Empty<MarketUnitPriceSiteClosingCoefficientInfo>());
                        LocalOriginalBasicUnitPriceCategories.Add(hierarchyCaategory);
                        if(token.IsCancellationRequested) { return; }

                        // The extension library is opened inside the hierarchy library's block, so
                        // both are open while prices are read.
                        using (var l = new OriginalBasicUnitPriceHierarchyDBLibrary())
                        {
                            // AddRange enumerates this query at once, while l is still open.
                            var hierarchies = l.SelectAll().Select(x => new BasicUnitPriceHierarchyInformationEntity(type, category, x));
                            LocalOriginalBasicUnitPriceHierarchies.AddRange(hierarchies);
                            if (token.IsCancellationRequested) { return; }

                            using (var e = new OriginalBasicUnitPriceExtensionDBLibrary())
                            {
                                var prices = e.SelectAll().Select(x => new BasicUnitPriceInformationEntity(type, category, x, construction.DynamicMasterData.BasicUnitPriceAggregateMasterData)).ToArray();
                                LocalOriginalBasicUnitPrices.AddRange(prices);
                            }
                        }
                    },
                    token
                ).ContinueWith(task => CallbackExceptions(task), TaskContinuationOptions.NotOnCanceled);
        }

        /// <summary>
        /// Runs after each work task unless it was cancelled. Each inner exception of a faulted
        /// task is posted at Send priority to the captured dispatcher, where the action throws it
        /// on that thread; the continuation itself completes normally, so the stored task reads
        /// RanToCompletion and CommonGet returns whatever the lists hold.
        /// </summary>
        private static void CallbackExceptions(Task task)
        {
            foreach (var e in task.Exception?.InnerExceptions ?? Enumerable.Empty<Exception>()) { CurrentDispatcher?.BeginInvoke(new Action(() => { throw e; }), DispatcherPriority.Send); }
        }

        /// <summary>
        /// Starts a new run when the key differs, waits on each task and returns catalogue,
        /// registration and original categories in that order as a new array; a set whose task
        /// ended cancelled contributes nothing.
        /// </summary>
        internal static IEnumerable<BasicUnitPriceHierarchyCategoryEntity> GetBasicUnitPriceHierarchyCategories(ConstructionEntity construction)
        {
            CreateIfConstructionChanged(construction);

            var categories = new List<BasicUnitPriceHierarchyCategoryEntity>();
            categories.AddRange(CommonGet(CreateBasicUnitPriceDataTask, LocalBasicUnitPriceCategories));
            categories.AddRange(CommonGet(CreateRegistrationBasicUnitPriceDataTask, LocalRegistrationBasicUnitPriceCategories));
            categories.AddRange(CommonGet(CreateOriginalBasicUnitPriceDataTask, LocalOriginalBasicUnitPriceCategories));

            return categories.ToArray();
        }

        /// <summary>
        /// Same flow as GetBasicUnitPriceHierarchyCategories, for the tree nodes of the three sets.
        /// </summary>
        internal static IEnumerable<BasicUnitPriceHierarchyInformationEntity> GetBasicUnitPriceHierarchies(ConstructionEntity construction)
        {
            CreateIfConstructionChanged(construction);

            var categories = new List<BasicUnitPriceHierarchyInformationEntity>();
            categories.AddRange(CommonGet(CreateBasicUnitPriceDataTask, LocalBasicUnitPriceHierarchies));
            categories.AddRange(CommonGet(CreateRegistrationBasicUnitPriceDataTask, LocalRegistrationBasicUnitPriceHierarchies));
            categories.AddRange(CommonGet(CreateOriginalBasicUnitPriceDataTask, LocalOriginalBasicUnitPriceHierarchies));

            return categories.ToArray();
        }

        /// <summary>
        /// Same flow as GetBasicUnitPriceHierarchyCategories, for the price rows of the three sets.
        /// </summary>
        internal static IEnumerable<BasicUnitPriceInformationEntity> GetBasicUnitPrices(ConstructionEntity construction)
        {
            CreateIfConstructionChanged(construction);

            var categories = new List<BasicUnitPriceInformationEntity>();
            categories.AddRange(CommonGet(CreateBasicUnitPriceDataTask, LocalBasicUnitPrices));
            categories.AddRange(CommonGet(CreateRegistrationBasicUnitPriceDataTask, LocalRegistrationBasicUnitPrices));
            categories.AddRange(CommonGet(CreateOriginalBasicUnitPriceDataTask, LocalOriginalBasicUnitPrices));

            return categories.ToArray();
        }

        /// <summary>
        /// Throws when no run has started, blocks on the task, and after a cancelled task gives an
        /// empty sequence; otherwise returns a copy, so callers never hold the shared list.
        /// </summary>
        private static IEnumerable<T> CommonGet<T>(Task task, List<T> list)
        {
            if (task == null) { throw new Exception("データ作成処理未実行"); }

            WaitTask(task);

            if (task.Status != TaskStatus.RanToCompletion) { return Enumerable.Empty<T>(); }

            return list.ToArray();
        }

        /// <summary>
        /// Only the key is compared, so with an unchanged key an unfinished or cancelled run is not
        /// restarted here; Create alone restarts runs for the same key.
        /// </summary>
        private static void CreateIfConstructionChanged(ConstructionEntity construction)
        {
            if (IsEqualUnitPriceKind(construction)) { return; }

            Create(construction);
        }

        /// <summary>
        /// Carries one catalogue category's results from its inner task to the merging loop; a null
        /// entry stands for a category cut off by cancellation.
        /// </summary>
        private class DbData
        {
            public BasicUnitPriceHierarchyCategoryEntity Category { get; }
            public IEnumerable<BasicUnitPriceHierarchyInformationEntity> Hierarchies { get; }
            public IEnumerable<BasicUnitPriceInformationEntity> Infos { get; }

            public DbData(BasicUnitPriceHierarchyCategoryEntity category, IEnumerable<BasicUnitPriceHierarchyInformationEntity> hierarchies, IEnumerable<BasicUnitPriceInformationEntity> infos)
            {
                this.Category = category;
                this.Hierarchies = hierarchies;
                this.Infos = infos;
            }
        }
    }
}
