/*
 * Reads every cell row of the common display table from the file YardstickCommonTableDBFile
 * resolves from year, month, revision, orderer category and standard category. This is a different
 * file class from YardstickDBFile, though it takes the same five values.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 積算統一方式テーブルのDBです。
    /// </summary>
    public sealed class YardstickCommonTableCellDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 積算統一方式テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public YardstickCommonTableCellDBLibrary(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
            : base(new YardstickCommonTableDBFile(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算統一方式テーブルから行を選択します。
        /// </summary>
        /// <returns>積算統一方式テーブルの行</returns>
        public IEnumerable<YardstickCommonTableCellDBEntity> Select()
        {
            // No key is taken, so the full cell set for that file comes back in one collection.
            var dao = new YardstickCommonTableCellDao(Connection);
            return dao.Select();
        }
    }
}
