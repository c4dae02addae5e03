/*
 * Loads a CSV of ERA category rows into M_ERABasicUnitPriceCategories for one year, month,
 * revision and district, stamping each row with Enabled, the updating user and a timestamp. The
 * public LoadDataLocalInFile uses the base class's connection to set the session character set to
 * sjis, create the temporary table W_ERABasicUnitPriceCategories, and bulk-load the file into it.
 * It then copies the rows across in the master table's column order and drops the temporary table
 * in a finally block. Unlike the CRI loaders, the codes are copied whole, not split. Delete
 * removes one key's rows on its own; a load does not clear them first.
 */
namespace Privizo.MariaDB.Dao
{
    using Bases;
    using Dapper;
    using MySql.Data.MySqlClient;
    using System;
    using System.Text;

    /// <summary>
    /// ERA号単価工事区分読込用Daoクラスです。
    /// </summary>
    public class LoadERABasicUnitPriceCategoryDao : BaseDao
    {
        /// <summary>
        /// <see cref="LoadERABasicUnitPriceCategoryDao"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">コネクション</param>
        public LoadERABasicUnitPriceCategoryDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// ERA号単価工事区分読み込み用CSVファイルをデータベースに登録します。
        /// </summary>
        /// <param name="eraBasicUnitPriceYear">ERA号単価年度</param>
        /// <param name="eraBasicUnitPriceMonth">ERA号単価月</param>
        /// <param name="eraBasicUnitPriceRevision">改訂版数</param>
        /// <param name="eraBasicUnitPriceDistrictCode">
        /// <para>ERA号単価地区コード</para>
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
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode,
            string inFile,
            int updateUserCode)
        {
            //文字セットをsjisに設定
            SetCharacterSetDatabase();

            //一時テーブルを作成
            CreateTemporaryTable();

            // Once created, the temporary table is dropped by the finally even when the load or
            // insert throws. Otherwise the next create of the same name on this connection would
            // fail.
            try
            {
                //CSVファイルの内容を反映
                LoadDataLocalInFile(inFile);

                //本テーブルに登録
                Insert(eraBasicUnitPriceYear, eraBasicUnitPriceMonth, eraBasicUnitPriceRevision, eraBasicUnitPriceDistrictCode, updateUserCode);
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
            // LOAD DATA without a CHARACTER SET clause decodes the file using
            // character_set_database, so this has to run before the load. The session keeps the
            // setting afterwards.
            var query = new StringBuilder();

            query.Append("SET CHARACTER_SET_DATABASE = sjis");

            return Connection.Execute(query.ToString());
        }

        /// <summary>
        /// 一時テーブルを作成します。
        /// </summary>
        private int CreateTemporaryTable()
        {
            // The column order here is the CSV field order: hierarchy flag first, then magazine,
            // category 1, category 2, table code, name, reserve. Insert writes them in a different
            // order.
            var query = new StringBuilder();

            query.Append("CREATE TEMPORARY TABLE W_ERABasicUnitPriceCategories");
            query.Append(" (ERAHierarchyFlag char(1),");
            query.Append(" ERAMagazineCode char(1),");
            query.Append(" ERACategory1Code char(3),");
            query.Append(" ERACategory2Code char(4),");
            query.Append(" ERATableCode char(5),");
            query.Append(" ERACategoryName varchar(48),");
            // ERAReserve takes the seventh field only so that the load lines up; it is never
            // copied on.
            query.Append(" ERAReserve varchar(66))");

            return Connection.Execute(query.ToString());
        }

        /// <summary>
        /// CSVファイルの内容を反映します。
        /// </summary>
        /// <param name="inFile">取込元</param>
        private int LoadDataLocalInFile(string inFile)
        {
            var query = new StringBuilder();
            // The path is bound as a parameter instead of being written into the SQL text.
            var parameters = new { InFile = inFile };

            query.Append("LOAD DATA LOCAL INFILE @InFile");
            query.Append(" INTO TABLE W_ERABasicUnitPriceCategories");
            query.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            // Fields are comma-separated with optional double quotes, and records end in CR LF. No
            // header line is skipped.
            query.Append(" LINES TERMINATED BY \"\\r\\n\"");

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 本テーブルデータを削除します。
        /// </summary>
        /// <param name="eraBasicUnitPriceYear">ERA号単価年度</param>
        /// <param name="eraBasicUnitPriceMonth">ERA号単価月</param>
        /// <param name="eraBasicUnitPriceRevision">改訂版数</param>
        /// <param name="eraBasicUnitPriceDistrictCode">
        /// <para>ERA号単価地区コード</para>
        /// <code>
        /// 4：標準
        /// 5：安芸・尾三
        /// 6：福山・備後
        /// 7：山口・島根
        /// 9：和歌山・大阪
        /// </code>
        /// </param>
        public int Delete(
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode)
        {
            // All four values must match for a row to be deleted. An unmatched key returns 0.
            var query = new StringBuilder();
            var parameters = new
            {
                ERABasicUnitPriceYear = eraBasicUnitPriceYear,
                ERABasicUnitPriceMonth = eraBasicUnitPriceMonth,
                ERABasicUnitPriceRevision = eraBasicUnitPriceRevision,
                ERABasicUnitPriceDistrictCode = eraBasicUnitPriceDistrictCode,
            };

            query.Append("DELETE FROM M_ERABasicUnitPriceCategories");
            query.Append(" WHERE ERABasicUnitPriceDistrictCode = @ERABasicUnitPriceDistrictCode");
            query.Append(" AND ERABasicUnitPriceRevision = @ERABasicUnitPriceRevision");
            query.Append(" AND ERABasicUnitPriceMonth = @ERABasicUnitPriceMonth");
            query.Append(" AND ERABasicUnitPriceYear = @ERABasicUnitPriceYear");

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 本テーブルに登録します。
        /// </summary>
        /// <param name="eraBasicUnitPriceYear">ERA号単価年度</param>
        /// <param name="eraBasicUnitPriceMonth">ERA号単価月</param>
        /// <param name="eraBasicUnitPriceRevision">改訂版数</param>
        /// <param name="eraBasicUnitPriceDistrictCode">
        /// <para>ERA号単価地区コード</para>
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
            string eraBasicUnitPriceYear,
            string eraBasicUnitPriceMonth,
            short eraBasicUnitPriceRevision,
            string eraBasicUnitPriceDistrictCode,
            int updateUserCode)
        {
            var query = new StringBuilder();
            // DateTime.Now is read once, so every row from one load carries the same local
            // timestamp and Enabled true.
            var parameters = new
            {
                ERABasicUnitPriceYear = eraBasicUnitPriceYear,
                ERABasicUnitPriceMonth = eraBasicUnitPriceMonth,
                ERABasicUnitPriceRevision = eraBasicUnitPriceRevision,
                ERABasicUnitPriceDistrictCode = eraBasicUnitPriceDistrictCode,
                Enabled = true,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = DateTime.Now,
            };

            // With no column list, values go in by position, so this SELECT order must match the
            // table's column order of M_ERABasicUnitPriceCategories.
            query.Append("INSERT INTO M_ERABasicUnitPriceCategories");
            query.Append(" (SELECT");
            query.Append(" @ERABasicUnitPriceYear AS ERABasicUnitPriceYear,");
            query.Append(" @ERABasicUnitPriceMonth AS ERABasicUnitPriceMonth,");
            query.Append(" @ERABasicUnitPriceRevision AS ERABasicUnitPriceRevision,");
            query.Append(" @ERABasicUnitPriceDistrictCode AS ERABasicUnitPriceDistrictCode,");
            // The hierarchy flag, first in the file, is moved here to follow the table code.
            query.Append(" WERABUPC.ERAMagazineCode AS ERAMagazineCode,");
            query.Append(" WERABUPC.ERACategory1Code AS ERACategory1Code,");
            query.Append(" WERABUPC.ERACategory2Code AS ERACategory2Code,");
            query.Append(" WERABUPC.ERATableCode AS ERATableCode,");
            query.Append(" WERABUPC.ERAHierarchyFlag AS ERAHierarchyFlag,");
            query.Append(" WERABUPC.ERACategoryName AS ERACategoryName,");
            query.Append(" @Enabled AS Enabled,");
            query.Append(" @UpdateUserCode AS UpdateUserCode,");
            query.Append(" @UpdateTimestamp AS UpdateTimestamp");
            query.Append(" FROM W_ERABasicUnitPriceCategories WERABUPC)");

            return Connection.Execute(query.ToString(), parameters);
        }

        /// <summary>
        /// 一時テーブルを削除します。
        /// </summary>
        private int DropTemporaryTable()
        {
            // Runs from the finally block. It removes the session's temporary table so that a
            // later load on this connection can create it again.
            var query = new StringBuilder();

            query.Append("DROP TEMPORARY TABLE W_ERABasicUnitPriceCategories");

            return Connection.Execute(query.ToString());
        }
    }
}
