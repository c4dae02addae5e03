/*
 * Reads condition extension rows from the yardstick database file through
 * YardstickConditionExtensionDao. It can read them for a whole yardstick code, or narrowed to one
 * condition code under one parent node. The file is chosen once via YardstickDBFile from year,
 * month, revision, orderer category and standard category.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 積算-条件拡張テーブルのDBライブラリです。
    /// </summary>
    public sealed class YardstickConditionExtensionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 積算-条件拡張テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public YardstickConditionExtensionDBLibrary(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
            : base(new YardstickDBFile(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算-条件拡張テーブルからリストを選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-条件拡張テーブルのリスト</returns>
        public IEnumerable<YardstickConditionExtensionDBEntity> Select(string yardstickCode)
        {
            // Both overloads call SelectList on a per-call DAO, and this one fixes only the
            // yardstick code.
            var dao = new YardstickConditionExtensionDao(Connection);
            return dao.SelectList(yardstickCode);
        }

        /// <summary>
        /// 積算-条件拡張テーブルから行を選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <param name="conditionCode">条件コード</param>
        /// <param name="parentNode">親ノード</param>
        /// <returns>積算-条件拡張テーブルの行</returns>
        public IEnumerable<YardstickConditionExtensionDBEntity> Select(string yardstickCode, string conditionCode, long parentNode)
        {
            // This returns a collection, so callers receive zero or more entities. The yardstick
            // code, condition code and parent node are handed together to the DAO's SelectList.
            var dao = new YardstickConditionExtensionDao(Connection);
            return dao.SelectList(yardstickCode, conditionCode, parentNode);
        }
    }
}
