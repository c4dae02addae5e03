/*
 * Reads, inserts and deletes rows of M_MachineOperationUnitPriceTableConstitutionAggregates. Each
 * row ties a machine operation code and a ConstitutionAggregateSequence to a ConstitutionSequence,
 * along with an Enabled flag and the update user and timestamp. SQL is assembled in a
 * StringBuilder, its values are bound by name from anonymous objects, and Dapper runs it on the
 * connection kept by BaseDao. Select works across a whole year, month, revision and category pair,
 * while Delete also requires a machine operation code. A single Delete therefore clears only one
 * operation's share of what Select returns.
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
    public class MachineOperationUnitPriceTableConstitutionAggregateDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao; opening and closing it is left to whoever supplied it.
        /// </summary>
        public MachineOperationUnitPriceTableConstitutionAggregateDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Select マスタ：機械設備作業単価表構成集計 検索条件でマスタ：機械設備作業単価表構成集計を検索
        /// </summary>
        /// <param name="machineOperationYear">機械設備作業年</param>
        /// <param name="machineOperationMonth">機械設備作業月</param>
        /// <param name="machineOperationRevision">機械設備作業改訂</param>
        /// <param name="machineOperationOrdererCategoryCode">機械設備作業発注区分コード</param>
        /// <param name="machineOperationStandardCategoryCode">機械設備作業規格区分コード</param>
        /// <returns>マスタ：機械設備作業単価表構成集計 取得エンティティリスト</returns>
        public List<MachineOperationUnitPriceTableConstitutionAggregateDBEntity> Select(
            string machineOperationYear
            , string machineOperationMonth
            , Int16 machineOperationRevision
            , string machineOperationOrdererCategoryCode
            , string machineOperationStandardCategoryCode)
        {
            // No Enabled condition is applied, so disabled rows are returned alongside enabled
            // ones and any filtering on that flag is up to the caller.
            StringBuilder sql = new StringBuilder();
            sql.Append("SELECT");
            // The aliases equal the MachineOperationUnitPriceTableConstitutionAggregateDBEntity
            // property names, which is how Dapper fills the entity; a column whose alias matches
            // no property is silently dropped.
            sql.Append(" MYUPTCA.MachineOperationYear AS MachineOperationYear,");
            sql.Append(" MYUPTCA.MachineOperationMonth AS MachineOperationMonth,");
            sql.Append(" MYUPTCA.MachineOperationRevision AS MachineOperationRevision,");
            sql.Append(" MYUPTCA.MachineOperationOrdererCategoryCode AS MachineOperationOrdererCategoryCode,");
            sql.Append(" MYUPTCA.MachineOperationStandardCategoryCode AS MachineOperationStandardCategoryCode,");
            sql.Append(" MYUPTCA.MachineOperationCode AS MachineOperationCode,");
            // Both ConstitutionAggregateSequence and ConstitutionSequence are read as stored.
            // Nothing here checks that the ConstitutionSequence exists among the constitution
            // rows.
            sql.Append(" MYUPTCA.ConstitutionAggregateSequence AS ConstitutionAggregateSequence,");
            sql.Append(" MYUPTCA.ConstitutionSequence AS ConstitutionSequence,");
            sql.Append(" MYUPTCA.Enabled AS Enabled,");
            sql.Append(" MYUPTCA.UpdateUserCode AS UpdateUserCode,");
            sql.Append(" MYUPTCA.UpdateTimestamp AS UpdateTimestamp");
            sql.Append(" FROM M_MachineOperationUnitPriceTableConstitutionAggregates MYUPTCA");
            // All conditions are equalities joined by AND, so a null argument matches no row and
            // produces an empty list.
            sql.Append(" WHERE MYUPTCA.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sql.Append(" AND MYUPTCA.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            // The revision is an Int16 parameter, so values outside -32768 to 32767 cannot be
            // passed.
            sql.Append(" AND MYUPTCA.MachineOperationRevision = @MachineOperationRevision");
            sql.Append(" AND MYUPTCA.MachineOperationMonth = @MachineOperationMonth");
            sql.Append(" AND MYUPTCA.MachineOperationYear = @MachineOperationYear");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // No matching rows give an empty list. Since the SQL lacks ORDER BY, rows are not
            // guaranteed to come back in sequence order.
            return Connection.Query<MachineOperationUnitPriceTableConstitutionAggregateDBEntity>(sql.ToString(), param).ToList();
        }

        /// <summary>
        /// Insert マスタ：機械設備作業単価表構成集計 登録
        /// </summary>
        /// <param name="entity">エンティティ</param>
        /// <returns>影響行数</returns>
        public int Insert(MachineOperationUnitPriceTableConstitutionAggregateDBEntity entity)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("INSERT INTO M_MachineOperationUnitPriceTableConstitutionAggregates");
            // The eleven values have no column list and are placed by position, so their order
            // must match the table's columns one for one.
            sql.Append(" VALUES ");
            sql.Append("(@MachineOperationYear,");
            sql.Append(" @MachineOperationMonth,");
            sql.Append(" @MachineOperationRevision,");
            sql.Append(" @MachineOperationOrdererCategoryCode,");
            sql.Append(" @MachineOperationStandardCategoryCode,");
            sql.Append(" @MachineOperationCode,");
            sql.Append(" @ConstitutionAggregateSequence,");
            sql.Append(" @ConstitutionSequence,");
            sql.Append(" @Enabled,");
            // UpdateUserCode and UpdateTimestamp are written exactly as the entity holds them. The
            // statement takes no clock or user from the database, so whatever the caller set, or
            // left at its default, is what is stored.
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
                ConstitutionAggregateSequence = entity.ConstitutionAggregateSequence,
                ConstitutionSequence = entity.ConstitutionSequence,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Execute reports the number of inserted rows, 1 on success. A row the database
            // refuses raises an exception from the driver.
            return Connection.Execute(sql.ToString(), param);
        }

        /// <summary>
        /// Delete マスタ：機械設備作業単価表構成集計 削除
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
            // The extra MachineOperationCode condition limits removal to one operation, but it
            // removes that operation's rows across every aggregate and constitution sequence. For
            // example, an operation with three aggregate rows loses all three and the call returns
            // 3.
            sql.Append("DELETE FROM M_MachineOperationUnitPriceTableConstitutionAggregates");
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

            // The count is 0 when nothing matched the six keys.
            return Connection.Execute(sql.ToString(), param);
        }
    }
}
