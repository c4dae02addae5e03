/*
 * Reads, upserts, copies and deletes rows of M_MachineOperationCommonTables. Each row belongs to a
 * group keyed by year, month, revision, orderer category code and standard category code, and
 * CommonTableCode picks a row inside that group. Every method builds fixed SQL in a StringBuilder
 * and runs it through Dapper on the Connection inherited from BaseDao, with values bound by
 * parameter name. InsertOnDuplicateKeyUpdate places a new row at the end of its group's
 * DisplayOrder, while CopyInsert writes the DisplayOrder it is given, so copied rows keep their
 * source order.
 */
using Dapper;
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    /// <summary>
    /// M_機械・装置毎共通表
    /// </summary>
    public class MachineOperationCommonTableDao : BaseDao
    {
        /// <summary>
        /// Only hands the connection to BaseDao, and every query below runs on it; nothing in this
        /// class opens, closes, disposes or puts it in a transaction.
        /// </summary>
        public MachineOperationCommonTableDao(MySqlConnection connection) : base(connection)
        {
        }


        /// <summary>
        /// Returns all rows of one group, matched on all five key values. They come back as a list
        /// sorted by DisplayOrder, and a group with no rows gives an empty list, not null.
        /// </summary>
        public List<MachineOperationCommonTableDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode)
        {
            // The statement text holds only @-placeholders, and the values travel separately in
            // the parameter object below.
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MachineOperationYear,");
            sb.Append(" MachineOperationMonth,");
            sb.Append(" MachineOperationRevision,");
            sb.Append(" MachineOperationOrdererCategoryCode,");
            sb.Append(" MachineOperationStandardCategoryCode,");
            sb.Append(" CommonTableCode,");
            sb.Append(" CommonTableNumber,");
            sb.Append(" CommonTableTitle,");
            sb.Append(" DisplayOrder,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_MachineOperationCommonTables");
            sb.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sb.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sb.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sb.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sb.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            // Sorting by DisplayOrder returns rows in their numbered order. Rows that share a
            // DisplayOrder come back in no defined order relative to each other.
            sb.Append(" ORDER BY DisplayOrder");

            // Each property name must match an @-name in the SQL, because Dapper binds parameters
            // by name. Renaming one side alone leaves that placeholder unbound.
            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // Dapper maps each result column onto the entity property of the same name, and ToList
            // reads all rows before returning.
            return Connection.Query<MachineOperationCommonTableDBEntity>(sb.ToString(), param).ToList();
        }

        /// <summary>
        /// Inserts a new common table row at the end of its group. If the row collides with an
        /// existing key, it instead updates that row's number, title, enabled flag and update stamp
        /// in place. Returns the affected-row count from Execute.
        /// </summary>
        public int InsertOnDuplicateKeyUpdate(MachineOperationCommonTableDBEntity entity)
        {
            // There is no column list, so the twelve values must follow the table's own column
            // order. Adding or reordering a table column breaks this statement.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_MachineOperationCommonTables");
            sb.Append(" VALUES ");
            sb.Append("(@MachineOperationYear,");
            sb.Append(" @MachineOperationMonth,");
            sb.Append(" @MachineOperationRevision,");
            sb.Append(" @MachineOperationOrdererCategoryCode,");
            sb.Append(" @MachineOperationStandardCategoryCode,");
            sb.Append(" @CommonTableCode,");
            sb.Append(" @CommonTableNumber,");
            sb.Append(" @CommonTableTitle,");
            // The database computes DisplayOrder as one more than the largest DisplayOrder in the
            // same five-key group. For an empty group, MAX returns NULL and COALESCE falls back to
            // 1. Example: existing orders 1, 2 and 5 give 6, and the first row of a group gets 1.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MMOCT.DisplayOrder) + 1, 1) AS DisplayOrder");
            sb.Append(" FROM M_MachineOperationCommonTables MMOCT");
            sb.Append(" WHERE MMOCT.MachineOperationYear = @MachineOperationYear");
            sb.Append(" AND MMOCT.MachineOperationMonth = @MachineOperationMonth");
            sb.Append(" AND MMOCT.MachineOperationRevision = @MachineOperationRevision");
            sb.Append(" AND MMOCT.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sb.Append(" AND MMOCT.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode),");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");
            // DisplayOrder is not in this update list, so an existing row keeps its position when
            // the key collides. The key columns are not changed either.
            sb.Append(" ON DUPLICATE KEY UPDATE");
            sb.Append(" CommonTableNumber = @CommonTableNumber,");
            sb.Append(" CommonTableTitle = @CommonTableTitle,");
            sb.Append(" Enabled = @Enabled,");
            sb.Append(" UpdateUserCode = @UpdateUserCode,");
            sb.Append(" UpdateTimestamp = @UpdateTimestamp");

            // DisplayOrder is absent here because the statement derives it in the database.
            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableNumber = entity.CommonTableNumber,
                CommonTableTitle = entity.CommonTableTitle,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sb.ToString(), param);
        }
        /// <summary>
        /// 機械・装置コピー用
        /// </summary>
        public int CopyInsert(MachineOperationCommonTableDBEntity entity)
        {

            // Writes every column from the entity, DisplayOrder included, so a copied group keeps
            // the source's order and any gaps in it. There is no duplicate-key clause, so a key
            // collision makes the database reject the statement and Execute throw.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_MachineOperationCommonTables");
            sb.Append(" VALUES ");
            sb.Append("(@MachineOperationYear,");
            sb.Append(" @MachineOperationMonth,");
            sb.Append(" @MachineOperationRevision,");
            sb.Append(" @MachineOperationOrdererCategoryCode,");
            sb.Append(" @MachineOperationStandardCategoryCode,");
            sb.Append(" @CommonTableCode,");
            sb.Append(" @CommonTableNumber,");
            sb.Append(" @CommonTableTitle,");
            sb.Append(" @DisplayOrder,");
            sb.Append(" @Enabled,");
            sb.Append(" @UpdateUserCode,");
            sb.Append(" @UpdateTimestamp)");

            var param = new
            {
                MachineOperationYear = entity.MachineOperationYear,
                MachineOperationMonth = entity.MachineOperationMonth,
                MachineOperationRevision = entity.MachineOperationRevision,
                MachineOperationOrdererCategoryCode = entity.MachineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = entity.MachineOperationStandardCategoryCode,
                CommonTableCode = entity.CommonTableCode,
                CommonTableNumber = entity.CommonTableNumber,
                CommonTableTitle = entity.CommonTableTitle,
                DisplayOrder = entity.DisplayOrder,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// 機械・装置マスタ削除
        /// </summary>
        public int Delete(
            string machineOperationYear, 
            string machineOperationMonth, 
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode,
            string commonTableCode)
        {
            // Removes the rows matching the five group keys plus CommonTableCode. This statement
            // does not touch remarks in M_MachineOperationCommonTableRemarks.
            var sb = new StringBuilder();
            sb.Append("DELETE FROM M_MachineOperationCommonTables");
            sb.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sb.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sb.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sb.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sb.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sb.Append(" AND CommonTableCode = @CommonTableCode");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                CommonTableCode = commonTableCode
            };

            // Returns the number of deleted rows, which is 0 when nothing matched.
            return Connection.Execute(sb.ToString(), param);
        }
    }
}
