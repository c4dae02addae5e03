/*
 * Loads a unit-price CSV that has one header line into M_CRIBasicUnitPrices for one year, month,
 * revision and district. Every row also gets operation-years and city values supplied by the
 * caller. The public LoadDataLocalInFile runs on the base class's connection: it sets the session
 * character set to sjis, creates the temporary table W_CRIBasicUnitPrices, and bulk-loads the file
 * into it. It then copies the rows across, splitting the ten-character category code into four
 * parts and rescaling the price, and drops the temporary table in a finally block. Delete removes
 * one key's rows separately; a load does not clear them first.
 */
namespace Privizo.MariaDB.Dao
{
    using Bases;
    using Dapper;
    using MySql.Data.MySqlClient;
    using System;
    using System.Text;

    /// <summary>
    /// 号単価読込用Daoクラスです。
    /// </summary>
    public class LoadCRIBasicUnitPriceDao : BaseDao
    {
        /// <summary>
        /// <see cref="LoadCRIBasicUnitPriceDao"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">コネクション</param>
        public LoadCRIBasicUnitPriceDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 号単価読み込み用CSVファイルをデータベースに登録します。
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
        /// <param name="inFile">取込元ファイルのパス</param>
        /// <param name="criOperationYears">供用年数</param>
        /// <param name="criProvidedCityCode">供用年数適用の市町村コード</param>
        /// <param name="updateUserCode">更新者コード</param>
        public void LoadDataLocalInFile(
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode,
            string inFile,
            string criOperationYears,
            string criProvidedCityCode,
            int updateUserCode)
        {
            //文字セットをsjisに設定
            SetCharacterSetDatabase();

            //一時テーブルを作成
            CreateTemporaryTable();

            // The temporary table already exists here. The finally drops it even if the load or
            // insert throws, so a later call on the same connection can create it again under the
            // same name.
            try
            {
                //CSVファイルの内容を反映
                LoadDataLocalInFile(inFile);

                //本テーブルに登録
                Insert(criBasicUnitPriceYear, criBasicUnitPriceMonth, criBasicUnitPriceRevision, criBasicUnitPriceDistrictCode, criOperationYears, criProvidedCityCode, updateUserCode);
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
            // Without a CHARACTER SET clause, LOAD DATA decodes the file with
            // character_set_database, so this runs first. The session keeps the value after the
            // method returns.
            var query = new StringBuilder();

            query.Append("SET CHARACTER_SET_DATABASE = sjis");

            return Connection.Execute(query.ToString());
        }

        /// <summary>
        /// 一時テーブルを作成します。
        /// </summary>
        private int CreateTemporaryTable()
        {
            // The thirteen columns, in this order, are the fields each CSV record must supply.
            // CRIReserve is loaded but never copied on.
            var query = new StringBuilder();

            query.Append("CREATE TEMPORARY TABLE W_CRIBasicUnitPrices");
            // char(10) holds the combined code that Insert cuts into parts of 2, 2, 2 and 4
            // characters.
            query.Append(" (CRICategoryCode char(10),");
            query.Append(" CRIItemName varchar(30),");
            query.Append(" CRIStandardName varchar(30),");
            query.Append(" CRIDistributionStageCode char(1),");
            query.Append(" CRITransactionKindCode char(1),");
            query.Append(" CRIHandoverCode char(1),");
            query.Append(" CRIUnitCode char(2),");
            query.Append(" CRICityCode char(5),");
            query.Append(" CRIUnitPriceType char(1),");
            // The price arrives as text of up to 12 characters; Insert converts it to a number.
            query.Append(" CRIUnitPrice varchar(12),");
            query.Append(" CRIPostedPage char(3),");
            query.Append(" CRIExplanatoryNote char(1),");
            query.Append(" CRIReserve varchar(4))");

            return Connection.Execute(query.ToString());
        }

        /// <summary>
        /// CSVファイルの内容を反映します。
        /// </summary>
        /// <param name="inFile">取込元ファイルのパス</param>
        private int LoadDataLocalInFile(string inFile)
        {
            var query = new StringBuilder();
            // The file path is bound as a parameter instead of being placed in the SQL text.
            var parameters = new { InFile = inFile };

            query.Append("LOAD DATA LOCAL INFILE @InFile");
            query.Append(" INTO TABLE W_CRIBasicUnitPrices");
            query.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            // Fields are comma-separated and may be quoted with double quotes, and records must
            // end in CR LF.
            query.Append(" LINES TERMINATED BY \"\\r\\n\"");
            // The first CR LF–terminated line is skipped as a header. A file without a header
            // would lose its first data row.
            query.Append(" IGNORE 1 LINES");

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
            // All four values must match for a row to go. An unmatched key removes nothing and
            // returns 0.
            var query = new StringBuilder();
            var parameters = new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = criBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = criBasicUnitPriceRevision,
                CRIBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode,
            };

            query.Append("DELETE FROM M_CRIBasicUnitPrices");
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
        /// <param name="criOperationYears">供用年数</param>
        /// <param name="criProvidedCityCode">供用年数適用の市町村コード</param>
        /// <param name="updateUserCode">更新者コード</param>
        private int Insert(
            string criBasicUnitPriceYear,
            string criBasicUnitPriceMonth,
            short criBasicUnitPriceRevision,
            string criBasicUnitPriceDistrictCode,
            string criOperationYears,
            string criProvidedCityCode,
            int updateUserCode)
        {
            var query = new StringBuilder();
            // criOperationYears and criProvidedCityCode are written unchanged into every row of
            // this load. DateTime.Now is read once, so all rows share one local timestamp.
            var parameters = new
            {
                CRIBasicUnitPriceYear = criBasicUnitPriceYear,
                CRIBasicUnitPriceMonth = criBasicUnitPriceMonth,
                CRIBasicUnitPriceRevision = criBasicUnitPriceRevision,
                CRIBasicUnitPriceDistrictCode = criBasicUnitPriceDistrictCode,
                CRIOperationYears = criOperationYears,
                CRIProvidedCityCode = criProvidedCityCode,
                Enabled = true,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = DateTime.Now,
            };

            // The SELECT has no target column list, so values land by position. Its column order
            // must match M_CRIBasicUnitPrices; the AS names are only labels.
            query.Append("INSERT INTO M_CRIBasicUnitPrices");
            query.Append(" (SELECT");
            query.Append(" @CRIBasicUnitPriceYear AS CRIBasicUnitPriceYear,");
            query.Append(" @CRIBasicUnitPriceMonth AS CRIBasicUnitPriceMonth,");
            query.Append(" @CRIBasicUnitPriceRevision AS CRIBasicUnitPriceRevision,");
            query.Append(" @CRIBasicUnitPriceDistrictCode AS CRIBasicUnitPriceDistrictCode,");
            // SUBSTRING is 1-based: "0102030405" becomes "01", "02", "03" and "0405".
            query.Append(" SUBSTRING(WCRIBUP.CRICategoryCode, 1, 2) AS CRICategory1Code,");
            query.Append(" SUBSTRING(WCRIBUP.CRICategoryCode, 3, 2) AS CRICategory2Code,");
            query.Append(" SUBSTRING(WCRIBUP.CRICategoryCode, 5, 2) AS CRICategory3Code,");
            query.Append(" SUBSTRING(WCRIBUP.CRICategoryCode, 7, 4) AS CRICategory4Code,");
            query.Append(" WCRIBUP.CRIItemName AS CRIItemName,");
            query.Append(" WCRIBUP.CRIStandardName AS CRIStandardName,");
            query.Append(" WCRIBUP.CRIDistributionStageCode AS CRIDistributionStageCode,");
            query.Append(" WCRIBUP.CRITransactionKindCode AS CRITransactionKindCode,");
            query.Append(" WCRIBUP.CRIHandoverCode AS CRIHandoverCode,");
            query.Append(" WCRIBUP.CRIUnitCode AS CRIUnitCode,");
            query.Append(" WCRIBUP.CRICityCode AS CRICityCode,");
            query.Append(" WCRIBUP.CRIUnitPriceType AS CRIUnitPriceType,");
            // Multiplying the text by 0.01 turns it into a number, so "12345" becomes 123.45. When
            // CRIExplanatoryNote equals 1, that value is then divided by 1.08, so 123.45 / 1.08 ≈
            // 114.31. The char column is compared as a number, so "1" matches; an empty note
            // converts to 0 and takes the undivided branch.
            query.Append(" IF(WCRIBUP.CRIExplanatoryNote = 1, (WCRIBUP.CRIUnitPrice * 0.01) / 1.08, WCRIBUP.CRIUnitPrice * 0.01) AS CRIUnitPrice,");
            query.Append(" WCRIBUP.CRIPostedPage AS CRIPostedPage,");
            query.Append(" WCRIBUP.CRIExplanatoryNote AS CRIExplanatoryNote,");
            query.Append(" @CRIOperationYears AS CRIOperationYears,");
            query.Append(" @CRIProvidedCityCode AS CRIProvidedCityCode,");
            query.Append(" @Enabled AS Enabled,");
            query.Append(" @UpdateUserCode AS UpdateUserCode,");
            query.Append(" @UpdateTimestamp AS UpdateTimestamp");
            query.Append(" FROM W_CRIBasicUnitPrices WCRIBUP)");

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 一時テーブルを削除します。
        /// </summary>
        private int DropTemporaryTable()
        {
            // Runs from the finally block. Without it, the table would last until the session
            // ends.
            var query = new StringBuilder();

            query.Append("DROP TEMPORARY TABLE W_CRIBasicUnitPrices");

            return Connection.Execute(query.ToString());
        }
    }
}
