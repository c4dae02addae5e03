/*
 * Copies a comma-separated file of six-character category codes and names into
 * M_CRIBasicUnitPriceCategories3, tagging every row with a year, month, revision and district
 * code. The public LoadDataLocalInFile runs a fixed sequence on the one connection held by the
 * base class: set the session's database character set to sjis, create a session temporary table,
 * bulk-load the file into it, copy its rows into the master table, and drop the temporary table.
 * Delete is a separate public call for one key; loading removes no earlier rows for that key.
 */
namespace Privizo.MariaDB.Dao
{
    using Bases;
    using Dapper;
    using MySql.Data.MySqlClient;
    using System;
    using System.Text;

    /// <summary>
    /// 号単価（大別指数）読込用Daoクラスです。
    /// </summary>
    public class LoadCRIBasicUnitPriceCategory3Dao : BaseDao
    {
        /// <summary>
        /// <see cref="LoadCRIBasicUnitPriceCategory3Dao"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">コネクション</param>
        public LoadCRIBasicUnitPriceCategory3Dao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 号単価（大別指数）読み込み用CSVファイルをデータベースに登録します。
        /// </summary>
        /// <param name="criBasicUnitPriceYear">号単価年度</param>
        /// <param name="criBasicUnitPriceMonth">号単価月</param>
        /// <param name="criBasicUnitPriceRevision">改訂版数</param>
        /// <param name="criBasicUnitPriceDistrictCode">
        /// <para>号単価地区コード</para>
        /// <code>
        /// 4：標準
        /// 5：安芸・尾三
        /// 6：福山・備後
        /// 7：山口・島根
        /// 9：和歌山・大阪
        /// </code>
        /// </param>
        /// <param name="inFile">取込元</param>
        /// <param name="updateUserCode">更新者コード</param>
        public void LoadDataLocalInFile(
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode,
            string inFile,
            int updateUserCode)
        {
            //文字セットをsjisに設定
            SetCharacterSetDatabase();

            //一時テーブルを作成
            CreateTemporaryTable();

            // The CREATE sits outside the try, so a failed create skips dropping a table that does
            // not exist. Once the table exists, the finally drops it even when the load or insert
            // throws, because a leftover temporary table would make the next CREATE of the same
            // name fail on this connection.
            try
            {
                //CSVファイルの内容を反映
                LoadDataLocalInFile(inFile);

                //本テーブルに登録
                Insert(criBasicUnitPriceYear, criBasicUnitPriceMonth, criBasicUnitPriceRevision, criBasicUnitPriceDistrictCode, updateUserCode);
            }
            finally
            {
                //一時テーブルを削除
                DropTemporaryTable();
            }
        }

        /// <summary>
        /// 文字セットをsjisに設定します。
        /// </summary>
        private int SetCharacterSetDatabase()
        {
            // LOAD DATA reads the file in the session's character_set_database when the statement
            // has no CHARACTER SET clause, so this must run before the load. The setting stays on
            // the session afterwards; nothing here restores it.
            var query = new StringBuilder();

            query.Append("SET CHARACTER_SET_DATABASE = sjis");

            return Connection.Execute(query.ToString());
        }

        /// <summary>
        /// 一時テーブルを作成します。
        /// </summary>
        private int CreateTemporaryTable()
        {
            // The table is visible only to this connection's session. Its column order is the
            // field order the file must have: code, name, short name, reserve.
            var query = new StringBuilder();

            query.Append("CREATE TEMPORARY TABLE W_CRIBasicUnitPriceCategories3");
            query.Append(" (CRICategoryCode char(6),");
            query.Append(" CRICategory3Name varchar(64),");
            query.Append(" CRICategory3ShortName varchar(64),");
            // CRIReserve is loaded only to take up the fourth field; Insert never copies it.
            query.Append(" CRIReserve varchar(64))");

            return Connection.Execute(query.ToString());
        }

        /// <summary>
        /// CSVファイルの内容を反映します。
        /// </summary>
        /// <param name="inFile">取込元</param>
        private int LoadDataLocalInFile(string inFile)
        {
            // The path goes in as a Dapper parameter rather than as SQL text. LOCAL means the
            // client reads the file and sends it to the server.
            var query = new StringBuilder();
            var parameters = new { InFile = inFile };

            query.Append("LOAD DATA LOCAL INFILE @InFile");
            query.Append(" INTO TABLE W_CRIBasicUnitPriceCategories3");
            // Fields split on commas and may be wrapped in double quotes. Each record must end in
            // CR LF; the C# "\\r\\n" reaches the server as the SQL escape \r\n. There is no IGNORE
            // clause, so a header line would load as a data row.
            query.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            query.Append(" LINES TERMINATED BY \"\\r\\n\"");

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 本テーブルデータを削除します。
        /// </summary>
        /// <param name="criBasicUnitPriceYear">号単価年度</param>
        /// <param name="criBasicUnitPriceMonth">号単価月</param>
        /// <param name="criBasicUnitPriceRevision">改訂版数</param>
        /// <param name="criBasicUnitPriceDistrictCode">
        /// <para>号単価地区コード</para>
        /// <code>
        /// 4：標準
        /// 5：安芸・尾三
        /// 6：福山・備後
        /// 7：山口・島根
        /// 9：和歌山・大阪
        /// </code>
        /// </param>
        public int Delete(
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode)
        {
            // A row is removed only when all four values match. An unmatched key deletes nothing
            // and returns 0.
            var query = new StringBuilder();
            var parameters = new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = criBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = criBasicUnitPriceRevision,
                CRIBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode,
            };

            query.Append("DELETE FROM M_CRIBasicUnitPriceCategories3");
            query.Append(" WHERE CRIBasicUnitPriceDistrictCode = @CRIBasicUnitPriceDistrictCode");
            query.Append(" AND CRIBasicUnitPriceRevision = @CRIBasicUnitPriceRevision");
            query.Append(" AND CRIBasicUnitPriceMonth = @CRIBasicUnitPriceMonth");
            query.Append(" AND CRIBasicUnitPriceYear = @CRIBasicUnitPriceYear");

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 本テーブルに登録します。
        /// </summary>
        /// <param name="criBasicUnitPriceYear">号単価年度</param>
        /// <param name="criBasicUnitPriceMonth">号単価月</param>
        /// <param name="criBasicUnitPriceRevision">改訂版数</param>
        /// <param name="criBasicUnitPriceDistrictCode">
        /// <para>号単価地区コード</para>
        /// <code>
        /// 4：標準
        /// 5：安芸・尾三
        /// 6：福山・備後
        /// 7：山口・島根
        /// 9：和歌山・大阪
        /// </code>
        /// </param>
        /// <param name="updateUserCode">更新者コード</param>
        private int Insert(
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode,
            int updateUserCode)
        {
            // DateTime.Now is read once, so every row in one load gets the same local timestamp.
            // Enabled is true on all of them.
            var query = new StringBuilder();
            var parameters = new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = criBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = criBasicUnitPriceRevision,
                CRIBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode,
                Enabled = true,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = DateTime.Now,
            };

            // INSERT ... SELECT without a column list fills the target by position. The SELECT
            // order must therefore match the column order of M_CRIBasicUnitPriceCategories3; the
            // AS names do not map anything.
            query.Append("INSERT INTO M_CRIBasicUnitPriceCategories3");
            query.Append(" (SELECT");
            query.Append(" @CRIBasicUnitPriceYear AS CRIBasicUnitPriceYear,");
            query.Append(" @CRIBasicUnitPriceMonth AS CRIBasicUnitPriceMonth,");
            query.Append(" @CRIBasicUnitPriceRevision AS CRIBasicUnitPriceRevision,");
            query.Append(" @CRIBasicUnitPriceDistrictCode AS CRIBasicUnitPriceDistrictCode,");
            // SUBSTRING is 1-based, so code "123456" gives "12", "34" and "56". A shorter code
            // gives short or empty parts; for "1234", the third part is "".
            query.Append(" SUBSTRING(WCRIBUPC3.CRICategoryCode, 1, 2) AS CRICategory1Code,");
            query.Append(" SUBSTRING(WCRIBUPC3.CRICategoryCode, 3, 2) AS CRICategory2Code,");
            query.Append(" SUBSTRING(WCRIBUPC3.CRICategoryCode, 5, 2) AS CRICategory3Code,");
            query.Append(" WCRIBUPC3.CRICategory3Name AS CRICategory3Name,");
            query.Append(" WCRIBUPC3.CRICategory3ShortName AS CRICategory3ShortName,");
            query.Append(" @Enabled AS Enabled,");
            query.Append(" @UpdateUserCode AS UpdateUserCode,");
            query.Append(" @UpdateTimestamp AS UpdateTimestamp");
            query.Append(" FROM W_CRIBasicUnitPriceCategories3 WCRIBUPC3)");

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 一時テーブルを削除します。
        /// </summary>
        private int DropTemporaryTable()
        {
            // Called from the finally block. Without this call, the table would stay on the
            // session until the session ends.
            var query = new StringBuilder();

            query.Append("DROP TEMPORARY TABLE W_CRIBasicUnitPriceCategories3");

            return Connection.Execute(query.ToString());
        }
    }
}
