/*
 * Bulk-loads a CSV file from the client into C_MachineOperationsToExpenseKindAggregates, adding a
 * year, month, revision, orderer category code and standard category code to each row. It also
 * deletes the rows stored under that key. The public LoadDataLocalInFile stores the path and key
 * in private properties, calls SetCharacterSetDatabase, and creates the session temporary table
 * W_MachineOperationsToExpenseKindAggregates. It then loads the file there, copies the rows across
 * with the key in front, and drops the table in a finally block. The argument-less private steps
 * read the stored properties, so they only see what the last public call set; all SQL goes through
 * the base class's Connection and Transaction.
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
    public sealed class LoadMachineOperationToExpenseKindAggregateDao : LoadBaseDao {
        /// <summary>
        /// Set and read only on the load path; Delete does not touch it.
        /// </summary>
        private string CSVFilePath { get; set; }

        /// <summary>
        /// The five key properties are shared by Insert and Delete. A public call replaces all of
        /// them before its SQL runs, so a later call overwrites the key of an earlier one.
        /// </summary>
        private string MachineOperationYear { get; set; }
        private string MachineOperationMonth { get; set; }
        private Int16 MachineOperationRevision { get; set; }
        private string MachineOperationOrdererCategoryCode { get; set; }
        private string MachineOperationStandardCategoryCode { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MariaDBコネクション</param>
        public LoadMachineOperationToExpenseKindAggregateDao(MySqlConnection connection, MySqlTransaction transaction) : base(connection, transaction) {
        }

        /// <summary>
        /// LOAD DATA LOCAL INFILE
        /// </summary>
        public void LoadDataLocalInFile(
            string csvFilePath,
            string machineOperationYear,
            string machineOperationMonth,
            Int16 machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode
        ) {
            //項目編集
            this.CSVFilePath = csvFilePath;
            this.MachineOperationYear = machineOperationYear;
            this.MachineOperationMonth = machineOperationMonth;
            this.MachineOperationRevision = machineOperationRevision;
            this.MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode;
            this.MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode;

            //文字セットDB設定
            SetCharacterSetDatabase();

            //テンポラリテーブル作成処理実行
            CreateTemporaryTable();

            // CREATE stays outside the try so that a failed create is not followed by a DROP of a
            // table that was never made. After that point, finally removes the table whether the
            // load or the insert fails. Otherwise the session-long temporary table would remain
            // and the next CREATE on this connection would report that it already exists.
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
            string machineOperationYear,
            string machineOperationMonth,
            Int16 machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode
        ) {
            //項目編集
            this.MachineOperationYear = machineOperationYear;
            this.MachineOperationMonth = machineOperationMonth;
            this.MachineOperationRevision = machineOperationRevision;
            this.MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode;
            this.MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode;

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
            // The temporary table exists only in this connection's session, so other connections
            // can use the same name at once.
            builder.Append("CREATE TEMPORARY TABLE W_MachineOperationsToExpenseKindAggregates");
            // LOAD DATA maps CSV fields to these three columns by position: machine operation
            // code, expense kind aggregate code, then default setting. A fourth field on a line
            // has no column to go into.
            builder.Append(" (MachineOperationCode VARCHAR(16),");
            builder.Append(" ExpenseKindAggregateCode VARCHAR(16),");
            builder.Append(" DefaultSetting TINYINT)");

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
            // LOCAL makes the client read the file and stream it to the server; the path is bound
            // as a parameter rather than pasted into the SQL text.
            builder.Append("LOAD DATA LOCAL INFILE @CSVFilePath");
            builder.Append(" INTO TABLE W_MachineOperationsToExpenseKindAggregates");
            // A comma separates fields and double quotes may enclose a field, so "X,Y" is read as
            // one value.
            builder.Append(" FIELDS TERMINATED BY \",\" ENCLOSED BY '\"'");
            // Line breaks must be CR LF for each line to become one row.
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
            // Matches on all five key columns at once and removes every such row; the count
            // Execute returns is 0 when nothing matches.
            builder.Append("DELETE FROM C_MachineOperationsToExpenseKindAggregates");
            builder.Append(" WHERE MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            builder.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            builder.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            builder.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            builder.Append(" AND MachineOperationYear = @MachineOperationYear");

            //パラメータ作成
            var parameters = new {
                 MachineOperationYear = this.MachineOperationYear
                ,MachineOperationMonth = this.MachineOperationMonth
                ,MachineOperationRevision = this.MachineOperationRevision
                ,MachineOperationOrdererCategoryCode = this.MachineOperationOrdererCategoryCode
                ,MachineOperationStandardCategoryCode = this.MachineOperationStandardCategoryCode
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
            // The INSERT names no columns, so the SELECT list is matched to
            // C_MachineOperationsToExpenseKindAggregates by position and its order must follow the
            // table's column order.
            builder.Append("INSERT INTO C_MachineOperationsToExpenseKindAggregates");
            builder.Append(" (SELECT");
            // These parameters act as constants repeated on each selected row. Loading a 4-line
            // CSV with revision 1 therefore inserts 4 rows that share revision 1 and the same
            // year, month and category codes.
            builder.Append(" @MachineOperationYear AS MachineOperationYear,");
            builder.Append(" @MachineOperationMonth AS MachineOperationMonth,");
            builder.Append(" @MachineOperationRevision AS MachineOperationRevision,");
            builder.Append(" @MachineOperationOrdererCategoryCode AS MachineOperationOrdererCategoryCode,");
            builder.Append(" @MachineOperationStandardCategoryCode AS MachineOperationStandardCategoryCode,");
            builder.Append(" WMOTEKA.MachineOperationCode AS MachineOperationCode,");
            builder.Append(" WMOTEKA.ExpenseKindAggregateCode AS ExpenseKindAggregateCode,");
            builder.Append(" WMOTEKA.DefaultSetting AS DefaultSetting");
            // Existing rows for the key are not removed here, so a reload needs the public Delete
            // first.
            builder.Append(" FROM W_MachineOperationsToExpenseKindAggregates WMOTEKA)");

            //パラメータ作成
            var parameters = new {
                MachineOperationYear = this.MachineOperationYear,
                MachineOperationMonth = this.MachineOperationMonth,
                MachineOperationRevision = this.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = this.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = this.MachineOperationStandardCategoryCode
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
            // Run from finally, freeing the table name in this session for the next load.
            builder.Append("DROP TEMPORARY TABLE W_MachineOperationsToExpenseKindAggregates");

            //処理実行
            return Connection.Execute(builder.ToString(), transaction: Transaction);
        }
    }
}
