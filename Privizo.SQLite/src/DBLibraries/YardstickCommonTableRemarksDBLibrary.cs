/*
 * Reads the remarks attached to one common display table, keyed by common table code, from the
 * file YardstickCommonTableDBFile resolves from the five edition and category values. For equal
 * arguments, it opens the same file as YardstickCommonTableCellDBLibrary.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 積算統一表示方式-備考テーブルのDBライブラリです。
    /// </summary>
    public sealed class YardstickCommonTableRemarksDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 積算統一表示方式-備考テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public YardstickCommonTableRemarksDBLibrary(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
            : base(new YardstickCommonTableDBFile(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算統一方式-備考テーブルから行を選択します。
        /// </summary>
        /// <param name="commonTableCode">積算統一方式表示テーブルのコード</param>
        /// <returns>積算統一方式-備考テーブルの行</returns>
        public IEnumerable<YardstickCommonTableRemarksDBEntity> Select(string commonTableCode)
        {
            // The key is a common table code, not a yardstick code, and it is forwarded to the DAO
            // unchanged.
            var dao = new YardstickCommonTableRemarksDao(Connection);
            return dao.Select(commonTableCode);
        }
    }
}
