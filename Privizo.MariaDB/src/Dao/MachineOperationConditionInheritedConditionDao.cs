/*
 * Reads, adds and removes rows of M_MachineOperationConditionInheritedConditions, where each row
 * ties a ConditionCode and ConditionItemCode of one machine operation to an inherited price table
 * type and code and an inherited condition and item code. Select returns all rows under the
 * five-part year, month, revision, orderer category and standard category key, Delete removes all
 * rows of one MachineOperationCode within that key, and Insert adds one row. Each method builds
 * its SQL with @ placeholders and runs it via Dapper on the Connection supplied to BaseDao.
 */
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Text;
using System.Collections.Generic;
using Dapper;
using System.Linq;

namespace Privizo.MariaDB.Dao

{
    /// <summary>
    /// 機種工種工事条件引継条件Dao
    /// </summary>
    public class MachineOperationConditionInheritedConditionDao
          : BaseDao
    {
        /// <summary>
        /// DB接続を渡して初期化
        /// </summary>
        /// <param name="connection">接続(接続、トランザクション情報を含む)</param>
        public MachineOperationConditionInheritedConditionDao(MySqlConnection connection)
            : base(connection)
        {
        }

        /// <summary>
        /// 機種工種工事条件引継条件取得
        /// </summary>
        /// <param name="machineOperationYear"></param>
        /// <param name="machineOperationMonth"></param>
        /// <param name="machineOperationRevision"></param>
        /// <param name="machineOperationOrdererCategoryCode"></param>
        /// <param name="machineOperationStandardCategoryCode"></param>
        /// <returns></returns>
        public List<MachineOperationConditionInheritedConditionDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode
        )
        {
            // Columns are aliased to their own names so Dapper can map each onto the entity
            // property of that name; InheritedPriceTableType is read before
            // InheritedPriceTableCode, matching the order Insert writes them.
            var sql = new StringBuilder();

            sql.Append("SELECT");
            sql.Append(" MMOCIC.MachineOperationYear AS MachineOperationYear,");
            sql.Append(" MMOCIC.MachineOperationMonth AS MachineOperationMonth,");
            sql.Append(" MMOCIC.MachineOperationRevision AS MachineOperationRevision,");
            sql.Append(" MMOCIC.MachineOperationOrdererCategoryCode AS MachineOperationOrdererCategoryCode,");
            sql.Append(" MMOCIC.MachineOperationStandardCategoryCode AS MachineOperationStandardCategoryCode,");
            sql.Append(" MMOCIC.MachineOperationCode AS MachineOperationCode,");
            sql.Append(" MMOCIC.ConditionCode AS ConditionCode,");
            sql.Append(" MMOCIC.ConditionItemCode AS ConditionItemCode,");
            sql.Append(" MMOCIC.InheritedPriceTableType AS InheritedPriceTableType,");
            sql.Append(" MMOCIC.InheritedPriceTableCode AS InheritedPriceTableCode,");
            sql.Append(" MMOCIC.InheritedConditionCode AS InheritedConditionCode,");
            sql.Append(" MMOCIC.InheritedConditionItemCode AS InheritedConditionItemCode,");
            sql.Append(" MMOCIC.Enabled AS Enabled,");
            sql.Append(" MMOCIC.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MMOCIC.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationConditionInheritedConditions MMOCIC");
            // The five key conditions are ANDed by equality; with no ORDER BY the row order is
            // whatever the database returns, and a null argument or an unmatched key gives an
            // empty list.
            sql.Append(" WHERE MMOCIC.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MMOCIC.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MMOCIC.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MMOCIC.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MMOCIC.MachineOperationYear = @MachineOperationYear");

            // Member names must equal the @ placeholder names, because Dapper binds by name.
            var parameters = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            return Connection.Query<MachineOperationConditionInheritedConditionDBEntity>(sql.ToString(), parameters).ToList();
        }

        /// <summary>
        /// Inserts one row and returns the affected count from Execute, 1 on success; the entity
        /// supplies every column, including Enabled, UpdateUserCode and UpdateTimestamp, and this
        /// method fills in no value itself.
        /// </summary>
        public int Insert(MachineOperationConditionInheritedConditionDBEntity entity)
        {
            var sql = new StringBuilder();

            // The fifteen values are positional with no column list, so they must follow the
            // table's column order; reordering or adding a table column requires the list here to
            // change with it.
            sql.Append("INSERT INTO M_MachineOperationConditionInheritedConditions");
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConditionCode,");
            sql.Append(" @ConditionItemCode,");
            sql.Append(" @InheritedPriceTableType,");
            sql.Append(" @InheritedPriceTableCode,");
            sql.Append(" @InheritedConditionCode,");
            sql.Append(" @InheritedConditionItemCode,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");

            var parameters = new
            {
                entity.MachineOperationYear,
                entity.MachineOperationMonth,
                entity.MachineOperationRevision,
                entity.MachineOperationOrdererCategoryCode,
                entity.MachineOperationStandardCategoryCode,
                entity.MachineOperationCode,
                entity.ConditionCode,
                entity.ConditionItemCode,
                entity.InheritedPriceTableType,
                entity.InheritedPriceTableCode,
                entity.InheritedConditionCode,
                entity.InheritedConditionItemCode,
                entity.Enabled,
                entity.UpdateUserCode,
                entity.UpdateTimestamp
            };

            // A rejected row, such as one clashing with an existing key, surfaces as an exception
            // from the driver rather than as a return of 0.
            return Connection.Execute(sql.ToString(), parameters);
        }

        /// <summary>
        /// Removes every inherited-condition row of one MachineOperationCode within the five-part
        /// key and returns how many were removed, 0 when none matched; individual ConditionCode
        /// rows cannot be targeted.
        /// </summary>
        public int Delete(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode,
            string machineOperationCode
        )
        {
            var sql = new StringBuilder();

            sql.Append("DELETE FROM M_MachineOperationConditionInheritedConditions");
            // MachineOperationCode is tested first here, but because all conditions are ANDed, the
            // order of the terms does not affect which rows match.
            sql.Append(" WHERE MachineOperationCode = @MachineOperationCode");
            sql.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sql.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MachineOperationYear = @MachineOperationYear");

            var parameters = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                MachineOperationCode = machineOperationCode
            };

            return Connection.Execute(sql.ToString(), parameters);
        }
    }
}
