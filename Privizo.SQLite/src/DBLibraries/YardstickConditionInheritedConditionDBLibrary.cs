/*
 * Reads parent-child links between conditions for one yardstick code from the yardstick database
 * file, whose path YardstickDBFile resolves from year, month, revision, orderer category and
 * standard category. YardstickCommonDBLibrary.SelectInheritations returns the same data through
 * the same DAO call.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 積算-条件親子関係テーブルのDBライブラリです。
    /// </summary>
    public class YardstickConditionInheritedConditionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 積算-条件親子関係テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public YardstickConditionInheritedConditionDBLibrary(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
            : base(new YardstickDBFile(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算-条件親子関係テーブルから行を選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-条件親子関係テーブルの行</returns>
        public IEnumerable<YardstickConditionInheritedConditionDBEntity> Select(string yardstickCode)
        {
            // The result is a collection yielded by the DAO's Select, so an empty sequence is the
            // case where the code has no links.
            var dao = new YardstickConditionInheritedConditionDao(Connection);
            return dao.Select(yardstickCode);
        }
    }
}
