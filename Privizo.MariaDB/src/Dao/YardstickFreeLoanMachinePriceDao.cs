/*
 * Reads, inserts and deletes rows of M_YardstickFreeLoanMachinePrices through Dapper on the
 * caller's MySqlConnection, with every value bound as an @-named parameter. Select reads a whole
 * group of year, month, revision, orderer category and standard category. Delete works on one
 * yardstick code inside such a group, so a single call can remove several rows that differ only in
 * ConstitutionSequence. Insert is a plain insert with no upsert, so a row colliding with a table
 * key is rejected by the server.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    public class YardstickFreeLoanMachinePriceDao : Bases.BaseDao
    {
        public YardstickFreeLoanMachinePriceDao(MySqlConnection connection) : base(connection) { }

        /// <summary>
        /// 物件基準無償貸付機器料金一覧を取得する
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <returns></returns>
        public List<YardstickFreeLoanMachinePriceDBEntity> Select(
            string yardstickYear
            , string yardstickMonth
            , short yardstickRevision
            , string yardstickOrdererCategoryCode
            , string yardstickStandardCategoryCode)
        {
            // Columns are qualified with the YF alias and selected by name, so Dapper fills the
            // YardstickFreeLoanMachinePriceDBEntity properties of the same names.
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" YF.YardstickYear,");
            sb.Append(" YF.YardstickMonth,");
            sb.Append(" YF.YardstickRevision,");
            sb.Append(" YF.YardstickOrdererCategoryCode,");
            sb.Append(" YF.YardstickStandardCategoryCode,");
            sb.Append(" YF.YardstickCode,");
            sb.Append(" YF.ConstitutionSequence,");
            sb.Append(" YF.ExpenseKindAggregateCode,");
            sb.Append(" YF.SelectionFormula,");
            sb.Append(" YF.InputType,");
            sb.Append(" YF.Formula,");
            sb.Append(" YF.RoundFormula,");
            sb.Append(" YF.Enabled,");
            sb.Append(" YF.UpdateUserCode,");
            sb.Append(" YF.UpdateTimestamp");

            sb.Append(" FROM M_YardstickFreeLoanMachinePrices YF");
            // Filters on the five group keys only, so the list covers every yardstick code and
            // constitution sequence in the group; a null key never matches and yields an empty
            // list.
            sb.Append(" WHERE YF.YardstickYear = @YardstickYear");
            sb.Append(" AND YF.YardstickMonth = @YardstickMonth");
            sb.Append(" AND YF.YardstickRevision = @YardstickRevision");
            sb.Append(" AND YF.YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YF.YardstickStandardCategoryCode = @YardstickStandardCategoryCode");

            // No ORDER BY follows, so the database may return rows in any order; a caller that
            // needs them by YardstickCode or ConstitutionSequence has to sort the list itself.
            var parameters = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode
            };

            // ToList gives a fully loaded list; an empty result yields an empty list, not null.
            return Connection.Query<YardstickFreeLoanMachinePriceDBEntity>(sb.ToString(), parameters).ToList();
        }

        /// <summary>
        /// 物件基準無償貸付機器料金一覧を登録する
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Insert(YardstickFreeLoanMachinePriceDBEntity entity)
        {
            // INSERT without a column list matches the fifteen placeholders to the table's columns
            // by position, so their order must track the column order of
            // M_YardstickFreeLoanMachinePrices exactly.
            StringBuilder sb = new StringBuilder();
            sb.Append("INSERT INTO M_YardstickFreeLoanMachinePrices");
            sb.Append(" VALUES(");
            sb.Append(" @YardstickYear,");
            sb.Append(" @YardstickMonth,");
            sb.Append(" @YardstickRevision,");
            sb.Append(" @YardstickOrdererCategoryCode,");
            sb.Append(" @YardstickStandardCategoryCode,");
            sb.Append(" @YardstickCode,");
            sb.Append(" @ConstitutionSequence,");
            sb.Append(" @ExpenseKindAggregateCode,");
            sb.Append(" @SelectionFormula,");
            sb.Append(" @InputType,");
            sb.Append(" @Formula,");
            sb.Append(" @RoundFormula,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var parameters = new
            {
                YardstickYear = entity.YardstickYear,
                YardstickMonth = entity.YardstickMonth,
                YardstickRevision = entity.YardstickRevision,
                YardstickOrdererCategoryCode = entity.YardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = entity.YardstickStandardCategoryCode,
                YardstickCode = entity.YardstickCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                ExpenseKindAggregateCode = entity.ExpenseKindAggregateCode,
                SelectionFormula = entity.SelectionFormula,
                InputType = entity.InputType,
                Formula = entity.Formula,
                RoundFormula = entity.RoundFormula,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count, 1 when the row is stored; a key collision throws a
            // MySqlException rather than returning 0.
            return Connection.Execute(sb.ToString(), parameters);
        }

        /// <summary>
        /// 物件基準無償貸付機器料金一覧を削除する
        /// </summary>
        /// <param name="yardstickYear"></param>
        /// <param name="yardstickMonth"></param>
        /// <param name="yardstickRevision"></param>
        /// <param name="yardstickOrdererCategoryCode"></param>
        /// <param name="yardstickStandardCategoryCode"></param>
        /// <param name="yardstickCode"></param>
        /// <returns></returns>
        public int Delete(
            string yardstickYear
            , string yardstickMonth
            , short yardstickRevision
            , string yardstickOrdererCategoryCode
            , string yardstickStandardCategoryCode
            , string yardstickCode)
        {
            // Removes every row of one yardstick code within its group, whatever its
            // ConstitutionSequence. For example, a yardstick stored with sequences 1, 2 and 3
            // makes this return 3; the count is 0 when nothing matches.
            StringBuilder sb = new StringBuilder();
            sb.Append("DELETE FROM M_YardstickFreeLoanMachinePrices");
            sb.Append(" WHERE YardstickYear = @YardstickYear");
            sb.Append(" AND YardstickMonth = @YardstickMonth");
            sb.Append(" AND YardstickRevision = @YardstickRevision");
            sb.Append(" AND YardstickOrdererCategoryCode = @YardstickOrdererCategoryCode");
            sb.Append(" AND YardstickStandardCategoryCode = @YardstickStandardCategoryCode");
            sb.Append(" AND YardstickCode = @YardstickCode");

            var parameters = new
            {
                YardstickYear = yardstickYear,
                YardstickMonth = yardstickMonth,
                YardstickRevision = yardstickRevision,
                YardstickOrdererCategoryCode = yardstickOrdererCategoryCode,
                YardstickStandardCategoryCode = yardstickStandardCategoryCode,
                YardstickCode = yardstickCode
            };

            return Connection.Execute(sb.ToString(), parameters);
        }
    }
}
