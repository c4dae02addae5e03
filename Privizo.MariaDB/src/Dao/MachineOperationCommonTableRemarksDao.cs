/*
 * Reads, inserts, copies and deletes remark lines in M_MachineOperationCommonTableRemarks. Each
 * remark is tied to a common table by the five group keys plus CommonTableCode and ordered within
 * it by CommonTableRemarksSequence. Statements are built in a StringBuilder and run through Dapper
 * on the Connection inherited from BaseDao, with values bound by parameter name. Insert lets the
 * database number a new remark after the last one of its common table, while CopyInsert stores the
 * sequence it is given. Delete clears every remark of one common table at once.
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
    /// M_機械・装置毎共通表備考
    /// </summary>
    public class MachineOperationCommonTableRemarksDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao, and all statements below run on it; this class never
        /// opens or closes it.
        /// </summary>
        public MachineOperationCommonTableRemarksDao(MySqlConnection connection) : base(connection)
        {
        }

        /// <summary>
        /// Returns the remarks of every common table in one group, matched on the five group keys.
        /// No match gives an empty list.
        /// </summary>
        public List<MachineOperationCommonTableRemarksDBEntity> Select(
            string machineOperationYear,
            string machineOperationMonth,
            short machineOperationRevision,
            string machineOperationOrdererCategoryCode,
            string machineOperationStandardCategoryCode)
        {
            var sb = new StringBuilder();
            sb.Append("SELECT");
            sb.Append(" MachineOperationYear,");
            sb.Append(" MachineOperationMonth,");
            sb.Append(" MachineOperationRevision,");
            sb.Append(" MachineOperationOrdererCategoryCode,");
            sb.Append(" MachineOperationStandardCategoryCode,");
            sb.Append(" CommonTableCode,");
            sb.Append(" CommonTableRemarksSequence,");
            sb.Append(" Remarks,");
            sb.Append(" Enabled,");
            sb.Append(" UpdateUserCode,");
            sb.Append(" UpdateTimestamp");
            sb.Append(" FROM M_MachineOperationCommonTableRemarks");
            sb.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sb.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sb.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sb.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sb.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            // Sorting by CommonTableCode first and then by sequence brings each table's remarks
            // together and in order. This lets a caller split the flat list by table code in one
            // pass.
            sb.Append(" ORDER BY CommonTableCode, CommonTableRemarksSequence");

            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode
            };

            // Dapper maps columns to entity properties by name, and ToList reads all rows before
            // returning.
            return Connection.Query<MachineOperationCommonTableRemarksDBEntity>(sb.ToString(), param).ToList();
        }

        /// <summary>
        /// 機械・装置 共通表備考 登録
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public int Insert(MachineOperationCommonTableRemarksDBEntity entity)
        {
            // There is no column list, so the eleven values must stay in the table's column order.
            // A schema change that adds or moves a column breaks this insert.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_MachineOperationCommonTableRemarks");
            sb.Append(" VALUES ");
            sb.Append("(@MachineOperationYear,");
            sb.Append(" @MachineOperationMonth,");
            sb.Append(" @MachineOperationRevision,");
            sb.Append(" @MachineOperationOrdererCategoryCode,");
            sb.Append(" @MachineOperationStandardCategoryCode,");
            sb.Append(" @CommonTableCode,");
            // The sequence is numbered per common table, not per group. It is one more than the
            // highest sequence under the same five keys and CommonTableCode, or 1 when that table
            // has no remarks, since COALESCE replaces the NULL MAX. Example: a table holding
            // remarks 1 and 2 gets 3, while a different CommonTableCode in the same group starts
            // at 1.
            sb.Append(" (SELECT");
            sb.Append(" COALESCE(MAX(MMOCTR.CommonTableRemarksSequence) + 1, 1) AS CommonTableRemarksSequence");
            sb.Append(" FROM M_MachineOperationCommonTableRemarks MMOCTR");
            sb.Append(" WHERE MMOCTR.MachineOperationYear = @MachineOperationYear");
            sb.Append(" AND MMOCTR.MachineOperationMonth = @MachineOperationMonth");
            sb.Append(" AND MMOCTR.MachineOperationRevision = @MachineOperationRevision");
            sb.Append(" AND MMOCTR.MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sb.Append(" AND MMOCTR.MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sb.Append(" AND MMOCTR.CommonTableCode = @CommonTableCode),");
            sb.Append(" @Remarks,");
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
                CommonTableRemarksSequence = entity.CommonTableRemarksSequence,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count from Execute.
            return Connection.Execute(sb.ToString(), param);
        }

        /// <summary>
        /// 機械・装置コピー用
        /// </summary>
        public int CopyInsert(MachineOperationCommonTableRemarksDBEntity entity)
        {
            // Writes all eleven columns from the entity, sequence included, so copied remarks keep
            // their numbering and any gaps in it. There is no duplicate-key clause, so a row whose
            // key already exists is rejected by the database.
            var sb = new StringBuilder();
            sb.Append("INSERT INTO M_MachineOperationCommonTableRemarks");
            sb.Append(" VALUES ");
            sb.Append("(@MachineOperationYear,");
            sb.Append(" @MachineOperationMonth,");
            sb.Append(" @MachineOperationRevision,");
            sb.Append(" @MachineOperationOrdererCategoryCode,");
            sb.Append(" @MachineOperationStandardCategoryCode,");
            sb.Append(" @CommonTableCode,");
            sb.Append(" @CommonTableRemarksSequence,");
            sb.Append(" @Remarks,");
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
                CommonTableRemarksSequence = entity.CommonTableRemarksSequence,
                Remarks = entity.Remarks,
                Enabled = entity.Enabled,
                UpdateUserCode = entity.UpdateUserCode,
                UpdateTimestamp = entity.UpdateTimestamp
            };

            // Returns the affected-row count; a rejected insert throws instead of returning.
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
            // Removes all remarks of one common table, whatever their sequence. A later Insert for
            // that table therefore restarts numbering at 1, because MAX finds no rows.
            var sb = new StringBuilder();
            sb.Append("DELETE FROM M_MachineOperationCommonTableRemarks");
            sb.Append(" WHERE MachineOperationYear = @MachineOperationYear");
            sb.Append(" AND MachineOperationMonth = @MachineOperationMonth");
            sb.Append(" AND MachineOperationRevision = @MachineOperationRevision");
            sb.Append(" AND MachineOperationOrdererCategoryCode = @MachineOperationOrdererCategoryCode");
            sb.Append(" AND MachineOperationStandardCategoryCode = @MachineOperationStandardCategoryCode");
            sb.Append(" AND CommonTableCode = @CommonTableCode");

            // CommonTableCode narrows the delete to one table; the five group keys alone would
            // match remarks of every table in the group.
            var param = new
            {
                MachineOperationYear = machineOperationYear,
                MachineOperationMonth = machineOperationMonth,
                MachineOperationRevision = machineOperationRevision,
                MachineOperationOrdererCategoryCode = machineOperationOrdererCategoryCode,
                MachineOperationStandardCategoryCode = machineOperationStandardCategoryCode,
                CommonTableCode = commonTableCode
            };

            // Returns how many remark rows were deleted, which is 0 when the table had none.
            return Connection.Execute(sb.ToString(), param);
        }
    }
}
