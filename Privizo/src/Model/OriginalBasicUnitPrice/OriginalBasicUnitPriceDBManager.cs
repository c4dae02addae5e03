/*
 * Keeps a local SQLite file of user-made unit prices, together with a tree of category and price
 * nodes, per-price correction settings and expense-group links. Public entry points first call
 * CreateNewDBFile so the file and its tables exist. Each then opens one connection through
 * GenerateConnection and shares it with several table libraries under a single transaction. Writes
 * commit or roll back as a whole, and most then vacuum. Tree rows for new prices are built by
 * CreateHierarchyDBEntity, which looks up parent nodes by category code in both the master data
 * and the stored custom categories.
 */
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Privizo.Core;
using Privizo.Core.Entities;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Model.OriginalBasicUnitPrice
{
    /// <summary>
    /// Holds no state of its own; every call opens and disposes its own libraries and connections,
    /// so the file path and password settings are read again on each call.
    /// </summary>
    public static class OriginalBasicUnitPriceDBManager
    {
        /// <summary>
        /// Checks only that the file is on disk, not that it can be opened or holds tables.
        /// </summary>
        public static bool IsFileExists()
            => File.Exists(OriginalBasicUnitPriceDBFile.DatabaseFilePath);

        /// <summary>
        /// Opens a library with its own connection. UpdateDBFilePassword treats an exception from
        /// this call as its signal to reset the password.
        /// </summary>
        public static bool IsEmptyTable()
        {
            using (OriginalBasicUnitPriceDBLibrary library = new OriginalBasicUnitPriceDBLibrary())
            {
                return library.IsEmptyTable();
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so no connection is tried when the file is missing.
        /// </summary>
        public static bool IsAvailableDBFile()
            => IsFileExists() && !IsEmptyTable();

        /// <summary>
        /// Returns the next display order for a price record: 0 when there is no file or the table
        /// is empty, otherwise the stored maximum plus one, so a maximum of 7 gives 8.
        /// </summary>
        public static int GetNewDisplayOrder()
        {
            if (!IsFileExists())
            {
                return 0;
            }

            using (OriginalBasicUnitPriceDBLibrary library = new OriginalBasicUnitPriceDBLibrary())
            {
                return library.IsEmptyTable()
                    ? 0
                    : library.GetMaxDisplayOrder() + 1;
            }
        }

        /// <summary>
        /// Without a file there are no stored custom categories, so numbering starts at 0.
        /// Otherwise the category library works out the next value.
        /// </summary>
        public static int GetOriginalCategoryNewDisplayOrder()
        {
            if (!IsFileExists())
            {
                return 0;
            }

            using (OriginalBasicUnitPriceCategoryDBLibrary library = new OriginalBasicUnitPriceCategoryDBLibrary())
            {
                return library.GetOriginalNewDisplayOrder();
            }
        }

        /// <summary>
        /// Does nothing when the file is missing. When the probe read fails, it calls
        /// SetDatabasePassword(false) on a fresh library, and any exception from that call
        /// propagates.
        /// </summary>
        public static void UpdateDBFilePassword()
        {
            if (IsFileExists())
            {
                try
                {
                    IsEmptyTable();
                }
                catch
                {
                    using (OriginalBasicUnitPriceDBLibrary library = new OriginalBasicUnitPriceDBLibrary())
                    {
                        library.SetDatabasePassword(false);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when it has just created and filled the file. It returns false when
        /// the file already existed, after the password check. On any failure during table setup,
        /// it deletes the file and throws.
        /// </summary>
        public static bool CreateNewDBFile()
        {
            if (!File.Exists(OriginalBasicUnitPriceDBFile.DatabaseFilePath))
            {
                string parentDirectory = Path.GetDirectoryName(OriginalBasicUnitPriceDBFile.DatabaseFilePath);
                // Creating the file fails if its folder is absent, so the folder is made first.
                if (!Directory.Exists(parentDirectory))
                {
                    Directory.CreateDirectory(parentDirectory);
                }

                SQLiteConnection.CreateFile(OriginalBasicUnitPriceDBFile.DatabaseFilePath);

                // The password is set through a separate library instance before
                // GenerateConnection opens the connection used for table creation.
                using (OriginalBasicUnitPriceDBLibrary library = new OriginalBasicUnitPriceDBLibrary())
                {
                    library.SetDatabasePassword(true);
                }

                // All libraries share one connection, so every CreateTable call runs inside the
                // single transaction below.
                using (SQLiteConnection connection = GenerateConnection())
                using (OriginalBasicUnitPriceDBLibrary library = new OriginalBasicUnitPriceDBLibrary(connection))
                using (OriginalBasicUnitPriceHierarchyDBLibrary hierarchyLibrary = new OriginalBasicUnitPriceHierarchyDBLibrary(connection))
                using (OriginalBasicUnitPriceCategoryDBLibrary categoryLibrary = new OriginalBasicUnitPriceCategoryDBLibrary(connection))
                using (OriginalBasicUnitPriceToCorrectionDBLibrary correctionLibrary = new OriginalBasicUnitPriceToCorrectionDBLibrary(connection))
                using (OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary expenseKindAggregateLibrary = new OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary(connection))
                using (SQLiteTransaction transaction = connection.BeginTransaction())
                {
                    try
                    {
                        library.CreateTable();

                        // Top-level category nodes come from the aggregate data. If reading it
                        // throws, one placeholder category with display order 0 is used instead,
                        // so the tree always has at least one root category.
                        List<BasicUnitPriceAggregateDBEntity> aggregates = new List<BasicUnitPriceAggregateDBEntity>();
                        try
                        {
                            aggregates.AddRange(GetBasicUnitPriceAggregates());
                        }
                        catch
                        {
                            aggregates.Add
                            (
                                new BasicUnitPriceAggregateDBEntity()
                                {
                                    BasicUnitPriceAggregateCategoryCode = "KDSLAGGDUMMY",
                                    BasicUnitPriceAggregateCategoryName = "オリジナル",
                                    BasicUnitPriceType = BasicUnitPriceType.BasicUnitPrice,
                                    DisplayOrder = 0
                                }
                            );
                        }

                        // Category nodes are written before the other tables, from the list built
                        // above.
                        hierarchyLibrary.CreateTable(aggregates);
                        correctionLibrary.CreateTable();
                        expenseKindAggregateLibrary.CreateTable();
                        categoryLibrary.InitializeTable();

                        transaction.Commit();

                        return true;
                    }
                    catch
                    {
                        // The connection is closed first so the file is no longer held open and
                        // File.Delete can remove it. The next call then starts over from a missing
                        // file.
                        connection.Close();
                        File.Delete(OriginalBasicUnitPriceDBFile.DatabaseFilePath);
                        throw;
                    }
                }
            }

            // Reached only when the file already existed.
            UpdateDBFilePassword();

            return false;
        }

        /// <summary>
        /// Returns an already opened connection that the caller owns and must dispose. A password
        /// is applied only when SQLiteConfiguration.UsePassword is set, and it is taken from the
        /// drive value shown.
        /// </summary>
        private static SQLiteConnection GenerateConnection()
        {
            SQLiteConnectionStringBuilder sb = new SQLiteConnectionStringBuilder()
            {
                DataSource = OriginalBasicUnitPriceDBFile.DatabaseFilePath
            };
            if (SQLiteConfiguration.UsePassword)
            {
                sb.Password = Client.Hardware.HardDiskDrive.DriveGUID;
            }

            SQLiteConnection connection = new SQLiteConnection(sb.ToString());
            connection.Open();

            return connection;
        }

        /// <summary>
        /// Builds one price node per entity, each hung under the node of its category. Node numbers
        /// continue from the current maximum, and each node's DisplayOrder equals its Node. For
        /// example, with a maximum of 40 and three entities, the nodes are 41, 42 and 43.
        /// </summary>
        private static List<BasicUnitPriceHierarchyDBEntity> CreateHierarchyDBEntity(
            IEnumerable<OriginalBasicUnitPriceDBEntity> entityData
            , OriginalBasicUnitPriceHierarchyDBLibrary hierarchyLib
            , OriginalBasicUnitPriceCategoryDBLibrary categoryLib
        )
        {
            int nodeNumber = hierarchyLib.GetMaxNode() + 1;

            // Maps each known category code, from both the master data and the stored custom
            // categories, to its tree entity. A code present in both sources makes Dictionary.Add
            // throw.
            Dictionary<string, BasicUnitPriceHierarchyDBEntity> categories = new Dictionary<string, BasicUnitPriceHierarchyDBEntity>();
            List<string> categoryCodes = new List<string>();
            categoryCodes.AddRange(CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.OriginalBasicUnitPriceAggregates.Select(x => x.BasicUnitPriceAggregateCategoryCode));
            categoryCodes.AddRange(categoryLib.SelectOriginal().Select(x => x.BasicUnitPriceAggregateCategoryCode));
            foreach (string code in categoryCodes)
            {
                categories.Add(code, hierarchyLib.SelectFromCategoryCode(code));
            }

            List<BasicUnitPriceHierarchyDBEntity> hierarchyDB = new List<BasicUnitPriceHierarchyDBEntity>();
            // The indexer throws KeyNotFoundException when an entity's category code is not among
            // the mapped codes, which makes the enclosing transaction roll back.
            foreach (OriginalBasicUnitPriceDBEntity item in entityData)
            {
                BasicUnitPriceHierarchyDBEntity entity = new BasicUnitPriceHierarchyDBEntity()
                {
                    Node = nodeNumber,
                    ParentNode = categories[item.BasicUnitPriceAggregateCategoryCode].Node,
                    ElementType = (short)BasicUnitPriceHierarchyDBEntity.ElementTypes.BasicUnitPrice,
                    CategoryCode = null,
                    CategoryName = null,
                    BasicUnitPriceCode = item.BasicUnitPriceCode,
                    DisplayOrder = nodeNumber++
                };

                hierarchyDB.Add(entity);
            }

            return hierarchyDB;
        }

        /// <summary>
        /// Builds top-level category nodes (ParentNode 0) with no price code. Numbering follows the
        /// same max-plus-one rule as the price overload, with DisplayOrder equal to Node.
        /// </summary>
        private static List<BasicUnitPriceHierarchyDBEntity> CreateHierarchyDBEntity(
            IEnumerable<BasicUnitPriceAggregateDBEntity> entityData
            , OriginalBasicUnitPriceHierarchyDBLibrary hierarchyLib
        )
        {
            List<BasicUnitPriceHierarchyDBEntity> hierarchyDB = new List<BasicUnitPriceHierarchyDBEntity>();

            int nodeNumber = hierarchyLib.GetMaxNode() + 1;
            foreach (BasicUnitPriceAggregateDBEntity item in entityData)
            {
                BasicUnitPriceHierarchyDBEntity entity = new BasicUnitPriceHierarchyDBEntity()
                {
                    Node = nodeNumber,
                    ParentNode = 0,
                    ElementType = (short)BasicUnitPriceHierarchyDBEntity.ElementTypes.Category,
                    CategoryCode = item.BasicUnitPriceAggregateCategoryCode,
                    CategoryName = item.BasicUnitPriceAggregateCategoryName,
                    BasicUnitPriceCode = null,
                    DisplayOrder = nodeNumber++
                };

                hierarchyDB.Add(entity);
            }

            return hierarchyDB;
        }

        /// <summary>
        /// Turns stacks into new price entities with their correction and expense-group rows, saves
        /// everything in one transaction through the overload below, and returns the entities with
        /// their generated codes.
        /// </summary>
        public static List<OriginalBasicUnitPriceDBEntity> Regist(IEnumerable<IBaseStack> stacks)
        {
            List<OriginalBasicUnitPriceDBEntity> retval = new List<OriginalBasicUnitPriceDBEntity>();

            // Valid category codes are gathered once, before the loop, from the master data and
            // the stored custom categories.
            List<string> categoryCodes = new List<string>();
            List<BasicUnitPriceToCorrectionDBEntity> corrections = new List<BasicUnitPriceToCorrectionDBEntity>();
            List<BasicUnitPriceToExpenseKindAggregateDBEntity> expenseKindAggregates = new List<BasicUnitPriceToExpenseKindAggregateDBEntity>();

            categoryCodes.AddRange(CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.OriginalBasicUnitPriceAggregates.Select(x => x.BasicUnitPriceAggregateCategoryCode));
            using (OriginalBasicUnitPriceCategoryDBLibrary library = new OriginalBasicUnitPriceCategoryDBLibrary())
            {
                categoryCodes.AddRange(library.SelectOriginal().Select(x => x.BasicUnitPriceAggregateCategoryCode));

                int nextDisplayOrder = GetNewDisplayOrder();
                foreach (IBaseStack stack in stacks)
                {
                    // Every stack must implement IBasicUnitPriceCore; any other stack makes the
                    // whole call throw before anything is saved.
                    IBasicUnitPriceCore item = (stack as IBasicUnitPriceCore) ?? throw new Exception();
                    int displayOrder = nextDisplayOrder++;

                    OriginalBasicUnitPriceDBEntity dbEntity = new OriginalBasicUnitPriceDBEntity();
                    // The display code falls back from DisplayCode to NotationCode to an empty
                    // string. The source price is rounded before storing, and today's date is
                    // stored with the record.
                    dbEntity.SetOriginalBasicUnitPriceDBEntityProperties
                    (
                        UniqueCode.Generate(),
                        !string.IsNullOrEmpty(item.DisplayCode.Value) ? item.DisplayCode.Value : !string.IsNullOrEmpty(item.NotationCode.Value) ? item.NotationCode.Value : string.Empty,
                        item.Name.Value,
                        item.StandardName.Value,
                        item.Unit.Value,
                        Privizo.Common.Utility.Utility.ConvertToRoundDecimal(item.SourceUnitPrice.Value),
                        item.AggregateCategoryCode.Value,
                        item.IsNotSiteClosingCorrectionTarget.Value,
                        DateTime.Today,
                        item.Memo.Value,
                        displayOrder
                    );

                    // Only corrections whose origin is Normal are stored. Each is tied to the
                    // price by the code generated just above. Flags become 1 or 0, and a null flag
                    // counts as 0.
                    if (item.Corrections?.Any() == true)
                    {
                        // AddRange enumerates the Select right away, so the lambda reads dbEntity
                        // while it still belongs to this iteration.
                        corrections.AddRange(item.Corrections.Where(x => x.CorrectionOrigin.Value == CorrectionOriginType.Normal).Select
                        (
                            x =>
                            {
                                BasicUnitPriceToCorrectionDBEntity correction = new BasicUnitPriceToCorrectionDBEntity();
                                correction.SetBasicUnitPriceToCorrectionDBEntityProperties
                                (
                                    dbEntity.BasicUnitPriceCode,
                                    x.CorrectionCode.Value,
                                    x.IsSelected.Value == true ? (short)1 : (short)0,
                                    x.CorrectionValue.Value.ToString(),
                                    x.IsInvalid.Value == true ? (short)1 : (short)0,
                                    x.IsCharacteristicCorrection.Value
                                );

                                return correction;
                            }
                        ));
                    }

                    // Each expense group is linked by the same generated code, and IsSelected
                    // becomes DefaultSetting 1 or 0.
                    if (item.ExpenseKindAggregates?.Any() == true)
                    {
                        expenseKindAggregates.AddRange(item.ExpenseKindAggregates.Select
                        (
                            x =>
                            {
                                return new BasicUnitPriceToExpenseKindAggregateDBEntity()
                                {
                                    BasicUnitPriceCode = dbEntity.BasicUnitPriceCode,
                                    ExpenseKindAggregateCode = x.ExpenseKindAggregateCode.Value,
                                    DefaultSetting = x.IsSelected.Value == true ? (short)1 : (short)0
                                };
                            }
                        ));
                    }

                    // A category code that matches no known category is replaced by the master
                    // default. This keeps the parent lookup in CreateHierarchyDBEntity from
                    // failing for that entity.
                    if (!categoryCodes.Contains(dbEntity.BasicUnitPriceAggregateCategoryCode))
                    {
                        dbEntity.SetBasicUnitPriceAggregateCategoryCode(CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.DefaultOriginalBasicUnitPriceAggregateCategoryCode);
                    }

                    retval.Add(dbEntity);
                }

                Regist(retval, corrections, expenseKindAggregates);
                return retval;
            }
        }

        /// <summary>
        /// Writes prices with their tree nodes, corrections and expense links in one transaction.
        /// Any null or empty argument is skipped, and if no argument has rows, only the commit and
        /// vacuum run.
        /// </summary>
        public static void Regist
        (
            IEnumerable<OriginalBasicUnitPriceDBEntity> registData
            , IEnumerable<BasicUnitPriceToCorrectionDBEntity> corrections = null
            , IEnumerable<BasicUnitPriceToExpenseKindAggregateDBEntity> expenseKindAggregates = null
        )
        {
            // Makes sure the file and tables exist before connecting. The return value is not
            // needed here.
            CreateNewDBFile();

            using (SQLiteConnection connection = GenerateConnection())
            using (OriginalBasicUnitPriceDBLibrary library = new OriginalBasicUnitPriceDBLibrary(connection))
            using (OriginalBasicUnitPriceHierarchyDBLibrary hierarchyLibrary = new OriginalBasicUnitPriceHierarchyDBLibrary(connection))
            using (OriginalBasicUnitPriceCategoryDBLibrary categoryLibrary = new OriginalBasicUnitPriceCategoryDBLibrary(connection))
            using (OriginalBasicUnitPriceToCorrectionDBLibrary correctionLibrary = new OriginalBasicUnitPriceToCorrectionDBLibrary(connection))
            using (OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary expenseKindAggregateLibrary = new OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary(connection))
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                try
                {
                    if (registData != null
                        && registData.Any())
                    {
                        library.Regist(registData);
                        // Tree nodes are built after the price rows are added, on the same
                        // connection, so the node maximum and category lookups see this
                        // transaction's state.
                        hierarchyLibrary.Regist(CreateHierarchyDBEntity(registData, hierarchyLibrary, categoryLibrary));
                    }

                    if (corrections != null
                        && corrections.Any())
                    {
                        correctionLibrary.Regist(corrections);
                    }

                    if (expenseKindAggregates != null
                        && expenseKindAggregates.Any())
                    {
                        expenseKindAggregateLibrary.Regist(expenseKindAggregates);
                    }

                    transaction.Commit();
                }
                catch
                {
                    // Rollback undoes every table written so far, and rethrowing with throw keeps
                    // the original exception and stack.
                    transaction.Rollback();
                    throw;
                }

                // Vacuum runs after Commit because SQLite cannot VACUUM inside an open
                // transaction.
                library.Vacuum();
            }
        }

        /// <summary>
        /// Removes the given price codes from the price, tree, correction and expense-link tables
        /// in one transaction. It does not call CreateNewDBFile, and the list is passed to each
        /// library as given.
        /// </summary>
        public static void DeleteRecord(IEnumerable<string> basicUnitPriceCodeList)
        {
            using (SQLiteConnection connection = GenerateConnection())
            using (OriginalBasicUnitPriceDBLibrary library = new OriginalBasicUnitPriceDBLibrary(connection))
            using (OriginalBasicUnitPriceHierarchyDBLibrary hierarchyLibrary = new OriginalBasicUnitPriceHierarchyDBLibrary(connection))
            using (OriginalBasicUnitPriceToCorrectionDBLibrary correctionLibrary = new OriginalBasicUnitPriceToCorrectionDBLibrary(connection))
            using (OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary expenseKindAggregateLibrary = new OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary(connection))
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                try
                {
                    library.DeleteRecord(basicUnitPriceCodeList);
                    hierarchyLibrary.DeleteRecord(basicUnitPriceCodeList);
                    correctionLibrary.DeleteRecord(basicUnitPriceCodeList);
                    expenseKindAggregateLibrary.DeleteRecord(basicUnitPriceCodeList);

                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }

                library.Vacuum();
            }
        }

        /// <summary>
        /// Applies deletes, then updates, then new rows, all in one transaction. Because deletes
        /// come first, a code both deleted and re-registered ends up as a new row.
        /// </summary>
        public static void BulkUpdate
        (
            IEnumerable<OriginalBasicUnitPriceDBEntity> registDataList
            , IEnumerable<(OriginalBasicUnitPriceDBEntity Entity, bool CorrectionUpdate)> updateDataList
            , IEnumerable<string> deleteCodeList
        )
        {
            CreateNewDBFile();

            using (SQLiteConnection connection = GenerateConnection())
            using (OriginalBasicUnitPriceDBLibrary library = new OriginalBasicUnitPriceDBLibrary(connection))
            using (OriginalBasicUnitPriceHierarchyDBLibrary hierarchyLibrary = new OriginalBasicUnitPriceHierarchyDBLibrary(connection))
            using (OriginalBasicUnitPriceCategoryDBLibrary categoryLibrary = new OriginalBasicUnitPriceCategoryDBLibrary(connection))
            using (OriginalBasicUnitPriceToCorrectionDBLibrary correctionLibrary = new OriginalBasicUnitPriceToCorrectionDBLibrary(connection))
            using (OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary expenseKindAggregateLibrary = new OriginalBasicUnitPriceToExpenseKindAggregateDBLibrary(connection))
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                try
                {
                    if (deleteCodeList != null
                        && deleteCodeList.Any())
                    {
                        library.DeleteRecord(deleteCodeList);
                        hierarchyLibrary.DeleteRecord(deleteCodeList);
                        correctionLibrary.DeleteRecord(deleteCodeList);
                        expenseKindAggregateLibrary.DeleteRecord(deleteCodeList);
                    }

                    if (updateDataList != null
                        && updateDataList.Any())
                    {
                        // For updated prices, the tree rows are rebuilt with
                        // CreateHierarchyDBEntity, so they carry new node numbers and the parent
                        // of the entity's current category.
                        library.UpdateRecord(updateDataList.Select(x => x.Entity));
                        hierarchyLibrary.UpdateRecord(CreateHierarchyDBEntity(updateDataList.Select(x => x.Entity), hierarchyLibrary, categoryLibrary));

                        // Only entries flagged with CorrectionUpdate have their non-characteristic
                        // correction rows removed. The rows for other updated prices are left as
                        // they are.
                        if (updateDataList.Any(x => x.CorrectionUpdate))
                        {
                            correctionLibrary.DeleteNotCharacteristicCorrectionRecord(updateDataList.Where(x => x.CorrectionUpdate).Select(x => x.Entity.BasicUnitPriceCode));
                        }
                    }

                    if (registDataList != null
                        && registDataList.Any())
                    {
                        // New prices are added last, so their node numbers continue after any
                        // nodes made for updates in this same transaction.
                        library.Regist(registDataList);
                        hierarchyLibrary.Regist(CreateHierarchyDBEntity(registDataList, hierarchyLibrary, categoryLibrary));
                    }

                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }

                library.Vacuum();
            }
        }

        /// <summary>
        /// Applies deletes, updates and new rows for custom categories and their top-level tree
        /// nodes in one transaction. Unlike the price methods, it does not vacuum afterwards.
        /// </summary>
        public static void OriginalCategoryBulkUpdate
        (
            IEnumerable<BasicUnitPriceAggregateDBEntity> registDataList
            , IEnumerable<BasicUnitPriceAggregateDBEntity> updateDataList
            , IEnumerable<string> deleteCodeList
        )
        {
            CreateNewDBFile();

            using (SQLiteConnection connection = GenerateConnection())
            using (OriginalBasicUnitPriceHierarchyDBLibrary hierarchyLibrary = new OriginalBasicUnitPriceHierarchyDBLibrary(connection))
            using (OriginalBasicUnitPriceCategoryDBLibrary categoryLibrary = new OriginalBasicUnitPriceCategoryDBLibrary(connection))
            using (SQLiteTransaction transaction = connection.BeginTransaction())
            {
                try
                {
                    if (deleteCodeList != null
                        && deleteCodeList.Any())
                    {
                        // The same hierarchy DeleteRecord used for price codes is given category
                        // codes here.
                        categoryLibrary.DeleteOriginal(deleteCodeList);
                        hierarchyLibrary.DeleteRecord(deleteCodeList);
                    }

                    if (updateDataList != null
                        && updateDataList.Any())
                    {
                        categoryLibrary.UpdateOriginal(updateDataList);
                        hierarchyLibrary.UpdateRecord(CreateHierarchyDBEntity(updateDataList, hierarchyLibrary));
                    }

                    if (registDataList != null
                        && registDataList.Any())
                    {
                        categoryLibrary.RegistOriginal(registDataList);
                        hierarchyLibrary.Regist(CreateHierarchyDBEntity(registDataList, hierarchyLibrary));
                    }

                    transaction.Commit();
                }
                catch
                {
                    transaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Pads the sequence to nine digits after the prefix, so 12 becomes ORIGINAL000000012.
        /// </summary>
        public static string CreateOriginalCategoryCode(int sequence)
            => $"ORIGINAL{sequence:D9}";

        /// <summary>
        /// The inverse of CreateOriginalCategoryCode: ORIGINAL000000012 gives 12. It throws when
        /// the code is shorter than the prefix or the rest is not an integer.
        /// </summary>
        public static int ResolveOriginalCategoryCodeNumber(string code)
            => int.Parse(code.Substring("ORIGINAL".Length));

        /// <summary>
        /// Keeps only the aggregates whose category code matches at least one stored record. An
        /// aggregate appears once per match, because the inner join repeats it.
        /// </summary>
        private static IEnumerable<BasicUnitPriceAggregateDBEntity> GetBasicUnitPriceAggregates()
        {
            BasicUnitPriceAggregateDBLibrary library = new BasicUnitPriceAggregateDBLibrary();

            IEnumerable<BasicUnitPriceAggregateDBEntity> aggregates = library.SelectBasicUnitPriceAggregates();
            IEnumerable<OriginalBasicUnitPriceToAggregateDBEntity> originalForAggregates = library.SelectOriginalBasicUnitPricesToAggregates();

            // ToArray runs the deferred join right away. A read failure therefore throws inside
            // CreateNewDBFile's inner try, which then uses the placeholder category instead.
            return aggregates.Join
                (
                    originalForAggregates,
                    a => a.BasicUnitPriceAggregateCategoryCode,
                    o => o.BasicUnitPriceAggregateCategoryCode,
                    (a, o) => a
                )
                .ToArray();
        }
    }
}
