/*
 * Reads, inserts and clears the M_CorrectionCodes table through the connection supplied by
 * BaseDao, with Dapper binding parameters and mapping rows onto CorrectionCodeDBEntity. Select
 * returns every row with no filter or ORDER BY, so row order is whatever the server yields. Insert
 * adds one row per call, and Delete empties the whole table because it has no key condition.
 * Replacing the table's contents therefore means calling Delete before a series of Insert calls.
 * None of these calls passes a transaction to Dapper.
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
    /// 修正コードDAOクラス
    /// </summary>
    /// <seealso cref="Privizo.MariaDB.Dao.Bases.BaseDao" />
    public class CorrectionCodeDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public CorrectionCodeDao(MySqlConnection connection)
             : base(connection)
        {
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 修正コード情報を取得
        /// </summary>
        /// <returns>修正コード情報リスト</returns>
        public List<CorrectionCodeDBEntity> Select()
        {
            // SQLの組立
            var sb = new StringBuilder();
            // Each column is named explicitly so Dapper can map it to the CorrectionCodeDBEntity
            // property of the same name; a column whose name matched no property would leave that
            // property at its default.
            sb.Append("SELECT");
            sb.Append(" CorrectionCode,");
            sb.Append(" CorrectionName,");
            sb.Append(" CorrectionIconFileName,");
            sb.Append(" CorrectionType,");
            sb.Append(" CorrectionTarget,");
            sb.Append(" Remarks,");
            sb.Append(" CanNotPDFMatching,");
            sb.Append(" CorrectionNameRegex,");
            sb.Append(" PriorityOrder,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            // There is no WHERE clause, so rows whose Enabled is false are returned as well and
            // any filtering is left to the caller.
            sb.Append(" FROM M_CorrectionCodes");

            // ToList materializes every row; an empty table yields an empty list rather than null.
            return Connection.Query<CorrectionCodeDBEntity>(sb.ToString()).ToList();
        }

        /// <summary>
        /// 修正コード情報レコードを登録
        /// </summary>
        /// <param name="entity">修正コードエンティティ</param>
        /// <returns>登録件数</returns>
        public int Insert(CorrectionCodeDBEntity entity)
        {
            // SQLの組立
            var sb = new StringBuilder();
            // No column list is given, so the twelve values bind by position and must stay in the
            // table's column order; if the table's column count changes, this statement fails
            // until its values are changed to match.
            sb.Append("INSERT INTO M_CorrectionCodes");
            sb.Append(" VALUES(");
            sb.Append(" @CorrectionCode,");
            sb.Append(" @CorrectionName,");
            sb.Append(" @CorrectionIconFileName,");
            sb.Append(" @CorrectionType,");
            sb.Append(" @CorrectionTarget,");
            sb.Append(" @Remarks,");
            sb.Append(" @CanNotPDFMatching,");
            sb.Append(" @CorrectionNameRegex,");
            sb.Append(" @PriorityOrder,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // The property names match the @ placeholders, because Dapper binds by name; property
            // order here does not matter, but every name must match a placeholder.
            var param = new
            {
                entity.CorrectionCode,
                entity.CorrectionName,
                entity.CorrectionIconFileName,
                entity.CorrectionType,
                entity.CorrectionTarget,
                entity.Remarks,
                entity.CanNotPDFMatching,
                entity.CorrectionNameRegex,
                entity.PriorityOrder,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // Returns the affected-row count, which is 1 on success; a constraint violation
            // surfaces as an exception rather than as a 0 count.
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// 修正コード情報レコードを削除
        /// </summary>
        /// <returns>削除件数</returns>
        public int Delete()
        {
            // SQLの組立
            var sb = new StringBuilder();
            // Without a WHERE clause every row in M_CorrectionCodes is removed, and the return
            // value is the number deleted, 0 for an already empty table.
            sb.Append("DELETE FROM M_CorrectionCodes");

            return Connection.Execute(sb.ToString());
        }

        #endregion
    }
}
