/*
 * Looks up estimation standard rows in the yardstick database file that YardstickDBFile chooses
 * from year, month, revision, orderer category and standard category. Each method forwards one
 * search key to a matching YardstickDao method. A yardstick code gives a single row, a display
 * code or a name gives a list, and no key reads all rows.
 */
using System.Collections.Generic;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using Privizo.SQLite.Dao;

namespace Privizo.SQLite.DBLibraries
{
    /// <summary>
    /// 積算テーブルのDBライブラリです。
    /// </summary>
    public sealed class YardstickDBLibrary : BaseDBLibrary
    {
        /// <summary>
        /// 積算テーブルのDBライブラリのコンストラクタです。
        /// </summary>
        public YardstickDBLibrary(
            string yardstickYear,
            string yardstickMonth,
            short yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode)
            : base(new YardstickDBFile(yardstickYear, yardstickMonth, yardstickRevision, yardstickOrdererCategoryCode, yardstickStandardCategoryCode).DatabaseFilePath)
        {
        }

        /// <summary>
        /// 積算テーブルから行を選択します。
        /// </summary>
        /// <param name="yardstickCode">積算テーブルのコード</param>
        /// <returns>積算テーブルの行</returns>
        public YardstickDBEntity Select(string yardstickCode)
        {
            // This lookup is keyed by yardstick code and returns one entity, whereas the
            // collection-returning searches below use other keys.
            var dao = new YardstickDao(Connection);
            return dao.Select(yardstickCode);
        }

        /// <summary>
        /// 積算コードを指定して積算テーブルから行のリストを選択します。
        /// </summary>
        /// <param name="displayCode">表示コード</param>
        /// <returns>積算テーブルの行</returns>
        public IEnumerable<YardstickDBEntity> SelectFromDisplayCode(string displayCode)
        {
            // A display code is a different key from the yardstick code, and its search returns a
            // collection.
            var dao = new YardstickDao(Connection);
            return dao.SelectFromDisplayCode(displayCode);
        }

        /// <summary>
        /// 名称を指定して積算テーブルから行のリストを選択します。
        /// </summary>
        /// <param name="name">名称</param>
        /// <returns>積算テーブルの行</returns>
        public IEnumerable<YardstickDBEntity> SelectFromName(string name)
        {
            // The name is passed as given, and how it is matched is decided by the DAO.
            var dao = new YardstickDao(Connection);
            return dao.SelectFromName(name);
        }

        /// <summary>
        /// 積算テーブルから行のリストを選択します。
        /// </summary>
        /// <returns>積算テーブルの行</returns>
        public IEnumerable<YardstickDBEntity> SelectAll()
        {
            var dao = new YardstickDao(Connection);
            return dao.SelectAll();
        }
    }
}
