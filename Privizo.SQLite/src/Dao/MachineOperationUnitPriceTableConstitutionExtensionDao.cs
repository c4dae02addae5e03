/*
 * Reads the full unit-price breakdown of one machine operation: each constitution row joined with
 * its quantity, unit price, price and rate settings, which the insert DAOs store in separate
 * tables. The four setting tables are joined on machine operation code and constitution sequence.
 * Their like-named columns (InputType, Formula, RoundFormula) are renamed with a prefix, so each
 * lands on its own property of the extension entity.
 */
using Dapper;
using Privizo.SQLite.DBEntities;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace Privizo.SQLite.Dao
{
    public class MachineOperationUnitPriceTableConstitutionExtensionDao : Bases.BaseDao
    {
        public MachineOperationUnitPriceTableConstitutionExtensionDao(SQLiteConnection connection) :
            base(connection)
        { }

        /// <summary>
        /// Rows come back for one machine operation code, and an unknown code yields an empty
        /// sequence. The query only reads, and this class has no constructor that takes a
        /// transaction.
        /// </summary>
        public IEnumerable<MachineOperationUnitPriceTableConstitutionExtensionDBEntity> SelectList(string machineOperationCode)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append("    MMOUPTC.MachineOperationCode                    AS    MachineOperationCode,");
            sql.Append("    MMOUPTC.ConstitutionSequence                    AS    ConstitutionSequence,");
            sql.Append("    MMOUPTC.ConstitutionName                        AS    ConstitutionName,");
            sql.Append("    MMOUPTC.ConstitutionStandardName                AS    ConstitutionStandardName,");
            sql.Append("    MMOUPTC.Unit                                    AS    Unit,");
            sql.Append("    MMOUPTC.Quantity                                AS    Quantity,");
            sql.Append("    MMOUPTC.Summary                                 AS    Summary,");
            sql.Append("    MMOUPTC.ReferenceType                           AS    ReferenceType,");
            sql.Append("    MMOUPTC.ReferenceCodeFormula                    AS    ReferenceCodeFormula,");
            sql.Append("    MMOUPTC.ConstitutionNameFormula                 AS    ConstitutionNameFormula,");
            sql.Append("    MMOUPTC.ConstitutionStandardNameFormula         AS    ConstitutionStandardNameFormula,");
            sql.Append("    MMOUPTC.UnitFormula                             AS    UnitFormula,");
            sql.Append("    MMOUPTC.HiddenFormula                           AS    HiddenFormula,");
            sql.Append("    MMOUPTC.DisplayOrder                            AS    DisplayOrder,");
            // Quantity is the only setting table with a RoundSettingKind column. The unit price,
            // price and rate groups carry just an input type, a formula and a round formula.
            sql.Append("    MMOUPTCQ.InputType                              AS    QuantityInputType,");
            sql.Append("    MMOUPTCQ.Formula                                AS    QuantityFormula,");
            sql.Append("    MMOUPTCQ.RoundSettingKind                       AS    QuantityRoundSettingKind,");
            sql.Append("    MMOUPTCQ.RoundFormula                           AS    QuantityRoundFormula,");
            sql.Append("    MMOUPTCUP.InputType                             AS    UnitPriceInputType,");
            sql.Append("    MMOUPTCUP.Formula                               AS    UnitPriceFormula,");
            sql.Append("    MMOUPTCUP.RoundFormula                          AS    UnitPriceRoundFormula,");
            sql.Append("    MMOUPTCP.InputType                              AS    PriceInputType,");
            sql.Append("    MMOUPTCP.Formula                                AS    PriceFormula,");
            sql.Append("    MMOUPTCP.RoundFormula                           AS    PriceRoundFormula,");
            sql.Append("    MMOUPTCR.InputType                              AS    RateInputType,");
            sql.Append("    MMOUPTCR.Formula                                AS    RateFormula,");
            sql.Append("    MMOUPTCR.RoundFormula                           AS    RateRoundFormula");
            sql.Append(" FROM M_MachineOperationUnitPriceTableConstitutions MMOUPTC");
            // LEFT OUTER JOIN keeps a constitution even when a setting table has no matching row,
            // and those columns then come back null. For example, a constitution with quantity
            // settings but no rate row gets null RateInputType, RateFormula and RateRoundFormula.
            sql.Append(" LEFT OUTER JOIN M_MachineOperationUnitPriceTableConstitutionQuantities MMOUPTCQ");
            // Both key columns are needed, because matching on the code alone would pair every
            // constitution with every setting row of that operation.
            sql.Append(" ON      MMOUPTCQ.MachineOperationCode   = MMOUPTC.MachineOperationCode");
            sql.Append(" AND     MMOUPTCQ.ConstitutionSequence   = MMOUPTC.ConstitutionSequence");
            sql.Append(" LEFT OUTER JOIN M_MachineOperationUnitPriceTableConstitutionUnitPrices MMOUPTCUP");
            sql.Append(" ON      MMOUPTCUP.MachineOperationCode  = MMOUPTC.MachineOperationCode");
            sql.Append(" AND     MMOUPTCUP.ConstitutionSequence  = MMOUPTC.ConstitutionSequence");
            sql.Append(" LEFT OUTER JOIN M_MachineOperationUnitPriceTableConstitutionPrices MMOUPTCP");
            sql.Append(" ON      MMOUPTCP.MachineOperationCode   = MMOUPTC.MachineOperationCode");
            sql.Append(" AND     MMOUPTCP.ConstitutionSequence   = MMOUPTC.ConstitutionSequence");
            // If any setting table held two rows for the same code and sequence, that constitution
            // would appear twice in the result.
            sql.Append(" LEFT OUTER JOIN M_MachineOperationUnitPriceTableConstitutionRates MMOUPTCR");
            sql.Append(" ON      MMOUPTCR.MachineOperationCode   = MMOUPTC.MachineOperationCode");
            sql.Append(" AND     MMOUPTCR.ConstitutionSequence   = MMOUPTC.ConstitutionSequence");
            sql.Append(" WHERE   MMOUPTC.MachineOperationCode    = @MachineOperationCode");
            // Only the constitution's DisplayOrder decides the order, so rows with equal
            // DisplayOrder have no fixed order between them.
            sql.Append(" ORDER BY MMOUPTC.DisplayOrder");

            var param = new
            {
                MachineOperationCode = machineOperationCode
            };

            return Connection.Query<MachineOperationUnitPriceTableConstitutionExtensionDBEntity>(sql.ToString(), param);
        }
    }
}
