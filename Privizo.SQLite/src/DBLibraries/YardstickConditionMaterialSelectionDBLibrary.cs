/*
 * Reads every material selection row for a yardstick code from the yardstick database file. Two
 * constructors reach the same base. One takes an existing YardstickDBFile and uses its path; the
 * other builds a YardstickDBFile from the five edition and category values, so callers already
 * holding a file object need not rebuild it.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 積算-条件資材選定テーブルのDBライブラリです。
    /// </summary>
    public sealed class YardstickConditionMaterialSelectionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 積算-条件資材選定テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        /// <param name="yardstickDBFile">積算データベースファイルのインスタンス</param>
        public YardstickConditionMaterialSelectionDBLibrary(YardstickDBFile yardstickDBFile)
            : base(yardstickDBFile.DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算-条件資材選定テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public YardstickConditionMaterialSelectionDBLibrary(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
            : base(new YardstickDBFile(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算-条件資材選定テーブルから行を選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算-条件資材選定テーブルの行</returns>
        public IEnumerable<YardstickConditionMaterialSelectionDBEntity> SelectAll(string yardstickCode)
        {
            // SelectAll on the DAO is the same call YardstickCommonDBLibrary.SelectMaterials
            // makes, so both give the same rows for one file and code.
            var dao = new YardstickConditionMaterialSelectionDao(Connection);
            return dao.SelectAll(yardstickCode);
        }
    }
}
