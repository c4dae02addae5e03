/*
 * Maintains M_CorrectionTargetBasicUnitPriceTypes, which lists TargetBasicUnitPriceType values per
 * correction code with no year, month or revision column. Select reads every row. Insert appends
 * one value to a code's list with the next sequence number. Delete empties the whole table. The
 * table is therefore rebuilt by calling Delete and then Insert, which numbers each code's values
 * 1, 2, 3 in call order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Privizo.MariaDB.DBEntities;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 修正対象単価対象区分DAOクラス
    /// </summary>
    /// <seealso cref="Privizo.MariaDB.Dao.Bases.BaseDao" />
    public class CorrectionTargetBasicUnitPriceTypeDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public CorrectionTargetBasicUnitPriceTypeDao(MySqlConnection connection)
             : base(connection)
        {
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 修正対象単価対象区分情報を取得
        /// </summary>
        /// <returns>修正対象単価対象区分情報リスト</returns>
        public List<CorrectionTargetBasicUnitPriceTypeDBEntity> Select()
        {
            // SQLの組立
            var sb = new StringBuilder();
            // The query is unfiltered and unordered, returning all codes and all rows, enabled or
            // not, in server order.
            sb.Append("SELECT");
            sb.Append(" CorrectionCode,");
            sb.Append(" TargetBasicUnitPriceTypeSequence,");
            sb.Append(" TargetBasicUnitPriceType,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_CorrectionTargetBasicUnitPriceTypes");

            // Returns an empty list for an empty table.
            return Connection.Query<CorrectionTargetBasicUnitPriceTypeDBEntity>(sb.ToString()).ToList();
        }

        /// <summary>
        /// 修正対象単価対象区分情報レコードを登録
        /// </summary>
        /// <param name="entity">修正対象単価対象区分エンティティ</param>
        /// <returns>登録件数</returns>
        public int Insert(CorrectionTargetBasicUnitPriceTypeDBEntity entity)
        {
            // SQLの組立
            var sb = new StringBuilder();
            // The VALUES list is positional: CorrectionCode, sequence, TargetBasicUnitPriceType,
            // Enabled, UpdateUserCode and UpdateTimestamp, in the table's column order.
            sb.Append("INSERT INTO M_CorrectionTargetBasicUnitPriceTypes");
            sb.Append(" VALUES(");
            sb.Append(" @CorrectionCode,");
            // The sequence is counted per CorrectionCode alone. If code A has 1 and 2 and code B
            // has 1, A's next row gets 3 and B's gets 2. A code with no rows starts at 1 through
            // COALESCE.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MCTBUPT.TargetBasicUnitPriceTypeSequence) + 1, 1) AS TargetBasicUnitPriceTypeSequence");
            sb.Append(" FROM M_CorrectionTargetBasicUnitPriceTypes MCTBUPT");
            sb.Append(" WHERE MCTBUPT.CorrectionCode = @CorrectionCode),");
            sb.Append(" @TargetBasicUnitPriceType,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // There is no sequence parameter because the subquery supplies it.
            var param = new
            {
                entity.CorrectionCode,
                entity.TargetBasicUnitPriceType,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns 1 per inserted row.
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// 修正対象単価対象区分情報レコードを削除
        /// </summary>
        /// <returns>削除件数</returns>
        public int Delete()
        {
            // SQLの組立
            var sb = new StringBuilder();
            // Without a WHERE clause this removes every code's rows, not just one code's.
            sb.Append("DELETE FROM M_CorrectionTargetBasicUnitPriceTypes");

            return Connection.Execute(sb.ToString());
        }

        #endregion
    }
}
