/*
 * Inserts and deletes M_CorrectionConstantValues rows, each tied to a correction year, month,
 * revision and correction code, using Dapper over the BaseDao connection. Insert writes one row
 * from an entity. Delete removes every row matching all four of those values, so calling Delete
 * and then Insert with the same four values replaces that code's constant for the revision.
 */
using System.Linq;
using System.Text;
using Dapper;
using Privizo.MariaDB.DBEntities;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// 修正定数値DAOクラス
    /// </summary>
    /// <seealso cref="Privizo.MariaDB.Dao.Bases.BaseDao" />
    public class CorrectionConstantValueDao : BaseDao
    {
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public CorrectionConstantValueDao(MySqlConnection connection)
             : base(connection)
        {
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 修正定数値情報レコードを登録
        /// </summary>
        /// <param name="entity">修正定数値エンティティ</param>
        /// <returns>登録件数</returns>
        public int Insert(CorrectionConstantValueDBEntity entity)
        {
            // SQLの組立
            var sb = new StringBuilder();
            // The VALUES list is positional: the eight parameters must follow the table's column
            // order, with the four key parts first as written here.
            sb.Append("INSERT INTO M_CorrectionConstantValues");
            sb.Append(" VALUES ");
            sb.Append("(@CorrectionYear,");
            sb.Append(" @CorrectionMonth,");
            sb.Append(" @CorrectionRevision,");
            sb.Append(" @CorrectionCode,");
            sb.Append(" @ConstantValue,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            // The property names match the placeholders for Dapper's by-name binding; only these
            // eight entity properties are sent.
            var param = new
            {
                entity.CorrectionYear,
                entity.CorrectionMonth,
                entity.CorrectionRevision,
                entity.CorrectionCode,
                entity.ConstantValue,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // The affected-row count is 1 when the row is inserted.
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// 修正定数値情報レコードを削除
        /// </summary>
        /// <param name="correctionYear">修正年</param>
        /// <param name="correctionMonth">修正月</param>
        /// <param name="correctionRevision">修正改訂版数</param>
        /// <param name="correctionCode">修正コード</param>
        /// <returns>削除件数</returns>
        public int Delete(string correctionYear, string correctionMonth, short correctionRevision, string correctionCode)
        {
            // SQLの組立
            var sb = new StringBuilder();
            // All four conditions are ANDed, so only this exact code within this year, month and
            // revision is removed; rows for other revisions of the same code stay.
            sb.Append("DELETE FROM M_CorrectionConstantValues");
            sb.Append(" WHERE CorrectionCode = @CorrectionCode");
            sb.Append(" AND CorrectionRevision = @CorrectionRevision");
            sb.Append(" AND CorrectionMonth = @CorrectionMonth");
            sb.Append(" AND CorrectionYear = @CorrectionYear");

            // Maps the lower-case method arguments to the PascalCase placeholder names used in the
            // WHERE clause.
            var param = new
            {
                CorrectionYear = correctionYear,
                CorrectionMonth = correctionMonth,
                CorrectionRevision = correctionRevision,
                CorrectionCode = correctionCode
            };

            // Returns the number of rows removed, 0 when nothing matched.
            return Connection.Execute(sb.ToString(), param);
        }

        #endregion
    }
}
