/*
 * Reads correction conditions for one yardstick code from the file YardstickDBFile resolves from
 * year, month, revision, orderer category and standard category.
 * YardstickCommonDBLibrary.SelectCorrectionConditions goes through the same DAO call.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 積算-補正条件テーブルのDBライブラリです。
    /// </summary>
    public sealed class YardstickCorrectionConditionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 積算-補正条件テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public YardstickCorrectionConditionDBLibrary(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
            : base(new YardstickDBFile(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算-補正条件テーブルから行を選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-補正条件テーブルの行</returns>
        public IEnumerable<YardstickCorrectionConditionDBEntity> Select(string yardstickCode)
        {
            // A collection comes back. The DAO is built over the inherited Connection and
            // discarded after the call, so no DAO outlives it.
            var dao = new YardstickCorrectionConditionDao(Connection);
            return dao.Select(yardstickCode);
        }
    }
}
