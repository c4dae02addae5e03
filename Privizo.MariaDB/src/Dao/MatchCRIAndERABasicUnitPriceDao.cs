/*
 * Imports a comma-separated file linking basic unit price codes to CRI and ERA codes into
 * M_MatchCRIAndERABasicUnitPrices for one year, month and revision. The public LoadDataLocalInFile
 * runs fixed steps on one connection: set the session character set, create a temporary work
 * table, bulk-load the file into it, copy all its rows into the master table, then drop the work
 * table. MySQL temporary tables exist only in the session that created them, so every step must
 * use the same BaseDao connection.
 */
using Dapper;
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using System;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class MatchCRIAndERABasicUnitPriceDao : BaseDao
    {
        public MatchCRIAndERABasicUnitPriceDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 以下の処理を実行する。
        /// ①データベースの文字セットを設定する。
        /// ②一時テーブルを作成する。
        /// ③入力ファイルを一時テーブルに格納する。
        /// ④対応表に登録する。
        /// ⑤一時テーブルを削除する。
        /// </summary>
        /// <param name="basicUnitPriceYear">基本単価有効年</param>
        /// <param name="basicUnitPriceMonth">基本単価有効月</param>
        /// <param name="basicUnitPriceRevision">基本単価有効リビジョン</param>
        /// <param name="inFile">入力ファイル</param>
        public void LoadDataLocalInFile(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, string inFile, int updateUserCode)
        {
            // LOAD DATA without a CHARACTER SET clause decodes the file using
            // character_set_database, so this step makes the file be read as Shift JIS. The
            // setting stays in effect for the rest of the session.
            SetCharacterSetDatabase();

            // Creation sits outside the try: if it fails, there is no table to drop and the error
            // goes straight to the caller.
            CreateTemporaryTable();

            try
            {
                LoadDataLocalInFile(inFile);

                Insert(basicUnitPriceYear, basicUnitPriceMonth, basicUnitPriceRevision, updateUserCode);
            }
            finally
            {
                // This runs even when loading or copying throws, so a later import on the same
                // session can create the work table again.
                DropTemporaryTable();
            }
        }

        private int SetCharacterSetDatabase()
        {
            var sql = new StringBuilder();

            sql.Append("SET CHARACTER_SET_DATABASE = sjis");

            return Connection.Execute(sql.ToString());
        }

        private int CreateTemporaryTable()
        {
            var sql = new StringBuilder();

            sql.Append("CREATE TEMPORARY TABLE W_MatchCRIAndERABasicUnitPrices");
            sql.Append(" (BasicUnitPriceCode VARCHAR(16),");
            sql.Append(" BasicUnitPriceName VARCHAR(64),");
            sql.Append(" BasicUnitPriceStandardName VARCHAR(64),");
            sql.Append(" CRIBasicUnitPriceCode CHAR(10),");
            sql.Append(" CRIBasicUnitPriceName VARCHAR(64),");
            sql.Append(" CRIBasicUnitPriceStandardName VARCHAR(64),");
            sql.Append(" ERABasicUnitPriceCode CHAR(12),");
            sql.Append(" ERABasicUnitPriceName VARCHAR(64),");
            sql.Append(" ERABasicUnitPriceStandardName VARCHAR(64))");

            return Connection.Execute(sql.ToString());
        }

        private int LoadDataLocalInFile(string inFile)
        {
            var sql = new StringBuilder();

            // The path is bound as a parameter. LOCAL makes the client read the file and send it,
            // which the server and connection settings must permit.
            sql.Append("LOAD DATA LOCAL INFILE @InFile");
            sql.Append(" INTO TABLE W_MatchCRIAndERABasicUnitPrices");
            // Fields are split at commas, may be wrapped in double quotes, and each line ends with
            // CRLF. The fields fill the nine work-table columns in order.
            sql.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            sql.Append(" LINES TERMINATED BY \"\\r\\n\"");

            return Connection.Execute(sql.ToString(),
                                new
                                {
                                    InFile = inFile
                                });
        }

        /// <summary>
        /// 削除を実行する。
        /// </summary>
        /// <param name="basicUnitPriceYear">基本単価有効年</param>
        /// <param name="basicUnitPriceMonth">基本単価有効月</param>
        /// <param name="basicUnitPriceRevision">基本単価有効リビジョン</param>
        public int Delete(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision)
        {
            // Removes every mapping row of the period, whether enabled or not, and returns the
            // count. The import never calls this, so rows already stored for a period remain
            // unless this runs first.
            var sql = new StringBuilder();

            sql.Append("DELETE FROM M_MatchCRIAndERABasicUnitPrices");
            sql.Append(" WHERE BasicUnitPriceRevision = @BasicUnitPriceRevision");
            sql.Append(" AND BasicUnitPriceMonth = @BasicUnitPriceMonth");
            sql.Append(" AND BasicUnitPriceYear = @BasicUnitPriceYear");

            return Connection.Execute(sql.ToString(),
                              new
                              {
                                  BasicUnitPriceYear = basicUnitPriceYear,
                                  BasicUnitPriceMonth = basicUnitPriceMonth,
                                  BasicUnitPriceRevision = basicUnitPriceRevision
                              });
        }

        private int Insert(string basicUnitPriceYear, string basicUnitPriceMonth, short basicUnitPriceRevision, int updateUserCode)
        {
            // A single INSERT ... SELECT copies every work-table row, adding the period keys and
            // fixed audit values. Target columns are filled by position, so the select list must
            // follow the table's column order. The 10-character CRI code is cut into 2, 2, 2 and 4
            // characters from position 1, so 1122334444 gives 11, 22, 33 and 4444.
            string sql = "INSERT INTO M_MatchCRIAndERABasicUnitPrices"
                       + " (SELECT"
                       + " @BasicUnitPriceYear AS BasicUnitPriceYear,"
                       + " @BasicUnitPriceMonth AS BasicUnitPriceMonth,"
                       + " @BasicUnitPriceRevision AS BasicUnitPriceRevision,"
                       + " WMCRIERABUP.BasicUnitPriceCode AS BasicUnitPriceCode,"
                       + " WMCRIERABUP.BasicUnitPriceName AS BasicUnitPriceName,"
                       + " WMCRIERABUP.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,"
                       + " SUBSTRING(WMCRIERABUP.CRIBasicUnitPriceCode, 1, 2) AS CRICategory1Code,"
                       + " SUBSTRING(WMCRIERABUP.CRIBasicUnitPriceCode, 3, 2) AS CRICategory2Code,"
                       + " SUBSTRING(WMCRIERABUP.CRIBasicUnitPriceCode, 5, 2) AS CRICategory3Code,"
                       + " SUBSTRING(WMCRIERABUP.CRIBasicUnitPriceCode, 7, 4) AS CRICategory4Code,"
                       + " WMCRIERABUP.ERABasicUnitPriceCode AS ERAMaterialCode,"
                       + " @Enabled AS Enabled,"
                       + " @UpdateUserCode AS UpdateUserCode,"
                       + " @UpdateTimestamp AS UpdateTimestamp"
                       + " FROM W_MatchCRIAndERABasicUnitPrices WMCRIERABUP)";


            // DateTime.Now is read once, so all copied rows share one UpdateTimestamp. The result
            // is the number of rows copied, which is 0 for an empty file.
            return Connection.Execute(sql.ToString(),
                              new
                              {
                                  BasicUnitPriceYear = basicUnitPriceYear,
                                  BasicUnitPriceMonth = basicUnitPriceMonth,
                                  BasicUnitPriceRevision = basicUnitPriceRevision,
                                  Enabled = true,
                                  UpdateUserCode = updateUserCode,
                                  UpdateTimestamp = DateTime.Now
                              });
        }

        private int DropTemporaryTable()
        {
            var sql = new StringBuilder();

            // DROP TEMPORARY TABLE affects only the session's temporary table, never a permanent
            // table with the same name.
            sql.Append("DROP TEMPORARY TABLE W_MatchCRIAndERABasicUnitPrices");

            return Dapper.SqlMapper.Execute(Connection, sql.ToString());
        }

    }
}
