/*
 * Manages a local SQLite file of base unit price entries through static methods. Each method opens
 * and disposes its own library object or connection, so no state is shared between calls. Writes
 * first call CreateNewDBFile, which builds the file, sets its password and creates the table, or
 * checks the password of a file that already exists. Entries built from data models or a stack
 * entity get display orders counted on from GetNewDisplayOrder. They are then written in one
 * transaction that is rolled back on any error, and deletes are followed by a vacuum.
 */
using Privizo.Function.KisoTankaSentaku.Model;
using Privizo.SQLite.Configurations;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Privizo.Client.Hardware;
using Privizo.Core.Entities.Stack;

namespace Privizo.Model.OriginalMaterial
{
    public static class OriginalMaterialDBManager
    {
        public static bool IsFileExists()
        {
            return File.Exists(OriginalMaterialDBFile.DatabaseFilePath);
        }

        public static bool IsEmptyTable()
        {
            using (var dbLibrary = new OriginalMaterialDBLibrary())
            {
                return dbLibrary.IsEmptyTable();
            }
        }

        /// <summary>
        /// Short-circuits, so when the file is missing the library is never opened and the result
        /// is false.
        /// </summary>
        public static bool IsAvailableDBFile()
        {
            return IsFileExists() && !IsEmptyTable();
        }

        public static int GetNewDisplayOrder()
        {
            // With no file there are no rows, so numbering starts at 0 without opening the
            // library.
            if (!IsFileExists())
                return 0;

            using (var dbLibrary = new OriginalMaterialDBLibrary())
            {
                return dbLibrary.GetNewDisplayOrder();
            }
        }

        /// <summary>
        /// Returns at once when the file is missing, so it never creates a file.
        /// </summary>
        public static void UpdateDBFilePassword()
        {
            if (!IsFileExists())
                return;

            using (var dbLibrary = new OriginalMaterialDBLibrary())
            {
                try
                {
                    // The call is only a probe: if the file can be read as it is, nothing is
                    // changed.
                    dbLibrary.IsEmptyTable();
                    return;
                }
                catch
                {
                    // Reached only when the probe throws. The password is then set with
                    // useHardwareId false.
                    dbLibrary.SetDatabasePassword(useHardwareId: false);
                }
            }
        }

        /// <summary>
        /// Returns true only when this call created the file and its table. For an existing file it
        /// runs the password check and returns false.
        /// </summary>
        public static bool CreateNewDBFile()
        {
            // 存在しない場合は空のファイルを作る。
            if (!IsFileExists() == true)
            {
                string dir = Path.GetDirectoryName(OriginalMaterialDBFile.DatabaseFilePath);

                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                SQLiteConnection.CreateFile(OriginalMaterialDBFile.DatabaseFilePath);

                using (var dbLibrary = new OriginalMaterialDBLibrary())
                {
                    // Sets the password before GenerateConnection opens the file. The connection
                    // below relies on the password being in place already.
                    dbLibrary.SetDatabasePassword(useHardwareId: true);
                }

                using (var connection = GenerateConnection())
                {
                    using (var dbLibrary = new OriginalMaterialDBLibrary(connection))
                    {
                        // The table is created inside a transaction, so an error leaves no partial
                        // schema behind.
                        using (var transaction = connection.BeginTransaction())
                        {
                            try
                            {
                                dbLibrary.CreateTable();
                                transaction.Commit();
                                return true;
                            }
                            catch
                            {
                                // The connection is closed before the delete so the file is no
                                // longer held open. Removing the half-made file means the next
                                // call starts again from an empty state.
                                connection.Close();
                                File.Delete(OriginalMaterialDBFile.DatabaseFilePath);
                                throw;
                            }
                        }

                    }
                }
            }

            UpdateDBFilePassword();
            return false;
        }

        /// <summary>
        /// Returns a connection that is already open. The caller owns it and must dispose it, as
        /// every caller here does with using.
        /// </summary>
        static SQLiteConnection GenerateConnection()
        {
            var connectionBuilder = new SQLiteConnectionStringBuilder();
            connectionBuilder.DataSource = OriginalMaterialDBFile.DatabaseFilePath;
            // Without a password set here, a file with a password would fail to open on this
            // connection.
            if (SQLiteConfiguration.UsePassword)
                connectionBuilder.Password = HardDiskDrive.DriveGUID;

            var ret = new SQLiteConnection(connectionBuilder.ToString());
            ret.Open();
            return ret;
        }

        public static IEnumerable<OriginalMaterialDBEntity> Select(string priceTableCode, string conditionCode, string conditionItemCode)
        {
            using (var dbLibrary = new OriginalMaterialDBLibrary())
            {
                return dbLibrary.Select(priceTableCode, conditionCode, conditionItemCode);
            }
        }

        public static IEnumerable<OriginalMaterialDBEntity> Select(string priceTableCode, string conditionCode, string conditionItemCode, string basicUnitPriceCode)
        {
            using (var dbLibrary = new OriginalMaterialDBLibrary())
            {
                return dbLibrary.Select(priceTableCode, conditionCode, conditionItemCode, basicUnitPriceCode);
            }
        }

        /// <summary>
        /// Every entry is built before anything is written. A bad model therefore stops the call
        /// with nothing stored.
        /// </summary>
        public static List<OriginalMaterialDBEntity> Regist(string priceTableCode, string conditionCode, string conditionItemCode, IEnumerable<BasicUnitPriceDataModel> dataModels)
        {
            var dbEntities = new List<OriginalMaterialDBEntity>();
            // All models in one call get consecutive orders. For example, if this returns 5 and
            // three models are passed, they get 5, 6 and 7. With no file yet they get 0, 1 and 2.
            int displayOrder = GetNewDisplayOrder();

            foreach (var dataModel in dataModels)
            {
                var dbModel = new OriginalMaterialDBEntity();

                // DateTime.Parse throws a FormatException when UpdateDate is not a readable date,
                // and this happens before the file is touched.
                dbModel.SetOriginalMaterialDBEntityProperties(
                    priceTableCode,
                    conditionCode,
                    conditionItemCode,
                    dataModel.BasicUnitPriceCode,
                    dataModel.DisplayCodeData.DisplayCode,
                    dataModel.DisplayCodeData.DisplaySubCode,
                    dataModel.BasicUnitPriceName,
                    dataModel.BasicUnitPriceStandardName,
                    dataModel.Unit,
                    dataModel.BaseUnitPrice,
                    dataModel.BasicUnitPriceAggregateCategoryCode,
                    dataModel.BasicUnitPriceType,
                    DateTime.Parse(dataModel.UpdateDate),
                    dataModel.Remarks,
                    displayOrder++
                );

                dbEntities.Add(dbModel);
            }

            Regist(dbEntities);

            return dbEntities;
        }

        /// <summary>
        /// Stores a single entry with one new display order, reading each stack field through its
        /// Value.
        /// </summary>
        public static List<OriginalMaterialDBEntity> Regist(string priceTableCode, string conditionCode, string conditionItemCode, BasicUnitPriceStackEntity stack)
        {
            var dbEntities = new List<OriginalMaterialDBEntity>();

            var dbModel = new OriginalMaterialDBEntity();

            dbModel.SetOriginalMaterialDBEntityProperties(
                priceTableCode,
                conditionCode,
                conditionItemCode,
                stack.BasicUnitPriceCode.Value,
                stack.DisplayCode.Value,
                stack.DisplaySubCode.Value,
                stack.Name.Value,
                stack.StandardName.Value,
                stack.Unit.Value,
                stack.UnitPrice.Value,
                stack.AggregateCategoryCode.Value,
                stack.BasicUnitPriceType,
                stack.UpdateDate.Value,
                stack.Remarks.Value,
                GetNewDisplayOrder()
            );

            dbEntities.Add(dbModel);

            Regist(dbEntities);

            return dbEntities;
        }
        
        /// <summary>
        /// All entries go in one transaction. Either every entry is stored or, after rollback, none
        /// is.
        /// </summary>
        public static void Regist(IEnumerable<OriginalMaterialDBEntity> registData)
        {
            // Ensures the file and table exist before the connection opens. The return value is
            // not needed here.
            CreateNewDBFile();

            using (var connection = GenerateConnection())
            {
                using (var dbLibrary = new OriginalMaterialDBLibrary(connection))
                {
                    using (var transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            dbLibrary.Regist(registData);
                            transaction.Commit();
                        }
                        catch
                        {
                            // The original exception is rethrown after rollback, so callers see
                            // the real cause.
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }
        }

        public static void UpdateRecord(IEnumerable<OriginalMaterialDBEntity> updateData)
        {
            // As in Regist, the file and table are created first when missing, so an update
            // against a new file finds the table.
            CreateNewDBFile();

            using (var connection = GenerateConnection())
            {
                using (var dbLibrary = new OriginalMaterialDBLibrary(connection))
                {
                    using (var transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            dbLibrary.UpdateRecord(updateData);
                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                            throw;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the entries matching the three codes and each code in the list, all in one
        /// transaction.
        /// </summary>
        public static void DeleteRecord(
            string priceTableCode, string conditionCode, string conditionItemCode, IEnumerable<string> basicUnitPriceCodeList)
        {
            // Unlike the write methods, this does not call CreateNewDBFile first, so the file is
            // expected to exist already.
            using (var connection = GenerateConnection())
            {
                using (var dbLibrary = new OriginalMaterialDBLibrary(connection))
                {
                    using (var transaction = connection.BeginTransaction())
                    {
                        try
                        {
                            dbLibrary.DeleteRecord(priceTableCode, conditionCode, conditionItemCode, basicUnitPriceCodeList);
                            transaction.Commit();
                        }
                        catch
                        {
                            transaction.Rollback();
                            throw;
                        }

                        // Runs only after Commit, because SQLite cannot vacuum inside an open
                        // transaction.
                        dbLibrary.Vacuum();   // ファイルが肥大化するのを防ぐ
                    }
                }
            }
        }
    }
}
