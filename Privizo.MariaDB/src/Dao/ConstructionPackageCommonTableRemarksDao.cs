/*
 * Reads, adds and deletes rows of M_ConstructionPackageCommonTableRemarks, which holds the remarks
 * for each common table of a construction package. A package is identified by year, month,
 * revision, orderer category code and standard category code. Each method builds its SQL text with
 * a StringBuilder, binds values by name through Dapper and runs the statement right away on the
 * connection kept by BaseDao. Insert numbers a new remark itself, one past the highest sequence
 * under the same common table, while CopyInsert writes the sequence it is given. Delete clears
 * every remark of one common table, so the next Insert for that table starts again from 1.
 */
using Privizo.MariaDB.Dao.Bases;
using Privizo.MariaDB.DBEntities;
using Dapper;
using MySql.Data.MySqlClient;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
    // メンテナンスモードの共通表注釈を行うDao.
    public class ConstructionPackageCommonTableRemarksDao : BaseDao
    {
        /// <summary>
        /// Passes the connection to BaseDao; the methods below run their statements on it, and the
        /// code shown neither opens nor closes it.
        /// </summary>
        public ConstructionPackageCommonTableRemarksDao(MySqlConnection connection) : base(connection)
        { }

        // 共通表注釈を全て取得する.
        public List<ConstructionPackageCommonTableRemarksDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
        {
            // Returns the remarks of every common table under one five-part package key. The ORDER
            // BY groups rows by CommonTableCode and lists each group by
            // CommonTableRemarksSequence, so callers get remarks in the order they were numbered.
            // When no row matches, the result is an empty list, not null.
            var sql = new StringBuilder();
            sql.Append("SELECT");
            sql.Append(" ConstructionPackageYear,");
            sql.Append(" ConstructionPackageMonth,");
            sql.Append(" ConstructionPackageRevision,");
            sql.Append(" ConstructionPackageOrdererCategoryCode,");
            sql.Append(" ConstructionPackageStandardCategoryCode,");
            sql.Append(" CommonTableCode,");
            sql.Append(" CommonTableRemarksSequence,");
            sql.Append(" Remarks,");
            sql.Append(" Enabled,");
            sql.Append(" UpdateUserCode,");
            sql.Append(" UpdateTimestamp");
            sql.Append(" FROM M_ConstructionPackageCommonTableRemarks");
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" ORDER BY CommonTableCode, CommonTableRemarksSequence");
            // Dapper matches each property of this anonymous object to the @ placeholder with the
            // same name, so renaming one side without the other leaves that placeholder without a
            // value.
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,               // 特定工種工事パッケージ作成物件_年
                ConstructionPackageMonth = constructionPackageMonth,             // 特定工種工事パッケージ作成物件_月
                ConstructionPackageRevision = constructionPackageRevision,       // 特定工種工事パッケージ作成物件_歴
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,     // 特定工種工事パッケージ発注者区分コード
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,   // 歩掛協会区分コード
            };

            // Dapper fills each entity by matching the selected column names to property names, so
            // the column list above must keep the names the entity uses.
            return Connection.Query<ConstructionPackageCommonTableRemarksDBEntity>(sql.ToString(), param).ToList();
        }

        // 指定した特定工種工事パッケージ毎の共通表注釈を登録する.
        public int Insert(ConstructionPackageCommonTableRemarksDBEntity entity)
        {
            var sql = new StringBuilder();
            // There is no column list after the table name, so the eleven values below fill the
            // table's columns in their defined order. The VALUES order must follow that column
            // order exactly.
            sql.Append("INSERT INTO M_ConstructionPackageCommonTableRemarks");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @CommonTableCode,");
            // The sequence is worked out inside the statement as the highest
            // CommonTableRemarksSequence already stored for the same package key and
            // CommonTableCode, plus one. For stored sequences 1, 2 and 3 the new row gets 4. When
            // the common table has no remarks yet, MAX gives NULL, NULL + 1 stays NULL, and
            // COALESCE turns it into 1.
            sql.Append(" (SELECT");
            sql.Append(" COALESCE(MAX(MCPCTR.CommonTableRemarksSequence) + 1, 1) AS CommonTableRemarksSequence");
            sql.Append(" FROM M_ConstructionPackageCommonTableRemarks MCPCTR");
            sql.Append(" WHERE MCPCTR.ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND MCPCTR.ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND MCPCTR.ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND MCPCTR.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND MCPCTR.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            sql.Append(" AND MCPCTR.CommonTableCode = @CommonTableCode),");
            sql.Append(" @Remarks,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,                       // 特定工種工事パッケージ作成物件_年
                ConstructionPackageMonth = entity.ConstructionPackageMonth,                     // 特定工種工事パッケージ作成物件_月
                ConstructionPackageRevision = entity.ConstructionPackageRevision,               // 特定工種工事パッケージ作成物件_歴
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,       // 特定工種工事パッケージ発注者区分コード
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,     // 歩掛協会区分コード
                CommonTableCode = entity.CommonTableCode,                           // 特定工種工事パッケージ共通表コード
                CommonTableRemarksSequence = entity.CommonTableRemarksSequence,     // 特定工種工事パッケージ共通表注釈連番
                Remarks = entity.Remarks,                                           // 特定工種工事パッケージ共通表注釈
                Enabled = entity.Enabled,                                           // 有効フラグ
                UpdateUserCode = entity.UpdateUserCode,                             // 最終更新者
                UpdateTimestamp = entity.UpdateTimestamp,                           // 最終更新日

            };

            // Execute returns the number of affected rows, which is 1 when this single row is
            // inserted.
            return Connection.Execute(sql.ToString(), param);
        }

        // 指定した特定工種工事パッケージ毎の共通表注釈を登録する.(連番有り)
        public int CopyInsert(ConstructionPackageCommonTableRemarksDBEntity entity)
        {
            // Uses the same eleven positional values as Insert, but CommonTableRemarksSequence
            // comes from the entity as given. Copied remarks therefore keep their numbering
            // instead of being renumbered from the current maximum.
            var sql = new StringBuilder();
            sql.Append("INSERT INTO M_ConstructionPackageCommonTableRemarks");
            sql.Append(" VALUES ");
            sql.Append("(@ConstructionPackageYear,");
            sql.Append(" @ConstructionPackageMonth,");
            sql.Append(" @ConstructionPackageRevision,");
            sql.Append(" @ConstructionPackageOrdererCategoryCode,");
            sql.Append(" @ConstructionPackageStandardCategoryCode,");
            sql.Append(" @CommonTableCode,");
            sql.Append(" @CommonTableRemarksSequence,");
            sql.Append(" @Remarks,");
            sql.Append(" @Enabled,");
            sql.Append(" @UpdateUserCode,");
            sql.Append(" @UpdateTimestamp)");
            var param = new
            {
                ConstructionPackageYear = entity.ConstructionPackageYear,                       // 特定工種工事パッケージ作成物件_年
                ConstructionPackageMonth = entity.ConstructionPackageMonth,                     // 特定工種工事パッケージ作成物件_月
                ConstructionPackageRevision = entity.ConstructionPackageRevision,               // 特定工種工事パッケージ作成物件_歴
                ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,       // 特定工種工事パッケージ発注者区分コード
                ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,     // 歩掛協会区分コード
                CommonTableCode = entity.CommonTableCode,                           // 特定工種工事パッケージ共通表コード
                CommonTableRemarksSequence = entity.CommonTableRemarksSequence,     // 特定工種工事パッケージ共通表注釈連番
                Remarks = entity.Remarks,                                           // 特定工種工事パッケージ共通表注釈
                Enabled = entity.Enabled,                                           // 有効フラグ
                UpdateUserCode = entity.UpdateUserCode,                             // 最終更新者
                UpdateTimestamp = entity.UpdateTimestamp,                           // 最終更新日

            };

            return Connection.Execute(sql.ToString(), param);
        }

        // 指定した特定工種工事パッケージ毎の共通表注釈を削除する.
        public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision,
                          string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode, string commonTableCode)
        {
            // Removes every remark of one common table under the package key, whatever its
            // sequence. The return value is the number of rows deleted, or 0 when none matched.
            var sql = new StringBuilder();
            sql.Append("DELETE FROM M_ConstructionPackageCommonTableRemarks");
            sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
            sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
            sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
            sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
            sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
            // Unlike Select, this filter also includes CommonTableCode, so other common tables
            // under the same package are left in place.
            sql.Append(" AND CommonTableCode = @CommonTableCode");
            var param = new
            {
                ConstructionPackageYear = constructionPackageYear,              // 特定工種工事パッケージ作成物件_年
                ConstructionPackageMonth = constructionPackageMonth,            // 特定工種工事パッケージ作成物件_月
                ConstructionPackageRevision = constructionPackageRevision,      // 特定工種工事パッケージ作成物件_歴
                ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,    // 特定工種工事パッケージ発注者区分コード
                ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,  // 歩掛協会区分コード
                CommonTableCode = commonTableCode,                              // 特定工種工事パッケージ共通表コード
            };

            return Connection.Execute(sql.ToString(), param);
        }

    }
}
