/*
 * Inserts the breakdown rows of a yardstick's unit price table into
 * M_YardstickUnitPriceTableConstitutions. This DAO only writes.
 * YardstickUnitPriceTableConstitutionExtensionDao reads these rows back, joined with their
 * quantity, unit price, price and rate settings.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Text;
using Privizo.Types;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System.Data.SQLite;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 基準書単価表内訳のデータアクセス。
    /// </summary>
    public class YardstickUnitPriceTableConstitutionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickUnitPriceTableConstitutionDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        /// <param name="transaction">SQLiteトランザクションオブジェクト。</param>
        public YardstickUnitPriceTableConstitutionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection, transaction)
        {
        }

        /// <summary>
        /// 登録用の非同期メソッド。
        /// </summary>
        /// <param name="entities">基準書単価表内訳の集合。</param>
        /// <param name="cancellationToken">キャンセルトークン。</param>
        public Task<int> Insert(IList<YardstickUnitPriceTableConstitutionDBEntity> entities, CancellationToken cancellationToken)
        {
            // Fourteen parameters fill the table's columns by position, so their order must match
            // the schema exactly: the yardstick code and constitution sequence first, then the
            // descriptive and formula columns, and DisplayOrder last, which the extension DAO
            // sorts on.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_YardstickUnitPriceTableConstitutions");
            sql.Append(" VALUES(");
            sql.Append(" @YardstickCode,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @ConstitutionName,");
            sql.Append(" @ConstitutionStandardName,");
            sql.Append(" @Unit,");
            sql.Append(" @Quantity,");
            sql.Append(" @Summary,");
            sql.Append(" @ReferenceType,");
            sql.Append(" @ReferenceCodeFormula,");
            sql.Append(" @ConstitutionNameFormula,");
            sql.Append(" @ConstitutionStandardNameFormula,");
            sql.Append(" @UnitFormula,");
            sql.Append(" @HiddenFormula,");
            sql.Append(" @DisplayOrder)");

            // Each @name must exist as a property of YardstickUnitPriceTableConstitutionDBEntity
            // so Dapper can bind it. The list, BaseDao's Transaction and the token go to
            // DaoExtension.ExecuteAsync.
            return DaoExtension.ExecuteAsync(Connection, sql.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
