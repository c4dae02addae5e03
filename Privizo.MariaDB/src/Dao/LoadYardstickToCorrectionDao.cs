/*
 * Loads a CSV file read on the client into C_YardsticksToCorrections, putting a yardstick year,
 * month, revision, orderer category code and standard category code on every row. It also deletes
 * rows by that key. The public LoadDataLocalInFile records the path and key in private properties
 * and calls SetCharacterSetDatabase. It then creates the session temporary table
 * W_YardsticksToCorrections, loads the file into it, copies its rows into the main table with the
 * key added, and drops it in a finally block. The private methods take no arguments and read the
 * properties, so the public methods must set them first; each statement uses the base class's
 * Connection and Transaction.
 */
using Privizo.MariaDB;
using Privizo.MariaDB.Dao.Bases;
using MySql.Data.MySqlClient;
using System;
using System.Linq;
using System.Text;
using System.Transactions;
using Dapper;

namespace Privizo.MariaDB.Dao {
    /// <summary>
    /// 稼働時間計算項目等 中間テーブルクラスのデータアクセスレイヤークラスです。
    /// </summary>
    public sealed class LoadYardstickToCorrectionDao : LoadBaseDao {
        /// <summary>
        /// Read by the private LoadDataLocalInFile only; Delete leaves it as the last load set it.
        /// </summary>
        private string CSVFilePath { get; set; }

        /// <summary>
        /// Each public method resets all five key properties before running SQL, and Insert and
        /// Delete both read them.
        /// </summary>
        private string YardstickYear { get; set; }
        private string YardstickMonth { get; set; }
        private Int16 YardstickRevision { get; set; }
        private string YardstickOrdererCategoryCode { get; set; }
        private string YardstickStandardCategoryCode { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MariaDBコネクション</param>
        public LoadYardstickToCorrectionDao(MySqlConnection connection, MySqlTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// LOAD DATA LOCAL INFILE
        /// </summary>
        public void LoadDataLocalInFile(
            string csvFilePath,
            string yardstickYear,
            string yardstickMonth,
            Int16 yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode
        ) {
            //項目編集
            this.CSVFilePath = csvFilePath;
            this.YardstickYear = yardstickYear;
            this.YardstickMonth = yardstickMonth;
            this.YardstickRevision = yardstickRevision;
            this.YardstickOrdererCategoryCode = yardstickOrdererCategoryCode;
            this.YardstickStandardCategoryCode = yardstickStandardCategoryCode;

            //文字セットDB設定
            SetCharacterSetDatabase();

            //テンポラリテーブル作成処理実行
            CreateTemporaryTable();

            // The CREATE precedes the try because if it fails there is no table to drop. After
            // creation, finally drops the table even when loading or inserting throws. A temporary
            // table lives for the session, and one left behind would make the next CREATE on this
            // connection fail.
            try {
                //LOAD DATA LOCAL INFILE処理実行
                LoadDataLocalInFile();

                //本テーブル登録処理実行
                Insert();
            } finally {
                //テンポラリテーブル削除処理実行
                DropTemporaryTable();
            }
        }

        /// <summary>
        /// DELETE
        /// </summary>
        public void Delete(
            string yardstickYear,
            string yardstickMonth,
            Int16 yardstickRevision,
            string yardstickOrdererCategoryCode,
            string yardstickStandardCategoryCode
        ) {
            //項目編集
            this.YardstickYear = yardstickYear;
            this.YardstickMonth = yardstickMonth;
            this.YardstickRevision = yardstickRevision;
            this.YardstickOrdererCategoryCode = yardstickOrdererCategoryCode;
            this.YardstickStandardCategoryCode = yardstickStandardCategoryCode;

            //DELETE処理実行
            Delete();
        }

        /// <summary>
        /// テンポラリテーブルを作成します。
        /// </summary>
        /// <returns>テンポラリテーブル作成実行結果</returns>
        private int CreateTemporaryTable() {
            //SQL作成
            var builder = new StringBuilder();
            // As a TEMPORARY table it is seen only by this connection's session, so concurrent
            // loads elsewhere do not clash.
            builder.Append("CREATE TEMPORARY TABLE W_YardsticksToCorrections");
            // Columns are filled by position, so each CSV line must give yardstick code,
            // correction code, default setting and default setting value in that order.
            builder.Append(" (YardstickCode VARCHAR(16),");
            builder.Append(" CorrectionCode VARCHAR(16),");
            builder.Append(" DefaultSetting TINYINT,");
            builder.Append(" DefaultSettingValue VARCHAR(64))");

            //処理実行
            return Connection.Execute(builder.ToString(), transaction: Transaction);
        }

        /// <summary>
        /// LOAD DATA LOCAL INFILEを実行します。
        /// </summary>
        /// <returns>LOAD DATA LOCAL INFILE実行結果</returns>
        private int LoadDataLocalInFile() {
            //SQL作成
            var builder = new StringBuilder();
            // LOCAL means the client reads the file and sends its contents; the path travels as a
            // parameter.
            builder.Append("LOAD DATA LOCAL INFILE @CSVFilePath");
            builder.Append(" INTO TABLE W_YardsticksToCorrections");
            // Commas split fields and double quotes may surround one, keeping "A,1" as a single
            // field.
            builder.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            // Lines must end in CR LF to be read as separate rows.
            builder.Append(" LINES TERMINATED BY \"\\r\\n\"");

            //パラメータ作成
            var parameters = new { CSVFilePath = this.CSVFilePath };

            //処理実行
            return Connection.Execute(builder.ToString(), parameters, transaction: Transaction);
        }

        /// <summary>
        /// DELETEを実行します。
        /// </summary>
        /// <returns>DELETE実行結果</returns>
        private int Delete() {
            //SQL作成
            var builder = new StringBuilder();
            // Deletes all rows whose five key columns equal the stored values; the count is 0 when
            // none match and the public Delete ignores it.
            builder.Append("DELETE FROM C_YardsticksToCorrections");
            builder.Append(" WHERE YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            builder.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            builder.Append(" AND YardstickRevision = @YardstickRevision");
            builder.Append(" AND YardstickMonth = @YardstickMonth");
            builder.Append(" AND YardstickYear = @YardstickYear");

            //パラメータ作成
            var parameters = new {
                 YardstickYear = this.YardstickYear
                ,YardstickMonth = this.YardstickMonth
                ,YardstickRevision = this.YardstickRevision
                ,YardstickOrdererCategoryCode = this.YardstickOrdererCategoryCode
                ,YardstickStandardCategoryCode = this.YardstickStandardCategoryCode
            };

            //処理実行
            return Connection.Execute(builder.ToString(), parameters, transaction: Transaction);
        }

        /// <summary>
        ///  本テーブル登録処理を実行します。
        /// </summary>
        /// <returns>本テーブル登録処理実行結果</returns>
        private int Insert() {
            //SQL作成
            var builder = new StringBuilder();
            // With no column list, INSERT ... SELECT fills C_YardsticksToCorrections by position,
            // so the SELECT order must equal the table's column order.
            builder.Append("INSERT INTO C_YardsticksToCorrections");
            builder.Append(" (SELECT");
            // These constants repeat on every row: 3 CSV lines loaded with revision 2 become 3
            // rows with revision 2 and the same year, month and category codes.
            builder.Append(" @YardstickYear AS YardstickYear,");
            builder.Append(" @YardstickMonth AS YardstickMonth,");
            builder.Append(" @YardstickRevision AS YardstickRevision,");
            builder.Append(" @YardstickOrdererCategoryCode AS YardstickOrdererCategoryCode,");
            builder.Append(" @YardstickStandardCategoryCode AS YardstickStandardCategoryCode,");
            builder.Append(" WYTC.YardstickCode AS YardstickCode,");
            builder.Append(" WYTC.CorrectionCode AS CorrectionCode,");
            builder.Append(" WYTC.DefaultSetting AS DefaultSetting,");
            builder.Append(" WYTC.DefaultSettingValue AS DefaultSettingValue");
            // Rows already present for the key are kept; the public Delete must run first to
            // replace them.
            builder.Append(" FROM W_YardsticksToCorrections WYTC)");

            //パラメータ作成
            var parameters = new {
                YardstickYear = this.YardstickYear,
                YardstickMonth = this.YardstickMonth,
                YardstickRevision = this.YardstickRevision,
                YardstickOrdererCategoryCode = this.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = this.YardstickStandardCategoryCode
            };

            //処理実行
            return Connection.Execute(builder.ToString(), parameters, transaction: Transaction);
        }

        /// <summary>
        /// テンポラリテーブル削除処理を実行します。
        /// </summary>
        /// <returns>テンポラリテーブル削除処理実行結果</returns>
        private int DropTemporaryTable() {
            //SQL作成
            var builder = new StringBuilder();
            builder.Append("DROP TEMPORARY TABLE W_YardsticksToCorrections");

            //処理実行
            return Connection.Execute(builder.ToString(), transaction: Transaction);
        }
    }
}
