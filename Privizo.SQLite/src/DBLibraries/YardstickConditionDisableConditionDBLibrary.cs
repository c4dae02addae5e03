/*
 * Reads the conditions that disable other conditions for one yardstick code, from the file
 * YardstickDBFile resolves from year, month, revision, orderer category and standard category. The
 * same read is available through YardstickCommonDBLibrary.SelectDisables.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 積算-条件削除条件テーブルのDBライブラリです。
    /// </summary>
    public sealed class YardstickConditionDisableConditionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 積算-条件削除条件テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public YardstickConditionDisableConditionDBLibrary(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
            : base(new YardstickDBFile(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算-条件削除条件テーブルからリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-条件削除条件テーブルのリスト</returns>
        public IEnumerable<YardstickConditionDisableConditionDBEntity> Select(string yardstickCode)
        {
            // The DAO is created on each call over the inherited Connection, and the yardstick
            // code is passed through without checks in this class.
            var dao = new YardstickConditionDisableConditionDao(Connection);
            return dao.Select(yardstickCode);
        }
    }
}
