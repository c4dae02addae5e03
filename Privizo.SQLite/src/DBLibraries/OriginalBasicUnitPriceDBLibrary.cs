/*
 * Maintains the user-defined basic unit price table in the original basic unit price database
 * file. Each method wraps OriginalBasicUnitPriceDao over the shared Connection. The table is
 * created, rows are registered, updated, read one at a time or all together, and deleted by basic
 * unit price code, and the file can be vacuumed. IsEmptyTable and GetMaxDisplayOrder report on the
 * current rows without changing them.
 */
using System.Collections.Generic;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries.Bases;
using System.Data.SQLite;

namespace Privizo.SQLite.DBLibraries
{

    public sealed class OriginalBasicUnitPriceDBLibrary : BaseDBLibrary
    {
        public OriginalBasicUnitPriceDBLibrary() : base(OriginalBasicUnitPriceDBFile.DatabaseFilePath) { }
        /// <summary>
        /// Taking a connection lets this library share one connection with the category and
        /// hierarchy libraries, which offer the same constructor.
        /// </summary>
        public OriginalBasicUnitPriceDBLibrary(SQLiteConnection connection) : base(connection) { }

        /// <summary>
        /// テーブルが空か返します
        /// </summary>
        /// <returns></returns>
        public bool IsEmptyTable()
        {
            var dao = new OriginalBasicUnitPriceDao(Connection);
            var recordCount = dao.GetRecordCount();
            // Any count of zero or below reports the table as empty, and one row or more reports
            // it as not empty.
            if (recordCount <= 0)
                return true;

            return false;
        }

        /// <summary>
        /// 基本単価表の最大表示順を返します
        /// </summary>
        /// <returns></returns>
        public int GetMaxDisplayOrder()
        {
            var dao = new OriginalBasicUnitPriceDao(Connection);
            // The maximum is returned as the dao gives it, without the count check that the
            // category library applies before adding 1.
            return dao.GetMaxDisplayOrder();
        }

        /// <summary>
        /// テーブルを作成する。
        /// </summary>
        public void CreateTable()
        {
            var dao = new OriginalBasicUnitPriceDao(Connection);
            dao.CreateTable();
            new OriginalBasicUnitPriceRoundSettingsDao(Connection).CreateTable();
        }

        /// <summary>
        /// 登録
        /// </summary>
        /// <param name="registData"></param>
        public void Regist(IEnumerable<OriginalBasicUnitPriceDBEntity> registData)
        {
            var dao = new OriginalBasicUnitPriceDao(Connection);
            dao.Regist(registData);
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="updateData"></param>
        public void UpdateRecord(IEnumerable<OriginalBasicUnitPriceDBEntity> updateData)
        {
            var dao = new OriginalBasicUnitPriceDao(Connection);
            dao.UpdateRecord(updateData);
        }

        /// <summary>
        /// すべて検索する
        /// </summary>
        /// <returns></returns>
        public IEnumerable<OriginalBasicUnitPriceDBEntity> Select()
        {
            var dao = new OriginalBasicUnitPriceDao(Connection);
            return dao.SelectList();
        }

        /// <summary>
        /// 検索
        /// </summary>
        /// <param name="basicUnitPriceCode"></param>
        /// <returns></returns>
        public OriginalBasicUnitPriceDBEntity Select(string basicUnitPriceCode)
        {
            var dao = new OriginalBasicUnitPriceDao(Connection);
            return dao.Select(basicUnitPriceCode);
        }

        /// <summary>
        /// 指定基本単価識別コードリストのレコードを削除
        /// </summary>
        /// <param name="basicUnitPriceCodeList"></param>
        public void DeleteRecord(IEnumerable<string> basicUnitPriceCodeList)
        {
            var dao = new OriginalBasicUnitPriceDao(Connection);
            // The list is not sent whole. Chunks is given SqlParamMaxCount, and DeleteRecord runs
            // once for each batch it yields, so the number of dao calls grows with the length of
            // the list.
            foreach (var chunkOrdererList in Chunks(basicUnitPriceCodeList, SqlParamMaxCount))
                dao.DeleteRecord(chunkOrdererList);
        }

        /// <summary>
        /// データベースファイルの空き容量削除
        /// </summary>
        public void Vacuum()
        {
            var dao = new OriginalBasicUnitPriceDao(Connection);
            // Runs on the same Connection as the other calls. In SQLite, VACUUM rebuilds the file,
            // which gives back the space freed by deleted rows.
            dao.Vacuum();
        }
    }
}
