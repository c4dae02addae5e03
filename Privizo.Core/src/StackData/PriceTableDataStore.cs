/*
 * Caches price-table data for one unit-price kind (district, year, month, revision) in static
 * lists that a background task fills and the getters hand out as copies. Create records the kind
 * and starts CreateData on the thread pool. CreateData reads the construction's standards, sorts
 * its price tables and derives distinct period-and-orderer keys. From those keys it loads
 * hierarchy, yardstick, machine-operation and construction-package groups per standard category,
 * plus built-in groups from OriginalPriceTableDbContext. Every getter first calls
 * CreateIfConstructionChanged, and CommonGet then blocks on the task before copying a list.
 * GetOlder narrows groups to a requested standard and the ones listed after it, caching one result
 * per kind.
 */
using NPOI.POIFS.Crypt.Agile;
using NPOI.POIFS.FileSystem;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace Privizo.Core.StackData
{
    /// <summary>
    /// All state is static and shared by every caller. Create, Reset and Recreate replace it, while
    /// the background task writes to the same lists that the getters read after waiting on that
    /// task.
    /// </summary>
    internal static class PriceTableDataStore
    {
        /// <summary>
        /// Copied from the construction in Create before the task starts. CreateData reads it on
        /// the worker thread and stops right after clearing the lists when it is false.
        /// </summary>
        private static bool ExistsUnitPriceKindDB { get; set; }= false;
        /// <summary>
        /// These four values identify the loaded unit-price kind. IsEqualUnitPriceKind compares
        /// them with a construction to decide whether a rebuild is needed, and ClearUnitPriceKind
        /// empties them so the next comparison fails.
        /// </summary>
        private static string UnitPriceDistrictCode { get; set; }= string.Empty;
        private static string UnitPriceKindYear { get; set; }= string.Empty;
        private static string UnitPriceKindMonth { get; set; }= string.Empty;
        private static short UnitPriceKindRevision { get; set; }= 0;
        /// <summary>
        /// Captured from the thread that calls Create. The continuation in CreateData uses it to
        /// rethrow background exceptions on that thread.
        /// </summary>
        private static Dispatcher CurrentDispatcher { get; set; }= default!;
        /// <summary>
        /// Holds the continuation returned by CreateData, not the work task itself. It is null
        /// before the first Create and after Reset, and CommonGet throws in that state.
        /// </summary>
        private static Task CreateDataTask { get; set; }= default!;
        /// <summary>
        /// Standards in the order the construction lists them. GetOlder treats the first entry as
        /// the current standard and walks the rest in sequence, so this order must not be changed.
        /// </summary>
        private static IEnumerable<PriceTableStandardRecord> StandardYears { get; set; }= Enumerable.Empty<PriceTableStandardRecord>();
        /// <summary>
        /// One record per price table, in the order set by PriceTableUnitPriceKindComparer. Each
        /// record's Order is its position, which the hierarchy getters use for sorting and joining.
        /// </summary>
        private static IEnumerable<StandardRecord> Standards { get; set; }= Enumerable.Empty<StandardRecord>();
        /// <summary>
        /// Flattens the wrapped values of a price-table entity into plain fields so the getters can
        /// join and filter without touching the entity. The index passed in becomes Order.
        /// </summary>
        private record StandardRecord
        {
            public string PriceTableStandardYear { get; }
            public string PriceTableStandardMonth { get; }
            public short PriceTableStandardRevision { get; }
            public string PriceTableYear { get; }
            public string PriceTableMonth { get; }
            public short PriceTableRevision { get; }
            public string PriceTableOrdererCategoryCode { get; }
            public string YardstickYear { get; }
            public string YardstickMonth { get; }
            public short YardstickRevision { get; }
            public string ConstructionPackageYear { get; }
            public string ConstructionPackageMonth { get; }
            public short ConstructionPackageRevision { get; }
            public long DisplayOrder { get; }
            public int Order { get; }
            public StandardRecord(Privizo.Core.Entities.UnitPriceKind.PriceTableUnitPriceKindEntity priceTable, int index)
            {
                PriceTableStandardYear = priceTable.PriceTableStandardYear.Value;
                PriceTableStandardMonth = priceTable.PriceTableStandardMonth.Value;
                PriceTableStandardRevision = priceTable.PriceTableStandardRevision.Value;
                PriceTableYear = priceTable.PriceTableYear.Value;
                PriceTableMonth = priceTable.PriceTableMonth.Value;
                PriceTableRevision = priceTable.PriceTableRevision.Value;
                PriceTableOrdererCategoryCode = priceTable.PriceTableOrdererCategoryCode.Value;
                YardstickYear = priceTable.YardstickYear.Value;
                YardstickMonth = priceTable.YardstickMonth.Value;
                YardstickRevision = priceTable.YardstickRevision.Value;
                ConstructionPackageYear = priceTable.ConstructionPackageYear.Value;
                ConstructionPackageMonth = priceTable.ConstructionPackageMonth.Value;
                ConstructionPackageRevision = priceTable.ConstructionPackageRevision.Value;
                DisplayOrder = priceTable.DisplayOrder.Value;
                Order = index;
            }
        }
        /// <summary>
        /// This is a readonly record struct, so == compares all three fields by value. GetOlder
        /// relies on that to match a requested standard against StandardYears and the cached latest
        /// standard.
        /// </summary>
        private readonly record struct PriceTableStandardRecord
        {
            public string PriceTableStandardYear { get; }
            public string PriceTableStandardMonth { get; }
            public short PriceTableStandardRevision { get; }
            /// <summary>
            /// ClearLists uses the parameterless constructor as the reset value for the
            /// Latest*PriceTableStandard fields.
            /// </summary>
            public PriceTableStandardRecord()
            {
                PriceTableStandardYear = string.Empty;
                PriceTableStandardMonth = string.Empty;
                PriceTableStandardRevision = 0;
            }
            public PriceTableStandardRecord(Privizo.Core.Entities.UnitPriceKind.PriceTableStandardEntity priceTableStandard)
            {
                PriceTableStandardYear = priceTableStandard.PriceTableStandardYear.Value;
                PriceTableStandardMonth = priceTableStandard.PriceTableStandardMonth.Value;
                PriceTableStandardRevision = priceTableStandard.PriceTableStandardRevision.Value;
            }
        }
        /// <summary>
        /// Cancels the running build and waits for it to end, then drops the task
        /// reference and clears the kind and every list. Because CreateDataTask becomes null, any
        /// getter called before the next Create throws from CommonGet.
        /// </summary>
        internal static void Reset()
        {
            Cancellation.Cancel();
            Cancellation.Dispose();
            Cancellation = new CancellationTokenSource();
            try
            {
                CreateDataTask?.Wait();
            }
            catch (AggregateException)
            {
                // The discarded build's faults were already handed to the dispatcher.
            }
            CreateDataTask = default!;
            ClearUnitPriceKind();
            ClearLists();
        }
        /// <summary>
        /// Starts a background rebuild unless the stored kind already matches and the last build
        /// finished. Example: when district, year, month and revision all equal the stored values
        /// and the task ran to completion, it returns at once; a different revision cancels the old
        /// build, waits for it, and starts a new one.
        /// </summary>
        internal static void Create(ConstructionEntity construction)
        {
            // A null construction, or a kind with no standards or no price tables, is rejected
            // before any state changes.
            if (construction == null || construction.UnitPriceKind?.PriceTableStandards?.Any() != true || construction.UnitPriceKind?.PriceTables?.Any() != true)
            {
                throw new ArgumentNullException();
            }
            // When the kind database does not exist, a build of the same kind is kept; for another
            // kind the build below leaves every list empty.
            if (!construction.ExistsUnitPriceKindDB.Value && IsEqualUnitPriceKind(construction))
            {
                return;
            }
            // A build of the same kind made without the database is started over.
            if (IsEqualUnitPriceKind(construction) && ExistsUnitPriceKindDB)
            {
                if (CreateDataTask?.Status == TaskStatus.RanToCompletion)
                {
                    return;
                }
            }
            // The old token is cancelled before the wait so the old task stops at its next check,
            // and a fresh source supplies the token for the new task.
            Cancellation.Cancel();
            Cancellation.Dispose();
            Cancellation = new CancellationTokenSource();
            // Waiting here keeps the old task from writing into the shared lists after the new
            // task has cleared them.
            WaitTask(CreateDataTask);
            CurrentDispatcher = Dispatcher.CurrentDispatcher;
            // The kind is recorded before the task starts, so any getter called during the build
            // sees a match and waits on the new task instead of starting another.
            SetUnitPriceKind(construction);
            ExistsUnitPriceKindDB = construction.ExistsUnitPriceKindDB.Value;
            CreateDataTask = CreateData(construction, Cancellation.Token);
        }
        /// <summary>
        /// Forces a full rebuild even when the kind has not changed, because Reset clears the
        /// stored kind and Create then finds no match.
        /// </summary>
        internal static void Recreate(ConstructionEntity construction)
        {
            Reset();
            Create(construction);
        }
        /// <summary>
        /// Empties every cached list and resets the three Latest*PriceTableStandard markers.
        /// Without that reset, GetOlder could return an older list built for a previous kind.
        /// </summary>
        private static void ClearLists()
        {
            StandardYears = Enumerable.Empty<PriceTableStandardRecord>();
            Standards = Enumerable.Empty<StandardRecord>();
            LocalPriceTableHierarchyGroups.Clear();
            LocalOriginalPriceTableHierarchyGroups.Clear();
            LocalYardstickGroups.Clear();
            LocalMachineOperationGroups.Clear();
            LocalConstructionPackageGroups.Clear();
            LocalOriginalYardstickGroups.Clear();
            LocalOriginalMachineOperationGroups.Clear();
            LocalOriginalConstructionPackageGroups.Clear();
            LocalOlderYardstickGroups.Clear();
            LatestYardstickPriceTableStandard = new PriceTableStandardRecord();
            LocalOlderMachineOperationGroups.Clear();
            LatestMachineOperationPriceTableStandard = new PriceTableStandardRecord();
            LocalOlderConstructionPackageGroups.Clear();
            LatestConstructionPackagePriceTableStandard = new PriceTableStandardRecord();
        }
        /// <summary>
        /// Builds every cache in a fixed order on the thread pool. Cancellation is checked between
        /// steps and ends the work with a plain return, so a cancelled run leaves partly filled
        /// lists and still finishes as RanToCompletion. The Task.Run token only cancels the task if
        /// it is set before the delegate starts.
        /// </summary>
        private static Task CreateData(ConstructionEntity construction, CancellationToken token)
        {
            return Task.Run(() =>
            {
                // The lists are cleared on the worker thread at the start of every run, so a
                // rebuild never appends to data left by an earlier one.
                ClearLists();

                if (!ExistsUnitPriceKindDB)
                {
                    return;
                }

                StandardYears
                    = construction!.UnitPriceKind!.PriceTableStandards!
                    .Select(x => new PriceTableStandardRecord(x))
                    .ToArray();
                // Price tables are sorted by the position of their standard in the construction's
                // standard list, and then by DisplayOrder within the same standard.
                PriceTableUnitPriceKindComparer comparer = new PriceTableUnitPriceKindComparer(construction.UnitPriceKind.PriceTableStandards);
                PriceTableUnitPriceKindEntity[] priceTables
                    = construction.UnitPriceKind.PriceTables!
                    .OrderBy(a => a, comparer)
                    .ToArray();
                // Each record's Order is its index in the sorted array, for example 0, 1, 2 for
                // three tables.
                Standards
                    = priceTables
                    .Select((x, i) => new StandardRecord(x, i))
                    .ToArray();

                // Each summary is the distinct set of period-and-orderer keys for one kind of
                // data. The yardstick summary feeds both the yardstick and the machine-operation
                // groups below.
                IEnumerable<OrdererCategoryEntity> priceTableSummaries = CreatePriceTableSummary(priceTables);
                IEnumerable<OrdererCategoryEntity> yardstickSummaries = CreateYardstickSummary(priceTables);
                IEnumerable<OrdererCategoryEntity> constructionPackageSummaries = CreateConstructionPackageSummary(priceTables);

                if (token.IsCancellationRequested)
                {
                    return;
                }
                LocalPriceTableHierarchyGroups.AddRange(GetPriceTableHierarchyData(priceTableSummaries, CreatePriceTableHierarchyGroup));
                if (token.IsCancellationRequested)
                {
                    return;
                }

                using (OriginalPriceTableDbContext context = new OriginalPriceTableDbContext())
                {
                    // All hierarchy rows are read once into an array and then filtered three
                    // times, once per StackType, in GetOriginalHierarchyGroup.
                    var hierarchyItems = context.OriginalPriceTableHierarchies.ToArray();
                    LocalOriginalPriceTableHierarchyGroups.Add(GetOriginalHierarchyGroup(StackType.ロッド, hierarchyItems));
                    LocalOriginalPriceTableHierarchyGroups.Add(GetOriginalHierarchyGroup(StackType.鉄筋, hierarchyItems));
                    LocalOriginalPriceTableHierarchyGroups.Add(GetOriginalHierarchyGroup(StackType.溶接, hierarchyItems));

                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    LocalYardstickGroups.AddRange(GetYardstickData(yardstickSummaries, CreateYardstickGroup));
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    LocalMachineOperationGroups.AddRange(GetMachineOperationData(yardstickSummaries, CreateMachineOperationGroup));
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    LocalConstructionPackageGroups.AddRange(GetConstructionPackageData(constructionPackageSummaries, CreateConstructionPackageGroup));
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }
                    // All original price-table rows are read once. GetOriginalGroup then splits
                    // them by the IsYardstick, IsMachineOperation and IsConstructionPackage flags.
                    var items = context.OriginalPriceTables.ToArray();
                    LocalOriginalYardstickGroups.Add(GetOriginalGroup(StackType.ロッド, items));
                    LocalOriginalMachineOperationGroups.Add(GetOriginalGroup(StackType.鉄筋, items));
                    LocalOriginalConstructionPackageGroups.Add(GetOriginalGroup(StackType.溶接, items));
                }
            }, token)
            .ContinueWith((task) =>
            {
                using (IEnumerator<Exception> enumerator = (task.Exception?.InnerExceptions ?? Enumerable.Empty<Exception>()).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Exception? ex = enumerator.Current;
                        // Each exception is rethrown inside a dispatcher callback, so it is raised
                        // on the captured thread rather than lost on the worker.
                        CurrentDispatcher?.BeginInvoke(new Action(() => { throw ex; }), DispatcherPriority.Send);
                    }
                }
            }, TaskContinuationOptions.NotOnCanceled);
        }
        /// <summary>
        /// Orders price tables first by the index of their standard in the list passed to the
        /// constructor, and then by DisplayOrder. Example: with standards [A, B], the tables (B,
        /// 1), (A, 5) and (A, 2) sort as (A, 2), (A, 5), (B, 1).
        /// </summary>
        private class PriceTableUnitPriceKindComparer : IComparer<PriceTableUnitPriceKindEntity>
        {
            private IEnumerable<(string, string, short, int)> LocalStandards { get; }
            public PriceTableUnitPriceKindComparer(IEnumerable<PriceTableStandardEntity> priceTableStandards)
            {
                // Stores each standard's year, month and revision with its position in the input
                // sequence, and Compare uses that position as the primary sort key.
                LocalStandards
                    = priceTableStandards
                    .Select((source, index) => (source, index))
                    .OrderBy(x => x.index)
                    .Select(x => (x.source.PriceTableStandardYear.Value, x.source.PriceTableStandardMonth.Value, x.source.PriceTableStandardRevision.Value, x.index))
                    .ToArray();
            }
            public int Compare(PriceTableUnitPriceKindEntity x, PriceTableUnitPriceKindEntity y)
            {
                // Tables from different standards are ranked by their standard's position, so
                // their DisplayOrder values are never compared with each other.
                if (x.PriceTableStandardYear.Value != y.PriceTableStandardYear.Value
                    || x.PriceTableStandardMonth.Value != y.PriceTableStandardMonth.Value
                    || x.PriceTableStandardRevision.Value != y.PriceTableStandardRevision.Value)
                {
                    // Single throws if a table's standard is not in the list, or appears in it
                    // more than once.
                    int xIndex
                        = LocalStandards
                        .Single(s =>
                            s.Item1 == x.PriceTableStandardYear.Value
                            && s.Item2 == x.PriceTableStandardMonth.Value
                            && s.Item3 == x.PriceTableStandardRevision.Value)
                        .Item4;
                    int yIndex
                        = LocalStandards
                        .Single(s =>
                            s.Item1 == y.PriceTableStandardYear.Value
                            && s.Item2 == y.PriceTableStandardMonth.Value
                            && s.Item3 == y.PriceTableStandardRevision.Value)
                        .Item4;
                    if (xIndex == yIndex)
                    {
                        return 0;
                    }
                    else if (xIndex < yIndex)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
                else
                {
                    // Within one standard, the table with the smaller DisplayOrder comes first,
                    // and equal values compare as 0.
                    if (x.DisplayOrder.Value == y.DisplayOrder.Value)
                    {
                        return 0;
                    }
                    else if (x.DisplayOrder.Value < y.DisplayOrder.Value)
                    {
                        return -1;
                    }
                    else
                    {
                        return 1;
                    }
                }
            }
        }
        /// <summary>
        /// Builds one built-in hierarchy group for a StackType. It keeps the rows whose standard
        /// category code and element type match the key from GetOriginalPriceTablePrimaryKey. The
        /// orderer name comes from a constant, and the display order is always 1.
        /// </summary>
        private static PriceTableHierarchyGroupEntity GetOriginalHierarchyGroup(StackType stackType, IEnumerable<Privizo.SQLite.CodeFirst.DBEntities.OriginalPriceTableHierarchyDBEntity> originalHierarchies)
        {
            (
                PriceTableElementType elementType,
                string year,
                string month,
                short revision,
                string ordererCategoryCode,
                string standard,
                string standardName
            ) = GetOriginalPriceTablePrimaryKey(stackType);
            IEnumerable<PriceTableHierarchyInformationEntity> hierarchies
                = originalHierarchies
                .Where(x => x.StandardCategoryCode == standard && x.ElementType == (short)elementType)
                .Select(x => new PriceTableHierarchyInformationEntity(x))
                .ToArray();
            return new PriceTableHierarchyGroupEntity(
                year,
                month,
                revision,
                ordererCategoryCode,
                OriginalPriceTableConstant.OriginalPriceTableOrdererCategoryName,
                standard,
                standardName,
                1,
                hierarchies);
        }
        /// <summary>
        /// Builds one built-in price-table group for a StackType from rows flagged for that kind.
        /// The selected sequences are left lazy here and run over the sequence passed in. Any
        /// StackType other than the three handled ones throws NotSupportedException.
        /// </summary>
        private static PriceTableGroupEntity GetOriginalGroup(StackType stackType, IEnumerable<Privizo.SQLite.CodeFirst.DBEntities.OriginalPriceTableDBEntity> entities)
        {
            (
                PriceTableElementType elementType,
                string year,
                string month,
                short revision,
                string ordererCategoryCode,
                string standard,
                string standardName
            ) = GetOriginalPriceTablePrimaryKey(stackType);
            IEnumerable<PriceTableInformationEntity> items
                = stackType switch
                {
                    StackType.ロッド
                    => entities
                    .Where(x => x.IsYardstick)
                    .Select(x => new PriceTableInformationEntity(x.ToYardstick())),
                    StackType.鉄筋
                    => entities
                    .Where(x => x.IsMachineOperation)
                    .Select(x => new PriceTableInformationEntity(x.ToMachineOperation())),
                    StackType.溶接
                    => entities
                    .Where(x => x.IsConstructionPackage)
                    .Select(x => new PriceTableInformationEntity(x.ToConstructionPackage())),
                    _ => throw new NotSupportedException()
                };
            return new PriceTableGroupEntity(
                year,
                month,
                revision,
                ordererCategoryCode,
                standard,
                items);
        }
        /// <summary>
        /// Maps a StackType to the element type and the constant period, orderer and
        /// standard-category values of its built-in table. GetOriginalHierarchyGroup and
        /// GetOriginalGroup both use it, so their groups share the same key.
        /// </summary>
        private static (
            PriceTableElementType elementType,
            string year,
            string month,
            short revision,
            string ordererCategoryCode,
            string standard,
            string standardName)
            GetOriginalPriceTablePrimaryKey(StackType stackType)
        {
            return stackType switch
            {
                StackType.ロッド
                => (PriceTableElementType.ロッド,
                    OriginalPriceTableConstant.OriginalYardstickYear,
                    OriginalPriceTableConstant.OriginalYardstickMonth,
                    OriginalPriceTableConstant.OriginalYardstickRevision,
                    OriginalPriceTableConstant.OriginalYardstickOrdererCategoryCode,
                    OriginalPriceTableConstant.OriginalYardstickStandardCategoryCode,
                    OriginalPriceTableConstant.OriginalYardstickStandardCategoryName),
                StackType.鉄筋
                => (PriceTableElementType.鉄筋,
                    OriginalPriceTableConstant.OriginalMachineOperationYear,
                    OriginalPriceTableConstant.OriginalMachineOperationMonth,
                    OriginalPriceTableConstant.OriginalMachineOperationRevision,
                    OriginalPriceTableConstant.OriginalMachineOperationOrdererCategoryCode,
                    OriginalPriceTableConstant.OriginalMachineOperationStandardCategoryCode,
                    OriginalPriceTableConstant.OriginalMachineOperationStandardCategoryName),
                StackType.溶接
                => (PriceTableElementType.溶接,
                    OriginalPriceTableConstant.OriginalConstructionPackageYear,
                    OriginalPriceTableConstant.OriginalConstructionPackageMonth,
                    OriginalPriceTableConstant.OriginalConstructionPackageRevision,
                    OriginalPriceTableConstant.OriginalConstructionPackageOrdererCategoryCode,
                    OriginalPriceTableConstant.OriginalConstructionPackageStandardCategoryCode,
                    OriginalPriceTableConstant.OriginalConstructionPackageStandardCategoryName),
                _ => throw new NotSupportedException()
            };
        }
        /// <summary>
        /// Blocks until the given task ends and treats a null task as already done. Cancellation is
        /// ignored, whether it arrives directly or as TaskCanceledException inside an
        /// AggregateException. The first other inner exception is rethrown, and anything else
        /// propagates unchanged.
        /// </summary>
        private static void WaitTask(Task createDataDataTask)
        {
            try
            {
                createDataDataTask?.Wait();
            }
            catch (OperationCanceledException)
            {
            }
            catch (AggregateException e)
            {
                foreach (var v in e.InnerExceptions)
                {
                    if (v is TaskCanceledException)
                    {
                    }
                    else
                    {
                        throw v;
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// All four parts must match. Example: the same district and year, but revision 2 against a
        /// stored revision 1, returns false and leads to a rebuild.
        /// </summary>
        private static bool IsEqualUnitPriceKind(ConstructionEntity construction)
        {
            return UnitPriceDistrictCode == construction!.UnitPriceDistrictCode!.Value
                && UnitPriceKindYear == construction.UnitPriceYear!.UnitPriceKindYear.Value
                && UnitPriceKindMonth == construction.UnitPriceYear.UnitPriceKindMonth.Value
                && UnitPriceKindRevision == construction.UnitPriceYear.UnitPriceKindRevision.Value;
        }
        private static void SetUnitPriceKind(ConstructionEntity construction)
        {
            UnitPriceDistrictCode = construction!.UnitPriceDistrictCode!.Value;
            UnitPriceKindYear = construction.UnitPriceYear!.UnitPriceKindYear.Value;
            UnitPriceKindMonth = construction.UnitPriceYear.UnitPriceKindMonth.Value;
            UnitPriceKindRevision = construction.UnitPriceYear.UnitPriceKindRevision.Value;
        }
        private static void ClearUnitPriceKind()
        {
            UnitPriceDistrictCode = string.Empty;
            UnitPriceKindYear = string.Empty;
            UnitPriceKindMonth = string.Empty;
            UnitPriceKindRevision = 0;
        }
        /// <summary>
        /// Returns the hierarchy groups for one standard, ordered by each record's Order and then
        /// by StandardCategoryDisplayOrder, with the built-in hierarchy groups appended at the end.
        /// Example: if records with Order 3 and 4 match, every group joined to Order 3 comes before
        /// those joined to Order 4.
        /// </summary>
        internal static IEnumerable<PriceTableHierarchyGroupEntity> GetPriceTableHierarchyGroups(ConstructionEntity construction, PriceTableStandardEntity standard)
        {
            CreateIfConstructionChanged(construction);

            var priceTableHierarchies = CommonGet<PriceTableHierarchyGroupEntity>(LocalPriceTableHierarchyGroups).ToArray();
            var filterdStandards = Standards.Where(x => x.PriceTableStandardYear == standard.PriceTableStandardYear.Value && x.PriceTableStandardMonth == standard.PriceTableStandardMonth.Value && x.PriceTableStandardRevision == standard.PriceTableStandardRevision.Value).ToArray();
            // It throws when the requested standard has no records in the loaded kind, so the
            // standard must belong to the construction passed in.
            if (!filterdStandards.Any())
            {
                throw new Exception("引数で渡されたstandardが不正(construction内に含まれていない)");
            }
            // The join links a group to a record by period and orderer code. A group appears once
            // for each matching record.
            var list = priceTableHierarchies
                .Join(filterdStandards
                    , h => (h.Year, h.Month, h.Revision, h.OrdererCategoryCode)
                    , s => (s.PriceTableYear, s.PriceTableMonth, s.PriceTableRevision, s.PriceTableOrdererCategoryCode)
                    , (h, s) => (h, s))
                .OrderBy(x => (x.s.Order, x.h.StandardCategoryDisplayOrder))
                .Select(x => x.h)
                .ToList();
            list.AddRange(LocalOriginalPriceTableHierarchyGroups);
            return list.ToArray();
        }
        /// <summary>
        /// Joins the groups against every record, and Distinct removes the repeats the join
        /// produces when several records share a period and orderer. The built-in hierarchy groups
        /// are appended last.
        /// </summary>
        internal static IEnumerable<PriceTableHierarchyGroupEntity> GetAllPriceTableHierarchyGroups(ConstructionEntity construction)
        {
            CreateIfConstructionChanged(construction);

            var priceTableHierarchies = CommonGet<PriceTableHierarchyGroupEntity>(LocalPriceTableHierarchyGroups).ToArray();
            var list = priceTableHierarchies
                .Join(Standards
                    , h => (h.Year, h.Month, h.Revision, h.OrdererCategoryCode)
                    , s => (s.PriceTableYear, s.PriceTableMonth, s.PriceTableRevision, s.PriceTableOrdererCategoryCode)
                    , (h, s) => h)
                .Distinct(new PriceTableHierarchyGroupEqualityComparer())
                .ToList();
            list.AddRange(LocalOriginalPriceTableHierarchyGroups);
            return list.ToArray();
        }
        /// <summary>
        /// This and the getters below rebuild only when the kind changed. They then block until the
        /// current build ends and return a copy of one list.
        /// </summary>
        internal static IEnumerable<PriceTableGroupEntity> GetYardstickGroups(ConstructionEntity construction)
        {
            CreateIfConstructionChanged(construction);
            return CommonGet<PriceTableGroupEntity>(LocalYardstickGroups);
        }
        internal static IEnumerable<PriceTableGroupEntity> GetMachineOperationGroups(ConstructionEntity construction)
        {
            CreateIfConstructionChanged(construction);
            return CommonGet<PriceTableGroupEntity>(LocalMachineOperationGroups);
        }
        internal static IEnumerable<PriceTableGroupEntity> GetConstructionPackageGroups(ConstructionEntity construcion)
        {
            CreateIfConstructionChanged(construcion);
            return CommonGet<PriceTableGroupEntity>(LocalConstructionPackageGroups);
        }
        internal static IEnumerable<PriceTableGroupEntity> GetOriginalYardstickGroups(ConstructionEntity construction)
        {
            CreateIfConstructionChanged(construction);
            return CommonGet<PriceTableGroupEntity>(LocalOriginalYardstickGroups);
        }
        internal static IEnumerable<PriceTableGroupEntity> GetOriginalMachineOperation(ConstructionEntity construction)
        {
            CreateIfConstructionChanged(construction);
            return CommonGet<PriceTableGroupEntity>(LocalOriginalMachineOperationGroups);
        }
        internal static IEnumerable<PriceTableGroupEntity> GetOriginalConstructionPackageGroups(ConstructionEntity construction)
        {
            CreateIfConstructionChanged(construction);
            return CommonGet<PriceTableGroupEntity>(LocalOriginalConstructionPackageGroups);
        }
        /// <summary>
        /// Returns the yardstick groups that apply to the given standard and the standards listed
        /// after it, keyed by the yardstick period of each record.
        /// </summary>
        internal static IEnumerable<PriceTableGroupEntity> GetOlderYardstickGroups(ConstructionEntity construction, PriceTableStandardEntity priceTableStandard)
        {
            CreateIfConstructionChanged(construction);
            WaitTask(CreateDataTask);
            return GetOlder(
                construction,
                priceTableStandard,
                LatestYardstickPriceTableStandard,
                x => LatestYardstickPriceTableStandard = x,
                LocalOlderYardstickGroups,
                x => (x.YardstickYear, x.YardstickMonth, x.YardstickRevision, x.PriceTableOrdererCategoryCode),
                x => GetYardstickGroups(x));
        }
        /// <summary>
        /// Keys by the yardstick period, matching CreateData, which builds machine-operation groups
        /// from the yardstick summary.
        /// </summary>
        internal static IEnumerable<PriceTableGroupEntity> GetOlderMachineOperationGroups(ConstructionEntity construction, PriceTableStandardEntity priceTableStandard)
        {
            CreateIfConstructionChanged(construction);
            WaitTask(CreateDataTask);
            return GetOlder(
                construction,
                priceTableStandard,
                LatestMachineOperationPriceTableStandard,
                x => LatestMachineOperationPriceTableStandard = x,
                LocalOlderMachineOperationGroups,
                x => (x.YardstickYear, x.YardstickMonth, x.YardstickRevision, x.PriceTableOrdererCategoryCode),
                x => GetMachineOperationGroups(x));
        }
        /// <summary>
        /// Keys by the construction-package period of each record.
        /// </summary>
        internal static IEnumerable<PriceTableGroupEntity> GetOlderConstructionPackageGroups(ConstructionEntity construction, PriceTableStandardEntity priceTableStandard)
        {
            CreateIfConstructionChanged(construction);
            WaitTask(CreateDataTask);
            return GetOlder(
                construction,
                priceTableStandard,
                LatestConstructionPackagePriceTableStandard,
                x => LatestConstructionPackagePriceTableStandard = x,
                LocalOlderConstructionPackageGroups,
                x => (x.ConstructionPackageYear, x.ConstructionPackageMonth, x.ConstructionPackageRevision, x.PriceTableOrdererCategoryCode),
                x => GetConstructionPackageGroups(x));
        }
        /// <summary>
        /// Serves cached results where it can. If the requested standard is the one last computed,
        /// it returns the cached list; if it is the first of StandardYears, it returns every group.
        /// Otherwise it gathers that standard and all standards listed after it, maps their records
        /// to distinct period-and-orderer keys, and keeps the first group found for each key.
        /// Example: with StandardYears [S3, S2, S1] and S2 requested, the records of S2 and S1 are
        /// used.
        /// </summary>
        private static IEnumerable<PriceTableGroupEntity> GetOlder(ConstructionEntity construction, PriceTableStandardEntity priceTableStandard, PriceTableStandardRecord latestStandard, Action<PriceTableStandardRecord> setLatestStandard, List<PriceTableGroupEntity> olderList, Func<StandardRecord, (string, string, short, string)> getOrderers, Func<ConstructionEntity, IEnumerable<PriceTableGroupEntity>> getAll)
        {
            var standard = new PriceTableStandardRecord(priceTableStandard);
            // First throws when StandardYears is empty, so a build must have set it before this
            // runs.
            var existsLatestStandard = StandardYears.First();
            if (standard == latestStandard)
            {
                return olderList.ToArray();
            }
            else if (standard == existsLatestStandard)
            {
                return getAll.Invoke(construction).ToArray();
            }
            else
            {
                bool isAfter = false;
                List<PriceTableStandardRecord> olderStandards = new List<PriceTableStandardRecord>();
                // Once the requested standard is reached, isAfter stays true, so that standard and
                // every one after it in StandardYears are collected.
                foreach (var s in StandardYears)
                {
                    if (isAfter || s == standard)
                    {
                        isAfter = true;
                        olderStandards.Add(s);
                    }
                }
                var filterOrders =
                    Standards
                    .Where(x => olderStandards.Any(os => os.PriceTableStandardYear == x.PriceTableStandardYear && os.PriceTableStandardMonth == x.PriceTableStandardMonth && os.PriceTableStandardRevision == x.PriceTableStandardRevision))
                    .Select(x => getOrderers.Invoke(x))
                    .Distinct()
                    .ToArray();
                var groups = getAll.Invoke(construction);
                // GroupJoin yields null for a key with no group, and OfType drops those nulls.
                // When several groups share a key, only the first is kept.
                var olderGroupJoins =
                    filterOrders
                    .GroupJoin(groups,
                        x => (x.Item1, x.Item2, x.Item3, x.Item4),
                        x => (x.Year, x.Month, x.Revision, x.OrdererCategoryCode),
                        (o, s) => s.FirstOrDefault())
                    .OfType<PriceTableGroupEntity>()
                    .ToArray();
                // The shared list is filled in place and the standard is recorded, so the next
                // call with the same standard takes the first branch.
                olderList.Clear();
                olderList.AddRange(olderGroupJoins);
                setLatestStandard.Invoke(standard);
                return olderList.ToArray();
            }
        }
        /// <summary>
        /// Throws when no build has been started, then waits for the current one. It returns a copy
        /// of the list when the stored task ran to completion, and an empty sequence for any other
        /// status.
        /// </summary>
        private static IEnumerable<T> CommonGet<T>(List<T> list)
        {
            if (CreateDataTask == null)
            {
                throw new Exception("データ作成処理未実行");
            }
            WaitTask(CreateDataTask);
            return CreateDataTask.Status switch
            {
                TaskStatus.RanToCompletion => list.ToArray(),
                _ => Enumerable.Empty<T>()
            };
        }
        /// <summary>
        /// Compares only the unit-price kind, so a different construction with the same kind reuses
        /// the existing cache.
        /// </summary>
        private static void CreateIfConstructionChanged(ConstructionEntity construction)
        {
            if (!IsEqualUnitPriceKind(construction))
            {
                Create(construction);
            }
        }
        private static IEnumerable<PriceTableHierarchyGroupEntity> GetPriceTableHierarchyData(IEnumerable<OrdererCategoryEntity> orderers, Func<StandardCategoryEntity, PriceTableHierarchyGroupEntity> getData)
        {
            return GetPriceTableData(orderers, GetPriceTableHierarchyStandardCodes, getData);
        }
        private static IEnumerable<PriceTableGroupEntity> GetYardstickData(IEnumerable<OrdererCategoryEntity> orderers, Func<StandardCategoryEntity, PriceTableGroupEntity> getData)
        {
            return GetPriceTableData(orderers, GetYardstickStandardCategoryCodes, getData);
        }
        private static IEnumerable<PriceTableGroupEntity> GetMachineOperationData(IEnumerable<OrdererCategoryEntity> orderers, Func<StandardCategoryEntity, PriceTableGroupEntity> getData)
        {
            return GetPriceTableData(orderers, GetMachineOperationStandardCodes, getData);
        }
        private static IEnumerable<PriceTableGroupEntity> GetConstructionPackageData(IEnumerable<OrdererCategoryEntity> orderers, Func<StandardCategoryEntity, PriceTableGroupEntity> getData)
        {
            return GetPriceTableData(orderers, GetConstructionPackageStandardCodes, getData);
        }
        /// <summary>
        /// For each key, asks the database for the standard category codes and builds one item per
        /// code with getData. Example: two keys with three codes each produce six items, in key
        /// order and then code order.
        /// </summary>
        private static IEnumerable<T> GetPriceTableData<T>(IEnumerable<OrdererCategoryEntity> orderers, Func<OrdererCategoryEntity, IEnumerable<string>> getStandardCategoryCodes, Func<StandardCategoryEntity, T> getData) where T : class
        {
            List<T> list = new List<T>();
            foreach (var o in orderers)
            {
                foreach (var code in getStandardCategoryCodes(o))
                {
                    StandardCategoryEntity sc = new StandardCategoryEntity(o.Year, o.Month, o.Revision, o.OrdererCategoryCode, code);
                    list.Add(getData(sc));
                }
            }
            return list.ToArray();
        }
        /// <summary>
        /// The codes are copied to an array inside the using block, so the query finishes before
        /// the library is disposed.
        /// </summary>
        private static IEnumerable<string> GetPriceTableHierarchyStandardCodes(OrdererCategoryEntity orderer)
        {
            using (PriceTableStandardCategoryDBLibrary sc = new PriceTableStandardCategoryDBLibrary(orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode))
            {
                return sc.Select().Select(x => x.PriceTableStandardCategoryCode).ToArray();
            }
        }
        private static IEnumerable<string> GetYardstickStandardCategoryCodes(OrdererCategoryEntity orderer)
        {
            using (YardstickStandardCategoryDBLibrary sc = new YardstickStandardCategoryDBLibrary(orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode))
            {
                return sc.Select().Select(x => x.YardstickStandardCategoryCode).ToArray();
            }
        }
        private static IEnumerable<string> GetMachineOperationStandardCodes(OrdererCategoryEntity orderer)
        {
            using (MachineOperationStandardCategoryDBLibrary sc = new MachineOperationStandardCategoryDBLibrary(orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode))
            {
                return sc.Select().Select(x => x.MachineOperationStandardCategoryCode).ToArray();
            }
        }
        private static IEnumerable<string> GetConstructionPackageStandardCodes(OrdererCategoryEntity orderer)
        {
            using (ConstructionPackageStandardCategoryDBLibrary sc = new ConstructionPackageStandardCategoryDBLibrary(orderer.Year, orderer.Month, orderer.Revision, orderer.OrdererCategoryCode))
            {
                return sc.Select().Select(x => x.ConstructionPackageStandardCategoryCode).ToArray();
            }
        }
        /// <summary>
        /// Opens three libraries: one for the orderer name, one for the standard category's name
        /// and display order, and one for the hierarchy rows under that key.
        /// </summary>
        internal static PriceTableHierarchyGroupEntity CreatePriceTableHierarchyGroup(StandardCategoryEntity key)
        {
            using (PriceTableOrdererCategoryDBLibrary ordererLibrary = new PriceTableOrdererCategoryDBLibrary(key.Year, key.Month, key.Revision))
            {
                var orderer = ordererLibrary.Select(key.OrdererCategoryCode);
                using (PriceTableStandardCategoryDBLibrary standardLibrary = new PriceTableStandardCategoryDBLibrary(key.Year, key.Month, key.Revision, key.OrdererCategoryCode))
                {
                    var standardCategory = standardLibrary.Select(key.StandardCategoryCode);
                    using (PriceTableHierarchyDBLibrary hierarchyLibrary = new PriceTableHierarchyDBLibrary(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode))
                    {
                        return new PriceTableHierarchyGroupEntity(
                            key.Year,
                            key.Month,
                            key.Revision,
                            key.OrdererCategoryCode,
                            orderer.PriceTableOrdererCategoryName,
                            key.StandardCategoryCode,
                            standardCategory.PriceTableStandardCategoryName,
                            standardCategory.DisplayOrder,
                            hierarchyLibrary.SelectAll().Select(x => new PriceTableHierarchyInformationEntity(x)));
                    }
                }
            }
        }
        /// <summary>
        /// Builds one group holding every yardstick row stored under the key.
        /// </summary>
        internal static PriceTableGroupEntity CreateYardstickGroup(StandardCategoryEntity key)
        {
            using (YardstickDBLibrary library = new YardstickDBLibrary(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                return new PriceTableGroupEntity(
                    key.Year,
                    key.Month,
                    key.Revision,
                    key.OrdererCategoryCode,
                    key.StandardCategoryCode,
                    library.SelectAll().Select(x => new PriceTableInformationEntity(x)));
            }
        }
        internal static PriceTableGroupEntity CreateMachineOperationGroup(StandardCategoryEntity key)
        {
            using (MachineOperationDBLibrary library = new MachineOperationDBLibrary(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                return new PriceTableGroupEntity(
                    key.Year,
                    key.Month,
                    key.Revision,
                    key.OrdererCategoryCode,
                    key.StandardCategoryCode,
                    library.SelectAll().Select(x => new PriceTableInformationEntity(x)));
            }
        }
        internal static PriceTableGroupEntity CreateConstructionPackageGroup(StandardCategoryEntity key)
        {
            using (ConstructionPackageDBLibrary library = new ConstructionPackageDBLibrary(key.Year, key.Month, key.Revision, key.OrdererCategoryCode, key.StandardCategoryCode))
            {
                return new PriceTableGroupEntity(
                    key.Year,
                    key.Month,
                    key.Revision,
                    key.OrdererCategoryCode,
                    key.StandardCategoryCode,
                    library.SelectAll().Select(x => new PriceTableInformationEntity(x)));
            }
        }
        /// <summary>
        /// It is replaced with a new instance on every Create and Reset, and its token is handed to
        /// the task started with it.
        /// </summary>
        private static CancellationTokenSource Cancellation { get; set; } = new CancellationTokenSource();
        /// <summary>
        /// Grouping by a new OrdererCategoryEntity and keeping only the keys produces one entry per
        /// key, as judged by that type's equality.
        /// </summary>
        private static IEnumerable<OrdererCategoryEntity> CreatePriceTableSummary(IEnumerable<PriceTableUnitPriceKindEntity> priceTableKinds)
        {
            return priceTableKinds
                .GroupBy(x => new OrdererCategoryEntity(
                    x.PriceTableYear.Value,
                    x.PriceTableMonth.Value,
                    x.PriceTableRevision.Value,
                    x.PriceTableOrdererCategoryCode.Value))
                .Select(x => x.Key)
                .ToArray();
        }
        /// <summary>
        /// Combines the yardstick period with the price-table orderer code, so tables that share
        /// both collapse to one key.
        /// </summary>
        private static IEnumerable<OrdererCategoryEntity> CreateYardstickSummary(IEnumerable<PriceTableUnitPriceKindEntity> priceTableKinds)
        {
            return priceTableKinds
                .GroupBy(x => new OrdererCategoryEntity(
                    x.YardstickYear.Value,
                    x.YardstickMonth.Value,
                    x.YardstickRevision.Value,
                    x.PriceTableOrdererCategoryCode.Value))
                .Select(x => x.Key)
                .ToArray();
        }
        /// <summary>
        /// Combines the construction-package period with the price-table orderer code.
        /// </summary>
        private static IEnumerable<OrdererCategoryEntity> CreateConstructionPackageSummary(this IEnumerable<PriceTableUnitPriceKindEntity> priceTableKinds)
        {
            return priceTableKinds
                .GroupBy(x => new OrdererCategoryEntity(
                    x.ConstructionPackageYear.Value,
                    x.ConstructionPackageMonth.Value,
                    x.ConstructionPackageRevision.Value,
                    x.PriceTableOrdererCategoryCode.Value))
                .Select(x => x.Key)
                .ToArray();
        }
        /// <summary>
        /// These list references never change. Only their contents are cleared and refilled, and
        /// callers receive copies through CommonGet or GetOlder.
        /// </summary>
        private static List<PriceTableHierarchyGroupEntity> LocalPriceTableHierarchyGroups { get; } = new List<PriceTableHierarchyGroupEntity>();
        private static List<PriceTableHierarchyGroupEntity> LocalOriginalPriceTableHierarchyGroups { get; } = new List<PriceTableHierarchyGroupEntity>();
        private static List<PriceTableGroupEntity> LocalYardstickGroups { get; } = new List<PriceTableGroupEntity>();
        private static List<PriceTableGroupEntity> LocalMachineOperationGroups { get; } = new List<PriceTableGroupEntity>();
        private static List<PriceTableGroupEntity> LocalConstructionPackageGroups { get; } = new List<PriceTableGroupEntity>();
        private static List<PriceTableGroupEntity> LocalOriginalYardstickGroups { get; } = new List<PriceTableGroupEntity>();
        private static List<PriceTableGroupEntity> LocalOriginalMachineOperationGroups { get; } = new List<PriceTableGroupEntity>();
        private static List<PriceTableGroupEntity> LocalOriginalConstructionPackageGroups { get; } = new List<PriceTableGroupEntity>();
        /// <summary>
        /// Each Latest* field records the standard for which the matching LocalOlder* list was last
        /// built. GetOlder compares against it to decide whether the cached list can be returned.
        /// </summary>
        private static PriceTableStandardRecord LatestYardstickPriceTableStandard { get; set; } = new PriceTableStandardRecord();
        private static List<PriceTableGroupEntity> LocalOlderYardstickGroups { get; } = new List<PriceTableGroupEntity>();
        private static PriceTableStandardRecord LatestMachineOperationPriceTableStandard { get; set; } = new PriceTableStandardRecord();
        private static List<PriceTableGroupEntity> LocalOlderMachineOperationGroups { get; } = new List<PriceTableGroupEntity>();
        private static PriceTableStandardRecord LatestConstructionPackagePriceTableStandard { get; set; } = new PriceTableStandardRecord();
        private static List<PriceTableGroupEntity> LocalOlderConstructionPackageGroups { get; } = new List<PriceTableGroupEntity>();
    }
}
