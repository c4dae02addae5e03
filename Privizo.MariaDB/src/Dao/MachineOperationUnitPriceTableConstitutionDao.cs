/*
 * Reads, inserts, copies and deletes rows of M_MachineOperationUnitPriceTableConstitutions, the
 * line items of a machine operation's unit price table. Each line holds a name, standard, unit,
 * quantity, summary, reference type and several formula columns. SQL is built in a StringBuilder,
 * its values are bound by name from anonymous objects, and Dapper runs it on BaseDao's connection.
 * The two insert paths differ only in DisplayOrder. Insert computes it in the database so the new
 * line is appended after the last existing one, while CopyInsert stores the entity's own value so
 * copied lines keep their order.
 */
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Dapper;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;

namespace Privizo.MariaDB.Dao
{
    public class MachineOperationUnitPriceTableConstitutionDao : BaseDao
    {
        /// <summary>
        /// The connection goes to BaseDao and is used through its Connection property; this class
        /// does not manage its lifetime.
        /// </summary>
        public MachineOperationUnitPriceTableConstitutionDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Select マスタ：機械設備作業単価表構成 検索条件でマスタ：機械設備作業単価表構成を検索
        /// </summary>
        /// <param name="machineOperationYear">機械設備作業年</param>
        /// <param name="machineOperationMonth">機械設備作業月</param>
        /// <param name="machineOperationRevision">機械設備作業改訂</param>
        /// <param name="machineOperationOrdererCategoryCode">機械設備作業発注区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">機械設備作業規格区分コード</param>
        /// <returns>マスタ：機械設備作業単価表構成 取得エンティティリスト</returns>
        public List<MachineOperationUnitPriceTableConstitutionDBEntity> Select(
            string machineOperationYear
            , string machineOperationMonth
            , Int16 machineOperationRevision
            , string machineOperationOrdererCategoryCode
            , string machineOperationStandardCategoryCode)
        {
            // The query filters neither on MachineOperationCode nor on Enabled. One call therefore
            // returns every line, enabled or not, for all operation codes of the period, revision
            // and category pair.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            // Each alias equals a MachineOperationUnitPriceTableConstitutionDBEntity property
            // name, which Dapper relies on to fill the entity. A mistyped alias leaves that
            // property at its default with no error.
            sql.Append(" MYUPTC.MachineOperationYear AS MachineOperationYear,");
            sql.Append(" MYUPTC.MachineOperationMonth AS MachineOperationMonth,");
            sql.Append(" MYUPTC.MachineOperationRevision AS MachineOperationRevision,");
            sql.Append(" MYUPTC.MachineOperationOrdererCategoryCode AS MachineOperationOrdererCategoryCode,");
            sql.Append(" MYUPTC.MachineOperationStandardCategoryCode AS MachineOperationStandardCategoryCode,");
            sql.Append(" MYUPTC.MachineOperationCode AS MachineOperationCode,");
            sql.Append(" MYUPTC.ConstitutionSequence AS ConstitutionSequence,");
            sql.Append(" MYUPTC.ConstitutionName AS ConstitutionName,");
            sql.Append(" MYUPTC.ConstitutionStandardName AS ConstitutionStandardName,");
            sql.Append(" MYUPTC.Unit AS Unit,");
            sql.Append(" MYUPTC.Quantity AS Quantity,");
            sql.Append(" MYUPTC.Summary AS Summary,");
            // ReferenceType and the formula columns are returned as stored text; no formula is
            // evaluated or checked anywhere in this class.
            sql.Append(" MYUPTC.ReferenceType AS ReferenceType,");
            sql.Append(" MYUPTC.ReferenceCodeFormula AS ReferenceCodeFormula,");
            sql.Append(" MYUPTC.ConstitutionNameFormula AS ConstitutionNameFormula,");
            sql.Append(" MYUPTC.ConstitutionStandardNameFormula AS ConstitutionStandardNameFormula,");
            sql.Append(" MYUPTC.UnitFormula AS UnitFormula,");
            sql.Append(" MYUPTC.HiddenFormula AS HiddenFormula,");
            // DisplayOrder is returned, but the query has no ORDER BY, so callers that need lines
            // in display order must sort on this property themselves.
            sql.Append(" MYUPTC.DisplayOrder AS DisplayOrder,");
            sql.Append(" MYUPTC.Enabled AS Enabled,");
            sql.Append(" MYUPTC.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MYUPTC.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationUnitPriceTableConstitutions MYUPTC");
            // Conditions are AND-joined equalities, so a null argument compares as NULL and the
            // result is an empty list.
            sql.Append(" WHERE MYUPTC.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MYUPTC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            // The revision is typed Int16, which limits it to -32768 through 32767.
            sql.Append(" AND MYUPTC.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MYUPTC.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MYUPTC.MachineOperationYear = @MachineOperationYear");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // An empty match returns an empty list rather than null.
            return Connection.Query<MachineOperationUnitPriceTableConstitutionDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// Insert マスタ：機械設備作業単価表構成 登録
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>影響行数</returns>
        public int Insert(MachineOperationUnitPriceTableConstitutionDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutions");
            // The 22 values are bound by position with no column list. DisplayOrder is the
            // nineteenth, so the order here must mirror the table's columns exactly.
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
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

            // The nineteenth value is not a placeholder but a scalar subquery, which lets the
            // database pick the display order at insert time.
            sql.Append(" (SELECT");
            // For example, if lines under the same key already have DisplayOrder 1, 2 and 5, MAX
            // is 5 and the new line gets 6. With no lines, MAX is NULL, NULL + 1 stays NULL, and
            // COALESCE falls back to 1. Gaps are never refilled: after deleting order 3, the next
            // insert still gets 6.
            sql.Append(" COALESCE(MAX(MMOUPTC.DisplayOrder) + 1, 1) AS DisplayOrder");
            sql.Append(" FROM M_MachineOperationUnitPriceTableConstitutions MMOUPTC");
            // The subquery matches all six keys, including MachineOperationCode, so each operation
            // code keeps its own numbering. It reuses the same placeholders as the outer VALUES
            // list, so it always reads the key of the line being inserted.
            sql.Append(" WHERE MMOUPTC.MachineOperationCode = @MachineOperationCode");
            sql.Append(" AND MMOUPTC.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MMOUPTC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MMOUPTC.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOUPTC.MachineOperationMonth = @MachineOperationMonth");
            // The closing parenthesis ends the subquery and the comma that follows makes its
            // result one value in the VALUES list, keeping the positional count at 22.
            sql.Append(" AND MMOUPTC.MachineOperationYear = @MachineOperationYear),");

            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                ConstitutionName = entity.ConstitutionName,
                ConstitutionStandardName = entity.ConstitutionStandardName,
                Unit = entity.Unit,
                Quantity = entity.Quantity,
                Summary = entity.Summary,
                ReferenceType = entity.ReferenceType,
                ReferenceCodeFormula = entity.ReferenceCodeFormula,
                ConstitutionNameFormula = entity.ConstitutionNameFormula,
                ConstitutionStandardNameFormula = entity.ConstitutionStandardNameFormula,
                UnitFormula = entity.UnitFormula,
                HiddenFormula = entity.HiddenFormula,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the number of inserted rows, 1 on success. A row the database refuses
            // surfaces as an exception from the driver.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Insert マスタ：機械設備作業単価表構成 コピー登録
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>影響行数</returns>
        public int CopyInsert(MachineOperationUnitPriceTableConstitutionDBEntity entity)
        {
            // Identical to Insert except for DisplayOrder. The value is taken from the entity and
            // not checked against existing lines, so the caller alone decides whether orders
            // collide or leave gaps.
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutions");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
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

            // Binding DisplayOrder directly keeps a copied line at the same position it had in its
            // source. For example, source lines ordered 1, 3 and 4 are stored as 1, 3 and 4, not
            // renumbered.
            sql.Append(" @DisplayOrder,");

            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                MachineOperationCode = entity.MachineOperationCode,
                ConstitutionSequence = entity.ConstitutionSequence,
                ConstitutionName = entity.ConstitutionName,
                ConstitutionStandardName = entity.ConstitutionStandardName,
                Unit = entity.Unit,
                Quantity = entity.Quantity,
                Summary = entity.Summary,
                ReferenceType = entity.ReferenceType,
                ReferenceCodeFormula = entity.ReferenceCodeFormula,
                ConstitutionNameFormula = entity.ConstitutionNameFormula,
                ConstitutionStandardNameFormula = entity.ConstitutionStandardNameFormula,
                UnitFormula = entity.UnitFormula,
                HiddenFormula = entity.HiddenFormula,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the inserted row count, 1 when the copy is stored.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Delete マスタ：機械設備作業単価表構成 削除
        /// </summary>
        /// <param name="machineOperationYear">機械設備作業年</param>
        /// <param name="machineOperationMonth">機械設備作業月</param>
        /// <param name="machineOperationRevision">機械設備作業改訂</param>
        /// <param name="machineOperationOrdererCategoryCode">機械設備作業発注区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">機械設備作業規格区分コード</param>
        /// <param name="machineOperationCode">機械設備作業コード</param>
        /// <returns>影響行数</returns>
        public int Delete(
            string machineOperationYear
            , string machineOperationMonth
            , Int16 machineOperationRevision
            , string machineOperationOrdererCategoryCode
            , string machineOperationStandardCategoryCode
            , string machineOperationCode)
        {
            StringBuilder sql = new StringBuilder();
            // Removes every line of one operation code under the given key, whatever its
            // ConstitutionSequence. Rows in M_MachineOperationUnitPriceTableConstitutionAggregates
            // are left untouched; MachineOperationUnitPriceTableConstitutionAggregateDao has its
            // own Delete for them.
            sql.Append("DELETE FROM M_MachineOperationUnitPriceTableConstitutions");
            // Once an operation's lines are gone, the MAX subquery in Insert finds nothing for
            // that key, so the next inserted line starts again at DisplayOrder 1.
            sql.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            sql.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationYear = @MachineOperationYear");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                MachineOperationCode = machineOperationCode
            };

            // The return is the number of lines removed, 0 when the key matched nothing.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
