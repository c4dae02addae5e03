/*
 * Reads every condition extension row for a yardstick code from the file YardstickDBFile resolves,
 * using YardstickConditionExtensionAllDao. YardstickCommonDBLibrary.SelectConditions makes the
 * same call.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 積算-条件拡張テーブル(全行)のDBライブラリです。
    /// </summary>
    public sealed class YardstickConditionExtensionAllDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 積算-条件拡張テーブル(全行)のDBライブラリのコンストラクタです。
        /// </summary>
        public YardstickConditionExtensionAllDBLibrary(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
            : base(new YardstickDBFile(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算-条件拡張テーブル(全行)からリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-条件拡張テーブルのリスト</returns>
        public IEnumerable<YardstickConditionExtensionDBEntity> Select(string yardstickCode)
        {
            // YardstickConditionExtensionDBLibrary uses YardstickConditionExtensionDao instead.
            // Both libraries return the same entity type from different DAOs, so choosing a
            // library decides which query runs.
            var dao = new YardstickConditionExtensionAllDao(Connection);
            return dao.SelectList(yardstickCode);
        }
    }
}
