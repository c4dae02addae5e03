/*
 * Stores rows of M_ConstructionPackageFreeLoanMachineValuations through Dapper on the base class
 * connection, by two routes. Select, Insert and Delete use named parameters; Delete clears all
 * rows of one package code within a year, month, revision, orderer and standard group. For many
 * rows, GetSqlBulkValues renders each entity into a literal VALUES tuple with its key and formula
 * fields escaped and written inline, and BulkInsert joins those tuples into one multi-row INSERT.
 * Each tuple keeps Enabled, UpdateUserCode and UpdateTimestamp as @ placeholders, which BulkInsert
 * binds once, so every row of a batch shares those three values.
 */
namespace Privizo.MariaDB.Dao
{
    #region Uses
    using Bases;
    using Dapper;
    using DBEntities;
    using MySql.Data.MySqlClient;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    #endregion

    /// <summary>
    /// 施工パッケージ損料機械評価テーブルクラス
    /// </summary>
    public class ConstructionPackageFreeLoanMachineValuationDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">MySQLデータベース接続オブジェクト</param>
        public ConstructionPackageFreeLoanMachineValuationDao(MySqlConnection connection) : base(connection)
        { }

        /// <summary>
        /// 対象データ取得
        /// </summary>
        /// <param name="constructionPackageYear">施工パッケージ適用年</param>
        /// <param name="constructionPackageMonth">施工パッケージ適用月</param>
        /// <param name="constructionPackageRevision">施工パッケージ改訂版</param>
        /// <param name="constructionPackageOrdererCategoryCode">施工パッケージ発注者区分SEQ</param>
        /// <param name="constructionPackageStandardCategoryCode">施工パッケージ基準区分コード</param>
        /// <returns>対象データ</returns>
        public List<ConstructionPackageFreeLoanMachineValuationDBEntity> Select(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode)
        {
            var sql = new StringBuilder();

            // Each column is aliased to the name of the
            // ConstructionPackageFreeLoanMachineValuationDBEntity property Dapper fills from it.
            sql.Append("SELECT");
            sql.Append(" MCPFLMV.ConstructionPackageYear AS ConstructionPackageYear,");
            sql.Append(" MCPFLMV.ConstructionPackageMonth AS ConstructionPackageMonth,");
            sql.Append(" MCPFLMV.ConstructionPackageRevision AS ConstructionPackageRevision,");
            sql.Append(" MCPFLMV.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");
            sql.Append(" MCPFLMV.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");
            sql.Append(" MCPFLMV.ConstructionPackageCode AS ConstructionPackageCode,");
            sql.Append(" MCPFLMV.ConstitutionSequence AS ConstitutionSequence,");
            sql.Append(" MCPFLMV.ConstitutionItemKey AS ConstitutionItemKey,");
            sql.Append(" MCPFLMV.FormulaType AS FormulaType,");
            sql.Append(" MCPFLMV.FormulaSequence AS FormulaSequence,");
            sql.Append(" MCPFLMV.Formula AS Formula,");
            sql.Append(" MCPFLMV.RoundFormula AS RoundFormula,");
            sql.Append(" MCPFLMV.Enabled AS Enabled,");
            sql.Append(" MCPFLMV.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MCPFLMV.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageFreeLoanMachineValuations MCPFLMV");
            // All five group parts must match, and ConstructionPackageCode is not constrained. The
            // result therefore holds every package of the group, in no guaranteed order since
            // there is no ORDER BY.
            sql.Append(" WHERE MCPFLMV.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND MCPFLMV.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND MCPFLMV.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPFLMV.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPFLMV.ConstructionPackageYear = @ConstructionPackageYear");

            // Dapper binds each property to the @-placeholder of the same name.
            var param = new
            {
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageYear = constructionPackageYear
            };

            var result = Connection.Query<ConstructionPackageFreeLoanMachineValuationDBEntity>(sql.ToString(), param);
            return result.ToList();
        }

        /// <summary>
        /// データ挿入
        /// </summary>
        /// <param name="entity">対象データ</param>
        /// <returns>挿入データ件数</returns>
        public int Insert(ConstructionPackageFreeLoanMachineValuationDBEntity entity)
        {
            var sql = new StringBuilder();

            // No column list is given, so the fifteen values must follow the table's column order.
            // GetSqlBulkValues builds its tuples in this same order.
            sql.Append("INSERT INTO M_ConstructionPackageFreeLoanMachineValuations");
            sql.Append(" VALUES(");
            sql.Append(" @ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @ConstructionPackageCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @ConstitutionItemKey,");
            sql.Append(" @FormulaType,");
            sql.Append(" @FormulaSequence,");
            sql.Append(" @Formula,");
            sql.Append(" @RoundFormula,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,
                ConstructionPackageMonth = entity.ConstructionPackageMonth,
                ConstructionPackageRevision = entity.ConstructionPackageRevision,
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
                ConstructionPackageCode = entity.ConstructionPackageCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                ConstitutionItemKey = entity.ConstitutionItemKey,
                FormulaType = entity.FormulaType,
                FormulaSequence = entity.FormulaSequence,
                Formula = entity.Formula,
                RoundFormula = entity.RoundFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // This is a plain INSERT, so a row whose key is already stored is rejected by the
            // server and raises an exception.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// BULK INSERT 用のVALUESを取得
        /// </summary>
        /// <param name="entity">対象データ</param>
        /// <returns>VALUES</returns>
        public string GetSqlBulkValues(ConstructionPackageFreeLoanMachineValuationDBEntity entity)
        {
            // The tuple starts as a template whose placeholder names are then swapped textually
            // for values. String slots are wrapped in single quotes in the template, so each
            // escaped value becomes a SQL string literal. Numeric slots stay bare and receive the
            // number's text.
            var values = new StringBuilder();

            // The slots must keep the table's column order, because BulkInsert also gives no
            // column list.
            values.Append("('@ConstructionPackageYear',");
            values.Append(" '@ConstructionPackageMonth',");
            values.Append(" @ConstructionPackageRevision,");
            values.Append(" '@ConstructionPackageOrdererCategoryCode',");
            values.Append(" '@ConstructionPackageStandardCategoryCode',");
            values.Append(" '@ConstructionPackageCode',");
            values.Append(" @ConstitutionSequence,");
            values.Append(" '@ConstitutionItemKey',");
            values.Append(" @FormulaType,");
            values.Append(" @FormulaSequence,");
            values.Append(" '@Formula',");
            values.Append(" '@RoundFormula',");
            // @Enabled, @UpdateUserCode and @UpdateTimestamp are never replaced in this method.
            // They stay as parameter names, so the returned tuple only works in a statement that
            // binds those three names, as BulkInsert does.
            values.Append(" @Enabled,");
            values.Append(" @UpdateUserCode,");
            values.Append(" @UpdateTimestamp)");

            // StringBuilder.Replace changes every occurrence of the text, so the order of these
            // calls matters wherever one placeholder name begins with another.
            values.Replace("@ConstructionPackageYear", EscapeSqlValue(entity.ConstructionPackageYear));
            values.Replace("@ConstructionPackageMonth", EscapeSqlValue(entity.ConstructionPackageMonth));
            // Revision, ConstitutionSequence, FormulaType and FormulaSequence are written inline
            // as their ToString text, with no quotes.
            values.Replace("@ConstructionPackageRevision", entity.ConstructionPackageRevision.ToString());
            values.Replace("@ConstructionPackageOrdererCategoryCode", EscapeSqlValue(entity.ConstructionPackageOrdererCategoryCode));
            values.Replace("@ConstructionPackageStandardCategoryCode", EscapeSqlValue(entity.ConstructionPackageStandardCategoryCode));
            values.Replace("@ConstructionPackageCode", EscapeSqlValue(entity.ConstructionPackageCode));
            values.Replace("@ConstitutionSequence", entity.ConstitutionSequence.ToString());
            values.Replace("@ConstitutionItemKey", EscapeSqlValue(entity.ConstitutionItemKey));
            // "@FormulaType" and "@FormulaSequence" are replaced before Formula is handled.
            // Formula's pattern also includes its surrounding quotes, so it can only match the
            // Formula slot.
            values.Replace("@FormulaType", entity.FormulaType.ToString());
            values.Replace("@FormulaSequence", entity.FormulaSequence.ToString());
            // Formula and RoundFormula may be null. Their quoted slot, quotes included, is swapped
            // for the bare keyword NULL so the column receives SQL NULL. Otherwise it is swapped
            // for a newly quoted, escaped string. Example: Formula A*2 becomes 'A*2', and a null
            // Formula becomes NULL.
            values.Replace("'@Formula'", entity.Formula == null ? "NULL" : "'" + EscapeSqlValue(entity.Formula) + "'");
            values.Replace("'@RoundFormula'", entity.RoundFormula == null ? "NULL" : "'" + EscapeSqlValue(entity.RoundFormula) + "'");

            // Returns a single parenthesised tuple with no leading or trailing comma, since
            // BulkInsert adds the separators.
            return values.ToString();
        }

        /// <summary>
        /// SQL文字列リテラル用のエスケープ
        /// </summary>
        /// <param name="value">対象文字列</param>
        /// <returns>エスケープ済み文字列</returns>
        private static string EscapeSqlValue(string value)
        {
            // MySqlHelper.EscapeString backslash-escapes quote and backslash characters so the
            // value can sit inside a single-quoted literal. A null input comes back as null.
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// データ一括挿入
        /// </summary>
        /// <param name="values">データ</param>
        /// <param name="enabled">有効区分</param>
        /// <param name="updateUserCode">更新者</param>
        /// <param name="updateTimestamp">更新日時</param>
        /// <returns>挿入データ件数</returns>
        public int BulkInsert(
            List<string> values,
            bool enabled,
            int updateUserCode,
            DateTime updateTimestamp)
        {
            // Any throws ArgumentNullException for a null list. An empty list returns 0 without
            // contacting the database, because "VALUES " followed by no tuples is not valid SQL.
            if (!values.Any())
            {
                return 0;
            }

            var sql = new StringBuilder();

            sql.Append("INSERT INTO M_ConstructionPackageFreeLoanMachineValuations");
            sql.Append(" VALUES ");

            // The flag keeps the separator off the first tuple. For tuples A and B the text
            // becomes "... VALUES A, B".
            var isFirstLoop = true;

            foreach (var value in values)
            {
                if (isFirstLoop)
                {
                    isFirstLoop = false;
                    sql.Append(value);
                }
                else
                {
                    sql.Append(", ");
                    sql.Append(value);
                }
            }

            // Only these three names are bound. They fill the placeholders left in every tuple, so
            // all rows of the batch get the same Enabled, UpdateUserCode and UpdateTimestamp
            // values, whatever the entities held.
            var param = new
            {
                Enabled = enabled,
                UpdateUserCode = updateUserCode,
                UpdateTimestamp = updateTimestamp
            };

            // The whole batch goes to the server as one statement. The return value is the row
            // count the server reports for it.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// 対象データ削除
        /// </summary>
        /// <param name="constructionPackageYear">施工パッケージ適用年</param>
        /// <param name="constructionPackageMonth">施工パッケージ適用月</param>
        /// <param name="constructionPackageRevision">施工パッケージ改訂版</param>
        /// <param name="constructionPackageOrdererCategoryCode">施工パッケージ発注者区分SEQ</param>
        /// <param name="constructionPackageStandardCategoryCode">施工パッケージ基準区分コード</param>
        /// <param name="constructionPackageCode">施工パッケージコード</param>
        /// <returns>削除データ件数</returns>
        public int Delete(
            string constructionPackageYear,
            string constructionPackageMonth,
            short constructionPackageRevision,
            string constructionPackageOrdererCategoryCode,
            string constructionPackageStandardCategoryCode,
            string constructionPackageCode)
        {
            var sql = new StringBuilder();

            // Removes every row of one package, across all its ConstitutionSequence, FormulaType
            // and FormulaSequence values, within the five-part group. Other packages of the group
            // are untouched.
            sql.Append("DELETE FROM M_ConstructionPackageFreeLoanMachineValuations");
            sql.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");

            var param = new
            {
                ConstructionPackageCode = constructionPackageCode,
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
                ConstructionPackageRevision = constructionPackageRevision,
                ConstructionPackageMonth = constructionPackageMonth,
                ConstructionPackageYear = constructionPackageYear
            };

            // Returns the number of rows removed, which is 0 when the package had none.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
