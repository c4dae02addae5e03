/*
 * Maintains user-defined basic unit price categories in the original basic unit price database
 * file. It creates the table, registers, updates, lists and deletes category rows, and works out
 * the display order for a new category. Every method wraps
 * OriginalBasicUnitPriceOriginalCategoryDao over the shared Connection, and the rows travel as
 * BasicUnitPriceAggregateDBEntity. InitializeTable creates the table, so it has to run before rows
 * can be written or read.
 */
using System.Collections.Generic;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Data.SQLite;

namespace Privizo.SQLite.DBLibraries
{

    public sealed class OriginalBasicUnitPriceCategoryDBLibrary : BaseDBLibrary
    {

        public OriginalBasicUnitPriceCategoryDBLibrary() : base(OriginalBasicUnitPriceDBFile.DatabaseFilePath) { }
        /// <summary>
        /// Accepting an existing connection lets this library work on the same connection as the
        /// other original basic unit price libraries, which offer the same constructor.
        /// </summary>
        public OriginalBasicUnitPriceCategoryDBLibrary(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// リストの直下に入れられるオリジナルカテゴリの表示順を返す
        /// </summary>
        /// <returns></returns>
        public int GetOriginalNewDisplayOrder()
        {
            var dao = new OriginalBasicUnitPriceOriginalCategoryDao(Connection);
            var recordCount = dao.GetRecordCount();
            // The count is checked first so that GetMaxDisplayOrder is consulted only when at
            // least one row exists. For example, rows with display orders 0, 1 and 4 give 5, and
            // an empty table gives 0.
            if (recordCount > 0)
                return dao.GetMaxDisplayOrder() + 1;

            return 0;
        }

        /// <summary>
        /// テーブルがなければ、テーブルを作成する。
        /// </summary>
        public void InitializeTable()
        {
            var dao = new OriginalBasicUnitPriceOriginalCategoryDao(Connection);
            dao.CreateTable();
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="registData"></param>
        public void RegistOriginal(IEnumerable<BasicUnitPriceAggregateDBEntity> registData)
        {
            var dao = new OriginalBasicUnitPriceOriginalCategoryDao(Connection);
            dao.Regist(registData);
        }
        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="registData"></param>
        public void UpdateOriginal(IEnumerable<BasicUnitPriceAggregateDBEntity> registData)
        {
            var dao = new OriginalBasicUnitPriceOriginalCategoryDao(Connection);
            dao.UpdateRecord(registData);
        }

        /// <summary>
        /// 基本単価集約テーブルからすべて検索
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BasicUnitPriceAggregateDBEntity> SelectOriginal()
        {
            var dao = new OriginalBasicUnitPriceOriginalCategoryDao(Connection);
            return dao.SelectList();
        }

        /// <summary>
        /// 指定基本単価識別コードリストのレコードを削除
        /// </summary>
        /// <param name="deleteCodeList"></param>
        public void DeleteOriginal(IEnumerable<string> deleteCodeList)
        {
            var dao = new OriginalBasicUnitPriceOriginalCategoryDao(Connection);
            dao.DeleteRecord(deleteCodeList);
        }
    }
}
