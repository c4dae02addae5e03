/*
 * Reads every row of the stack area hierarchy extension table from the database file that
 * StackAreaDBFile resolves from year, month, revision and orderer category code. The constructor
 * hands that path to BaseDBLibrary, and Select wraps the inherited Connection in a DAO.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 重複検査拡張テーブルのDBライブラリです。
    /// </summary>
    public sealed class StackAreaHierarchyExtensionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 重複検査拡張テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public StackAreaHierarchyExtensionDBLibrary(
            string stackAreaYear,
            string stackAreaMonth,
            short stackAreaRevision,
            string stackAreaOrdererCategoryCode)
            : base(new StackAreaDBFile(stackAreaYear, stackAreaMonth, stackAreaRevision, stackAreaOrdererCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 重複検査拡張テーブルの行を選択します。
        /// </summary>
        /// <returns>重複検査拡張テーブルの行</returns>
        public IEnumerable<StackAreaHierarchyExtensionDBEntity> Select()
        {
            // A new DAO is built on each call over the shared Connection, so no DAO instance
            // outlives the call and nothing is cached between calls.
            var dao = new StackAreaHierarchyExtensionDao(Connection);
            return dao.Select();
        }
    }
}
