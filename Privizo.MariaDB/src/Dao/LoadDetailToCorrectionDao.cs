/*
 * Imports a CSV of correction codes and default settings into C_DetailsToCorrections for one year,
 * month and revision. Every statement uses the transaction given to the constructor, so inserts
 * and deletes commit or roll back with the caller's transaction. The public methods copy their
 * arguments into private properties, and the parameterless private helpers read those properties.
 * The values must therefore be set before a helper runs, and they stay on the instance between
 * calls. LoadDataLocalInFile calls the inherited SetCharacterSetDatabase, creates a temporary
 * table, bulk-loads the file, copies its rows on with the key columns added, and drops the table
 * in a finally block.
 */
namespace Privizo.MariaDB.Dao
{
    using Bases;
    using Dapper;
    using MySql.Data.MySqlClient;
    using System.Text;

    /// <summary>
    /// 保留内訳情報（工事番号属性）読込Daoクラスです。
    /// </summary>
    public sealed class LoadDetailToCorrectionDao : LoadBaseDao
    {
        /// <summary>
        /// CSVファイルパスを取得または設定します。
        /// </summary>
        private string CSVFilePath { get; set; }
        /// <summary>
        /// 保留対象年度を取得または設定します。
        /// </summary>
        private string CorrectionYear { get; set; }
        /// <summary>
        /// 保留対象月を取得または設定します。
        /// </summary>
        private string CorrectionMonth { get; set; }
        /// <summary>
        /// 改訂版数を取得または設定します。
        /// </summary>
        private short CorrectionRevision { get; set; }

        /// <summary>
        /// <see cref="LoadDetailToCorrectionDao"/> の新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="connection">コネクション</param>
        public LoadDetailToCorrectionDao(MySqlConnection connection, MySqlTransaction transaction) : base(connection, transaction) { }

        /// <summary>
        /// 保留内訳情報（工事番号属性）読み込み用CSVファイルをデータベースに登録します。
        /// </summary>
        /// <param name="csvFilePath">取込元ファイルのパス</param>
        /// <param name="correctionYear">保留対象年度</param>
        /// <param name="correctionMonth">保留対象月</param>
        /// <param name="correctionRevision">改訂版数</param>
        public void LoadDataLocalInFile(string csvFilePath, string correctionYear, string correctionMonth, short correctionRevision)
        {
            // These assignments must come first, because the private LoadDataLocalInFile() and
            // Insert() take no arguments and read these properties.
            CSVFilePath = csvFilePath;
            CorrectionYear = correctionYear;
            CorrectionMonth = correctionMonth;
            CorrectionRevision = correctionRevision;

            // 文字セットをsjisに設定
            SetCharacterSetDatabase();

            // 一時テーブルを作成
            CreateTemporaryTable();

            // The finally drops the temporary table even if the load or insert throws, so a later
            // call on this connection can create it again. Loading does not delete earlier rows
            // for the same key; that is the separate Delete.
            try
            {
                // CSVファイルの内容を反映
                LoadDataLocalInFile();

                // 本テーブルに登録
                Insert();
            }
            finally
            {
                // 一時テーブルを削除
                DropTemporaryTable();
            }
        }

        /// <summary>
        /// 指定された条件に基づいてデータを削除します。
        /// </summary>
        /// <param name="correctionYear">保留対象年度</param>
        /// <param name="correctionMonth">保留対象月</param>
        /// <param name="correctionRevision">改訂版数</param>
        public void Delete(string correctionYear, string correctionMonth, short correctionRevision)
        {
            // Only the three key properties are set here. CSVFilePath keeps whatever an earlier
            // load stored, and Delete() does not read it.
            CorrectionYear = correctionYear;
            CorrectionMonth = correctionMonth;
            CorrectionRevision = correctionRevision;

            Delete();
        }

        /// <summary>
        /// 一時テーブルを作成します。
        /// </summary>
        private int CreateTemporaryTable()
        {
            // The three columns, in this order, are the fields each CSV record must have.
            var query = new StringBuilder();

            query.Append("CREATE TEMPORARY TABLE W_DetailsToCorrections");
            query.Append(" (CorrectionCode VARCHAR(16),");
            query.Append(" DefaultSetting TINYINT,");
            query.Append(" DefaultSettingValue VARCHAR(64))");

            // The argument is named because Dapper's second positional parameter is the parameter
            // object, and this statement has no parameters.
            return Connection.Execute(query.ToString(), transaction: Transaction);
        }

        /// <summary>
        /// CSVファイルの内容を反映します。
        /// </summary>
        private int LoadDataLocalInFile()
        {
            var query = new StringBuilder();
            // The stored path is bound as a parameter. Records are split on commas with optional
            // double quotes and must end in CR LF. No header line is skipped, so every line
            // becomes a row.
            var parameters = new { CSVFilePath = CSVFilePath };

            query.Append("LOAD DATA LOCAL INFILE @CSVFilePath");
            query.Append(" INTO TABLE W_DetailsToCorrections");
            query.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            query.Append(" LINES TERMINATED BY \"\\r\\n\"");

            return Connection.Execute(query.ToString(), parameters, Transaction);
        }

        /// <summary>
        /// 本テーブルデータを削除します。
        /// </summary>
        private int Delete()
        {
            var query = new StringBuilder();
            // A row is removed only when year, month and revision all match the stored properties.
            var parameters = new
            {
                CorrectionYear = CorrectionYear,
                CorrectionMonth = CorrectionMonth,
                CorrectionRevision = CorrectionRevision
            };

            query.Append("DELETE FROM C_DetailsToCorrections");
            query.Append(" WHERE CorrectionRevision = @CorrectionRevision");
            query.Append(" AND CorrectionMonth = @CorrectionMonth");
            query.Append(" AND CorrectionYear = @CorrectionYear");

            return Connection.Execute(query.ToString(), parameters, Transaction);
        }

        /// <summary>
        /// 本テーブルに登録します。
        /// </summary>
        private int Insert()
        {
            var query = new StringBuilder();
            var parameters = new
            {
                CorrectionYear = CorrectionYear,
                CorrectionMonth = CorrectionMonth,
                CorrectionRevision = CorrectionRevision
            };

            // With no column list, the SELECT fills C_DetailsToCorrections by position, so its
            // order must match that table. Each row gets the three key values plus the loaded
            // fields, and no audit columns.
            query.Append("INSERT INTO C_DetailsToCorrections");
            query.Append(" (SELECT");
            query.Append(" @CorrectionYear AS CorrectionYear,");
            query.Append(" @CorrectionMonth AS CorrectionMonth,");
            query.Append(" @CorrectionRevision AS CorrectionRevision,");
            query.Append(" WDTC.CorrectionCode AS CorrectionCode,");
            query.Append(" WDTC.DefaultSetting AS DefaultSetting,");
            query.Append(" WDTC.DefaultSettingValue AS DefaultSettingValue");
            query.Append(" FROM W_DetailsToCorrections WDTC)");

            return Connection.Execute(query.ToString(), parameters, Transaction);
        }

        /// <summary>
        /// 一時テーブルを削除します。
        /// </summary>
        private int DropTemporaryTable()
        {
            var query = new StringBuilder();

            query.Append("DROP TEMPORARY TABLE W_DetailsToCorrections");

            return Connection.Execute(query.ToString(), transaction: Transaction);
        }
    }
}
