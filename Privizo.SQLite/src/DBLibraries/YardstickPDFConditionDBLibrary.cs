/*
 * Reads the PDF condition entity for one yardstick code from the file YardstickDBFile resolves
 * from year, month, revision, orderer category and standard category. It makes the same DAO call
 * as YardstickCommonDBLibrary.SelectPDFCondition.
 */
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 積算-PDF条件テーブルのDBライブラリです。
    /// </summary>
    public class YardstickPDFConditionDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 積算-PDF条件テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public YardstickPDFConditionDBLibrary(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
            : base(new YardstickDBFile(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算-PDF条件テーブルから行を選択します。
        /// </summary>
        /// <param name="yardstickCode">積算コード</param>
        /// <returns>積算-PDF条件テーブルの行</returns>
        public YardstickPDFConditionDBEntity Select(string yardstickCode)
        {
            // Each call returns a single entity, and its per-call DAO shares only the inherited
            // Connection with other calls on this instance.
            var dao = new YardstickPDFConditionDao(Connection);
            return dao.Select(yardstickCode);
        }
    }
}
