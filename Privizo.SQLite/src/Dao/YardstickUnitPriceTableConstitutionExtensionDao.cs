/*
 * Reads a yardstick's breakdown rows together with their quantity, unit price, price and rate
 * settings in a single query. M_YardstickUnitPriceTableConstitutions is the driving table. The
 * four setting tables filled by the Quantity, UnitPrice, Price and Rate DAOs are left-joined on
 * the pair of yardstick code and constitution sequence. The result is one flat
 * YardstickUnitPriceTableConstitutionExtensionDBEntity per row. The DAO only reads and accepts no
 * transaction.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    /// <summary>
    /// 基準書単価表補助のデータアクセス。
    /// </summary>
    public class YardstickUnitPriceTableConstitutionExtensionDao : BaseDao
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="connection">SQLiteコネクションオブジェクト。</param>
        public YardstickUnitPriceTableConstitutionExtensionDao(SQLiteConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// 基準書単価表補助を取得する。
        /// </summary>
        /// <param name="yardstickCode">基準書コード。</param>
        public IEnumerable<YardstickUnitPriceTableConstitutionExtensionDBEntity> SelectList(string yardstickCode)
        {
            // The first fourteen columns are the breakdown table's own columns, in the same order
            // as the insert in YardstickUnitPriceTableConstitutionDao.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" MYUPTC.YardstickCode AS YardstickCode,");
            sql.Append(" MYUPTC.ConstitutionSequence AS ConstitutionSequence,");
            sql.Append(" MYUPTC.ConstitutionName AS ConstitutionName,");
            sql.Append(" MYUPTC.ConstitutionStandardName AS ConstitutionStandardName,");
            sql.Append(" MYUPTC.Unit AS Unit,");
            sql.Append(" MYUPTC.Quantity AS Quantity,");
            sql.Append(" MYUPTC.Summary AS Summary,");
            sql.Append(" MYUPTC.ReferenceType AS ReferenceType,");
            sql.Append(" MYUPTC.ReferenceCodeFormula AS ReferenceCodeFormula,");
            sql.Append(" MYUPTC.ConstitutionNameFormula AS ConstitutionNameFormula,");
            sql.Append(" MYUPTC.ConstitutionStandardNameFormula AS ConstitutionStandardNameFormula,");
            sql.Append(" MYUPTC.UnitFormula AS UnitFormula,");
            sql.Append(" MYUPTC.HiddenFormula AS HiddenFormula,");
            sql.Append(" MYUPTC.DisplayOrder AS DisplayOrder,");
            // All four setting tables use the column names InputType, Formula and RoundFormula.
            // Each is aliased with a Quantity, UnitPrice, Price or Rate prefix so that it lands on
            // its own entity property instead of colliding by name.
            sql.Append(" MYUPTCQ.InputType AS QuantityInputType,");
            sql.Append(" MYUPTCQ.Formula AS QuantityFormula,");
            sql.Append(" MYUPTCQ.RoundFormula AS QuantityRoundFormula,");
            sql.Append(" MYUPTCUP.InputType AS UnitPriceInputType,");
            sql.Append(" MYUPTCUP.Formula AS UnitPriceFormula,");
            sql.Append(" MYUPTCUP.RoundFormula AS UnitPriceRoundFormula,");
            sql.Append(" MYUPTCP.InputType AS PriceInputType,");
            sql.Append(" MYUPTCP.Formula AS PriceFormula,");
            sql.Append(" MYUPTCP.RoundFormula AS PriceRoundFormula,");
            sql.Append(" MYUPTCR.InputType AS RateInputType,");
            sql.Append(" MYUPTCR.Formula AS RateFormula,");
            sql.Append(" MYUPTCR.RoundFormula AS RateRoundFormula");
            sql.Append(" FROM M_YardstickUnitPriceTableConstitutions MYUPTC");
            // LEFT OUTER JOIN keeps a breakdown row even when a setting table has no matching row,
            // and that setting's three columns then come back null. For example, a row with only a
            // quantity setting returns null in all UnitPrice, Price and Rate columns. A setting
            // table holding two rows for one key would repeat the breakdown row.
            sql.Append(" LEFT OUTER JOIN M_YardstickUnitPriceTableConstitutionQuantities MYUPTCQ");
            sql.Append(" ON MYUPTCQ.YardstickCode = MYUPTC.YardstickCode");
            sql.Append(" AND MYUPTCQ.ConstitutionSequence = MYUPTC.ConstitutionSequence");
            sql.Append(" LEFT OUTER JOIN M_YardstickUnitPriceTableConstitutionUnitPrices MYUPTCUP");
            sql.Append(" ON MYUPTCUP.YardstickCode = MYUPTC.YardstickCode");
            sql.Append(" AND MYUPTCUP.ConstitutionSequence = MYUPTC.ConstitutionSequence");
            sql.Append(" LEFT OUTER JOIN M_YardstickUnitPriceTableConstitutionPrices MYUPTCP");
            sql.Append(" ON MYUPTCP.YardstickCode = MYUPTC.YardstickCode");
            sql.Append(" AND MYUPTCP.ConstitutionSequence = MYUPTC.ConstitutionSequence");
            sql.Append(" LEFT OUTER JOIN M_YardstickUnitPriceTableConstitutionRates MYUPTCR");
            sql.Append(" ON MYUPTCR.YardstickCode = MYUPTC.YardstickCode");
            sql.Append(" AND MYUPTCR.ConstitutionSequence = MYUPTC.ConstitutionSequence");
            // The filter applies only to the driving table. The sort uses its DisplayOrder, so
            // rows come back in display order rather than sequence order.
            sql.Append(" WHERE MYUPTC.YardstickCode = @YardstickCode");
            sql.Append(" ORDER BY MYUPTC.DisplayOrder");

            var param = new
            {
                YardstickCode = yardstickCode
            };

            return Connection.Query<YardstickUnitPriceTableConstitutionExtensionDBEntity>(sql.ToString(), param);
        }
    }
}
