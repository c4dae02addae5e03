/*
 * Reads and bulk-inserts the site-closing correction tables in SQLite: per-section correction
 * settings, their achievements, correction kinds, rates, basic-unit-price corrections and expense
 * corrections. Each reader builds a fixed SELECT and passes it to Dapper's Query, which maps
 * result columns to entity properties by name. Each writer builds an INSERT whose @-parameters
 * carry entity property names, then passes the list, the Transaction and a cancellation token to
 * DaoExtension.ExecuteAsync. All tables share the SiteClosingSection column, and most readers sort
 * on it first so rows come back grouped by section. No method keeps state between calls; every
 * call works only through the Connection and Transaction inherited from BaseDao.
 */
#region

using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

#endregion

namespace Privizo.SQLite.Dao
{
    /// <summary>
    ///     現場閉じ是正データアクセスオブジェクト
    /// </summary>
    public sealed class SiteClosingCorrectionDao : BaseDao
    {
        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        public SiteClosingCorrectionDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        ///     コンストラクタ
        /// </summary>
        /// <param name="connection">コネクション</param>
        /// <param name="transaction">トランザクション</param>
        public SiteClosingCorrectionDao(SQLiteConnection connection, SQLiteTransaction transaction) : base(connection,
            transaction)
        {
        }

        /// <summary>
        ///     全件取得
        /// </summary>
        /// <returns>エンティティ</returns>
        public IEnumerable<SiteClosingCorrectionDBEntity> SelectSiteClosingCorrections()
        {
            // The SQL is a constant assembled piece by piece, and the query takes no parameters,
            // so every call returns the whole table; the leading spaces in each fragment keep the
            // words apart once joined.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" SiteClosingSection,");
            builder.Append(" MarketUnitPriceCorrectionDisplayName,");
            builder.Append(" MarketUnitPriceCorrectionIconFileName,");
            builder.Append(" StandardUnitPriceCorrectionDisplayName,");
            builder.Append(" StandardUnitPriceCorrectionIconFileName");
            builder.Append(" FROM M_SiteClosingCorrections");
            builder.Append(" ORDER BY SiteClosingSection");

            // Dapper's Query buffers by default, so the sequence is fully read before it is
            // returned and can be enumerated more than once. An empty table yields an empty
            // sequence, not null.
            return Connection.Query<SiteClosingCorrectionDBEntity>(builder.ToString());
        }

        /// <summary>
        ///     全件取得
        /// </summary>
        /// <returns>エンティティ</returns>
        public IEnumerable<SiteClosingCorrectionAccomplishDBEntity> SelectAccomplishes()
        {
            // A property on SiteClosingCorrectionAccomplishDBEntity receives a value only when its
            // name matches one of these five columns. Renaming a column here without renaming the
            // property leaves that property at its default.
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" SiteClosingSection,");
            builder.Append(" AccomplishCode,");
            builder.Append(" AccomplishOrder,");
            builder.Append(" LocalAccomplishName,");
            builder.Append(" DefaultSetting");
            builder.Append(" FROM M_SiteClosingCorrectionAccomplishes");
            // Rows are sorted by section, then by AccomplishOrder, so each section's achievements
            // arrive in that order. Among rows with equal AccomplishOrder inside one section,
            // SQLite gives no fixed order.
            builder.Append(" ORDER BY SiteClosingSection,AccomplishOrder");

            return Connection.Query<SiteClosingCorrectionAccomplishDBEntity>(builder.ToString());
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="cancellationToken">キャンセル情報</param>
        /// <returns>SQLから返却された値</returns>
        public Task<int> InsertSiteClosingCorrectionAccomplish(
            IList<SiteClosingCorrectionAccomplishDBEntity> entities, CancellationToken cancellationToken)
        {
            // The column list and the VALUES list must stay in step. DefaultSetting is the fifth
            // name in both, and moving a name in only one list writes the values into the wrong
            // columns.
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_SiteClosingCorrectionAccomplishes( ");
            builder.Append(" SiteClosingSection,");
            builder.Append(" AccomplishCode,");
            builder.Append(" AccomplishOrder,");
            builder.Append(" LocalAccomplishName,");
            builder.Append(" DefaultSetting)");
            builder.Append(" VALUES ( ");
            builder.Append(" @SiteClosingSection,");
            builder.Append(" @AccomplishCode,");
            builder.Append(" @AccomplishOrder,");
            builder.Append(" @LocalAccomplishName,");
            builder.Append(" @DefaultSetting)");

            // The Transaction is passed along so the inserts can join the caller's transaction.
            // The int in the Task is whatever DaoExtension.ExecuteAsync reports for the whole
            // list.
            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }

        /// <summary>
        ///     全件取得
        /// </summary>
        /// <returns>エンティティ</returns>
        public IEnumerable<SiteClosingCorrectionKindDBEntity> SelectKinds()
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" SiteClosingSection,");
            builder.Append(" CorrectionKindSequence,");
            builder.Append(" CorrectionKindName");
            builder.Append(" FROM M_SiteClosingCorrectionKinds");
            // The kinds inside each section come back in CorrectionKindSequence order. For
            // example, stored (section, sequence) rows (2,1), (1,2), (1,1) are returned as (1,1),
            // (1,2), (2,1).
            builder.Append(" ORDER BY SiteClosingSection,CorrectionKindSequence");

            return Connection.Query<SiteClosingCorrectionKindDBEntity>(builder.ToString());
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="cancellationToken">キャンセル情報</param>
        /// <returns>SQLから返却された値</returns>
        public Task<int> InsertSiteClosingCorrectionKind(IList<SiteClosingCorrectionKindDBEntity> entities,
            CancellationToken cancellationToken)
        {
            // These three columns are the same ones SelectKinds reads, so a row inserted here
            // reads back with nothing lost.
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_SiteClosingCorrectionKinds( ");
            builder.Append(" SiteClosingSection,");
            builder.Append(" CorrectionKindSequence,");
            builder.Append(" CorrectionKindName)");
            builder.Append(" VALUES (");
            builder.Append(" @SiteClosingSection,");
            builder.Append(" @CorrectionKindSequence,");
            builder.Append(" @CorrectionKindName)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }

        /// <summary>
        ///     全件取得
        /// </summary>
        /// <returns>エンティティ</returns>
        public IEnumerable<SiteClosingCorrectionRateDBEntity> SelectRates()
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" SiteClosingSection,");
            builder.Append(" AccomplishCode,");
            builder.Append(" CorrectionKindSequence,");
            builder.Append(" CorrectionRate");
            // Unlike the other readers, this one has no ORDER BY, so the row order is whatever
            // SQLite produces. Callers should match rates on SiteClosingSection, AccomplishCode
            // and CorrectionKindSequence, not on position in the sequence.
            builder.Append(" FROM M_SiteClosingCorrectionRates");

            return Connection.Query<SiteClosingCorrectionRateDBEntity>(builder.ToString());
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="cancellationToken">キャンセル情報</param>
        /// <returns>SQLから返却された値</returns>
        public Task<int> InsertSiteClosingCorrectionRate(IList<SiteClosingCorrectionRateDBEntity> entities,
            CancellationToken cancellationToken)
        {
            // Each rate row is keyed on the same three columns that SelectRates returns. Any rows
            // that repeat those three values are all inserted as they are.
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_SiteClosingCorrectionRates( ");
            builder.Append(" SiteClosingSection,");
            builder.Append(" AccomplishCode,");
            builder.Append(" CorrectionKindSequence,");
            builder.Append(" CorrectionRate)");
            builder.Append(" VALUES ( ");
            builder.Append(" @SiteClosingSection,");
            builder.Append(" @AccomplishCode,");
            builder.Append(" @CorrectionKindSequence,");
            builder.Append(" @CorrectionRate)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }

        /// <summary>
        ///     全件取得
        /// </summary>
        /// <returns>エンティティ</returns>
        public IEnumerable<SiteClosingBasicUnitPriceCorrectionDBEntity> SelectBasicUnitPrices()
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" SiteClosingSection,");
            builder.Append(" CorrectionKindSequence,");
            builder.Append(" TargetBasicUnitPriceType,");
            builder.Append(" CorrectionDisplayName,");
            builder.Append(" CorrectionIconFileName,");
            builder.Append(" CorrectionTarget,");
            builder.Append(" UnitPriceRoundFormula");
            builder.Append(" FROM M_SiteClosingBasicUnitPriceCorrections");
            // The sort is on the same pair as SelectKinds, so a caller can walk the two sequences
            // side by side, matching rows by section and kind.
            builder.Append(" ORDER BY SiteClosingSection,CorrectionKindSequence");

            return Connection.Query<SiteClosingBasicUnitPriceCorrectionDBEntity>(builder.ToString());
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="cancellationToken">キャンセル情報</param>
        /// <returns>SQLから返却された値</returns>
        public Task<int> InsertSiteClosingBasicUnitPriceCorrection(
            IList<SiteClosingBasicUnitPriceCorrectionDBEntity> entities, CancellationToken cancellationToken)
        {
            // Seven columns go in, matched to seven parameters. A new entity field has to be added
            // to both lists here, and to the SELECT in SelectBasicUnitPrices, before it is saved
            // and read back.
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_SiteClosingBasicUnitPriceCorrections( ");
            builder.Append(" SiteClosingSection,");
            builder.Append(" CorrectionKindSequence,");
            builder.Append(" TargetBasicUnitPriceType,");
            builder.Append(" CorrectionDisplayName,");
            builder.Append(" CorrectionIconFileName,");
            builder.Append(" CorrectionTarget,");
            builder.Append(" UnitPriceRoundFormula)");
            builder.Append(" VALUES (");
            builder.Append(" @SiteClosingSection,");
            builder.Append(" @CorrectionKindSequence,");
            builder.Append(" @TargetBasicUnitPriceType,");
            builder.Append(" @CorrectionDisplayName,");
            builder.Append(" @CorrectionIconFileName,");
            builder.Append(" @CorrectionTarget,");
            builder.Append(" @UnitPriceRoundFormula)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }

        /// <summary>
        ///     全件取得
        /// </summary>
        /// <returns>エンティティ</returns>
        public IEnumerable<SiteClosingExpenseCorrectionDBEntity> SelectExpenses()
        {
            var builder = new StringBuilder();
            builder.Append("SELECT");
            builder.Append(" SiteClosingSection,");
            builder.Append(" CorrectionKindSequence,");
            builder.Append(" FormulaParameter");
            builder.Append(" FROM M_SiteClosingExpenseCorrections");
            // FormulaParameter is returned as stored. Rows come back in the same section-then-kind
            // order as SelectKinds and SelectBasicUnitPrices.
            builder.Append(" ORDER BY SiteClosingSection,CorrectionKindSequence");

            return Connection.Query<SiteClosingExpenseCorrectionDBEntity>(builder.ToString());
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="cancellationToken">キャンセル情報</param>
        /// <returns>SQLから返却された値</returns>
        public Task<int> InsertSiteClosingExpenseCorrection(IList<SiteClosingExpenseCorrectionDBEntity> entities,
            CancellationToken cancellationToken)
        {
            // The table name is followed straight by the parenthesis, while the other inserts put
            // a space first; SQL accepts both forms.
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_SiteClosingExpenseCorrections(");
            builder.Append(" SiteClosingSection,");
            builder.Append(" CorrectionKindSequence,");
            builder.Append(" FormulaParameter)");
            builder.Append(" VALUES (");
            builder.Append(" @SiteClosingSection,");
            builder.Append(" @CorrectionKindSequence,");
            builder.Append(" @FormulaParameter)");

            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }

        /// <summary>
        ///     登録
        /// </summary>
        /// <param name="entities">エンティティ</param>
        /// <param name="cancellationToken">キャンセル情報</param>
        /// <returns>SQLから返却された値</returns>
        public Task<int> InsertSiteClosingCorrection(IList<SiteClosingCorrectionDBEntity> entities,
            CancellationToken cancellationToken)
        {
            // These five columns are exactly the ones SelectSiteClosingCorrections reads, so the
            // insert and that reader round-trip the same fields.
            var builder = new StringBuilder();
            builder.Append("INSERT INTO M_SiteClosingCorrections( ");
            builder.Append(" SiteClosingSection,");
            builder.Append(" MarketUnitPriceCorrectionDisplayName,");
            builder.Append(" MarketUnitPriceCorrectionIconFileName,");
            builder.Append(" StandardUnitPriceCorrectionDisplayName,");
            builder.Append(" StandardUnitPriceCorrectionIconFileName)");
            builder.Append(" VALUES ( ");
            builder.Append(" @SiteClosingSection,");
            builder.Append(" @MarketUnitPriceCorrectionDisplayName,");
            builder.Append(" @MarketUnitPriceCorrectionIconFileName,");
            builder.Append(" @StandardUnitPriceCorrectionDisplayName,");
            builder.Append(" @StandardUnitPriceCorrectionIconFileName)");
            // The Task comes back unawaited, so the insert may still be running when this method
            // returns. Await it before committing the Transaction or closing the Connection.
            return DaoExtension.ExecuteAsync(Connection, builder.ToString(), entities, Transaction, cancellationToken);
        }
    }
}
