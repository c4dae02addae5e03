/*
 * Reads and writes the recently used reports in the user file RecentUsedReport (the class name's
 * spelling is the one its caller uses).
 */
using System.Collections.Generic;
using System.Data.SQLite;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// Keeps the recently used report records in the RecentUsedReport user file, opened by its
    /// static path or on a caller's connection. Each method builds a new RecentUsedReportDao on the
    /// inherited Connection and forwards to it. Records are selected and deleted by the same four
    /// report values: year, month, revision and category code.
    /// </summary>
    public sealed class RecentUsedReportDBLibray : BaseDBLibrary
    {
        public RecentUsedReportDBLibray() : base(RecentUsedReportDBFile.DatabaseFilePath) { }

        /// <summary>
        /// Lets the caller supply the connection instead of opening the file path.
        /// </summary>
        public RecentUsedReportDBLibray(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// true: puts the password on a new file; false: re-keys an existing file to it.
        /// </summary>
        public new void SetDatabasePassword(bool useProductOriginalPassword)
        {
            // The new modifier hides the base member. A call through this type or through the base
            // type runs the same base code with the flag unchanged.
            base.SetDatabasePassword(useProductOriginalPassword);
        }

        public bool IsEmptyTable()
        {
            // True only when the DAO counts zero records.
            return new RecentUsedReportDao(Connection).GetRecordCount() == 0;
        }

        public void CreateTable()
        {
            new RecentUsedReportDao(Connection).CreateTable();
        }

        public IEnumerable<RecentUsedReportDBEntity> Select(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode)
        {
            return new RecentUsedReportDao(Connection).Select(reportYear, reportMonth, reportRevision, reportCategoryCode);
        }

        public void Regist(IEnumerable<RecentUsedReportDBEntity> registData)
        {
            new RecentUsedReportDao(Connection).Regist(registData);
        }

        public void UpdateRecord(IEnumerable<RecentUsedReportDBEntity> updateData)
        {
            new RecentUsedReportDao(Connection).UpdateRecord(updateData);
        }

        public void DeleteRecord(string reportYear, string reportMonth, short reportRevision, string reportCategoryCode)
        {
            // The delete takes no code list and runs as one DAO call for the four key values, with
            // no chunking.
            new RecentUsedReportDao(Connection).DeleteRecord(reportYear, reportMonth, reportRevision, reportCategoryCode);
        }

        public void Vacuum()
        {
            new RecentUsedReportDao(Connection).Vacuum();
        }
    }
}
