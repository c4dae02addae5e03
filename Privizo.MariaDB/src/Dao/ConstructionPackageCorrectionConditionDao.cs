/*
 * Reads, adds and removes rows of M_ConstructionPackageCorrectionConditions through Dapper, using
 * the MySqlConnection handed to the base class. Rows belong to a combination of five values: year,
 * month, revision, orderer category and standard category. Select returns a whole combination,
 * while Insert and Delete work on one ConstructionPackageCode inside it. Insert numbers
 * CorrectionConditionSequence itself in SQL, whereas CopyInsert writes every column from the
 * entity as given, so copied rows keep their numbers. Every method builds its SQL text with a
 * StringBuilder and binds values by name from an anonymous object.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Privizo.MariaDB.Dao
{
	/// <summary>
	/// M_ConstructionPackageCorrectionConditions用のDao
	/// </summary>
	/// <seealso cref="Privizo.MariaDB.Dao.Bases.BaseDao" />
	public class ConstructionPackageCorrectionConditionDao : BaseDao
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="connection">DbConnection</param>
		public ConstructionPackageCorrectionConditionDao(MySqlConnection connection) : base(connection)
		{
		}

		/// <summary>
		/// 条件設定一覧取得用のSelect
		/// </summary>
		/// <param name="constructionPackageYear">工事パッケージ年度</param>
		/// <param name="constructionPackageMonth">工事パッケージ月</param>
		/// <param name="constructionPackageRevision">工事パッケージ版数</param>
		/// <param name="constructionPackageOrdererCategoryCode">工事パッケージ発注者区分コード</param>
		/// <param name="constructionPackageStandardCategoryCode">工事パッケージ基準区分コード</param>
		/// <returns>List&lt;ConstructionPackageCorrectionConditionDBEntity&gt;</returns>
		public List<ConstructionPackageCorrectionConditionDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
		{
			// Columns are listed by name so that Dapper can map each one onto the entity property
			// of the same name.
			var sql = new StringBuilder();
			sql.Append("SELECT");
			sql.Append(" ConstructionPackageYear,");                                      // 工事パッケージ年度
			sql.Append(" ConstructionPackageMonth,");                                     // 工事パッケージ月
			sql.Append(" ConstructionPackageRevision,");                                  // 工事パッケージ版数
			sql.Append(" ConstructionPackageOrdererCategoryCode,");                       // 工事パッケージ発注者区分コード
			sql.Append(" ConstructionPackageStandardCategoryCode,");                      // 工事パッケージ基準区分コード
			sql.Append(" ConstructionPackageCode,");                                      // 工事パッケージコード
			sql.Append(" CorrectionConditionSequence,");                                  // 修正条件項番
			sql.Append(" CorrectionTargetConstitutionSequence,");                         // 修正対象の構成項番
			sql.Append(" CorrectionTargetBasicUnitPriceCodeFormula,");                    // 修正対象の基本単価コード内訳
			sql.Append(" CorrectionCodeFormula,");                                        // 修正用コード内訳
			sql.Append(" CorrectionValueFormula,");                                       // 修正値内訳
			sql.Append(" Enabled,");                                                      // 有効区分
			sql.Append(" UpdateUserCode,");                                               // 更新ユーザコード
			sql.Append(" UpdateTimestamp");                                               // 更新日時
			sql.Append(" FROM M_ConstructionPackageCorrectionConditions");
			// All five combination values must match, but ConstructionPackageCode is not filtered,
			// so the result holds the conditions of every package in that combination.
			sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
			sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
			sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
			sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
			sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");

			// The property names of this anonymous object must match the @ placeholders, because
			// Dapper binds parameters by name.
			var param = new
			{
				ConstructionPackageYear = constructionPackageYear,
				ConstructionPackageMonth = constructionPackageMonth,
				ConstructionPackageRevision = constructionPackageRevision,
				ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
				ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
			};

			// Query maps each row into an entity and ToList materializes them. A combination with
			// no rows yields an empty list. With no ORDER BY, the rows come back in whatever order
			// the server returns them.
			return Connection.Query<ConstructionPackageCorrectionConditionDBEntity>(sql.ToString(), param).ToList();
		}

		/// <summary>
		/// Insert文
		/// </summary>
		/// <param name="entity">ConstructionPackageCorrectionConditionDBEntity</param>
		/// <returns>影響を受けた行数</returns>
		public int Insert(ConstructionPackageCorrectionConditionDBEntity entity)
		{
			var sql = new StringBuilder();
			// The INSERT has no column list, so values are matched to table columns by position.
			// This value order must follow the table's column order exactly, and a table with a
			// different column count would reject the statement.
			sql.Append("INSERT INTO M_ConstructionPackageCorrectionConditions");
			sql.Append(" VALUES ");
			sql.Append("(@ConstructionPackageYear,");
			sql.Append(" @ConstructionPackageMonth,");
			sql.Append(" @ConstructionPackageRevision,");
			sql.Append(" @ConstructionPackageOrdererCategoryCode,");
			sql.Append(" @ConstructionPackageStandardCategoryCode,");
			sql.Append(" @ConstructionPackageCode,");
			// CorrectionConditionSequence is computed in the statement as one more than the
			// highest number already stored for the same six values. COALESCE turns the NULL that
			// MAX gives on an empty set into 1. Example: stored numbers 1, 2 and 5 give 6, and no
			// stored rows give 1. Gaps left by deletions are not refilled.
			sql.Append(" (SELECT");
			sql.Append(" COALESCE(MAX(MCPCC.CorrectionConditionSequence) + 1, 1) AS CorrectionConditionSequence");
			sql.Append(" FROM M_ConstructionPackageCorrectionConditions MCPCC");
			sql.Append(" WHERE MCPCC.ConstructionPackageYear = @ConstructionPackageYear");
			sql.Append(" AND MCPCC.ConstructionPackageMonth = @ConstructionPackageMonth");
			sql.Append(" AND MCPCC.ConstructionPackageRevision = @ConstructionPackageRevision");
			sql.Append(" AND MCPCC.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
			sql.Append(" AND MCPCC.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
			// ConstructionPackageCode is part of this filter, so numbering restarts for each
			// package rather than running across the whole combination that Select reads.
			sql.Append(" AND MCPCC.ConstructionPackageCode = @ConstructionPackageCode),");
			sql.Append(" @CorrectionTargetConstitutionSequence,");
			sql.Append(" @CorrectionTargetBasicUnitPriceCodeFormula,");
			sql.Append(" @CorrectionCodeFormula,");
			sql.Append(" @CorrectionValueFormula,");
			sql.Append(" @Enabled,");
			sql.Append(" @UpdateUserCode,");
			sql.Append(" @UpdateTimestamp)");

			var param = new
			{
				ConstructionPackageYear = entity.ConstructionPackageYear,
				ConstructionPackageMonth = entity.ConstructionPackageMonth,
				ConstructionPackageRevision = entity.ConstructionPackageRevision,
				ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
				ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
				ConstructionPackageCode = entity.ConstructionPackageCode,
				CorrectionConditionSequence = entity.CorrectionConditionSequence,
				CorrectionTargetConstitutionSequence = entity.CorrectionTargetConstitutionSequence,
				CorrectionTargetBasicUnitPriceCodeFormula = entity.CorrectionTargetBasicUnitPriceCodeFormula,
				CorrectionCodeFormula = entity.CorrectionCodeFormula,
				CorrectionValueFormula = entity.CorrectionValueFormula,
				Enabled = entity.Enabled,
				UpdateUserCode = entity.UpdateUserCode,
				UpdateTimestamp = entity.UpdateTimestamp
			};

			// Execute returns the affected-row count, which is 1 when the row is written.
			return Connection.Execute(sql.ToString(), param);
		}

		/// <summary>
		/// トランザクション制御を行うメソッドのためのInsert
		/// </summary>
		/// <param name="entity">ConstructionPackageCorrectionConditionDBEntity</param>
		/// <returns>影響を受けた行数</returns>
		public int CopyInsert(ConstructionPackageCorrectionConditionDBEntity entity)
		{
			var sql = new StringBuilder();
			// Same positional layout as Insert, but @CorrectionConditionSequence comes straight
			// from the entity, so a copy keeps the source numbering instead of recomputing it. The
			// caller decides the number.
			sql.Append("INSERT INTO M_ConstructionPackageCorrectionConditions");
			sql.Append(" VALUES ");
			sql.Append("(@ConstructionPackageYear,");
			sql.Append(" @ConstructionPackageMonth,");
			sql.Append(" @ConstructionPackageRevision,");
			sql.Append(" @ConstructionPackageOrdererCategoryCode,");
			sql.Append(" @ConstructionPackageStandardCategoryCode,");
			sql.Append(" @ConstructionPackageCode,");
			sql.Append(" @CorrectionConditionSequence,");
			sql.Append(" @CorrectionTargetConstitutionSequence,");
			sql.Append(" @CorrectionTargetBasicUnitPriceCodeFormula,");
			sql.Append(" @CorrectionCodeFormula,");
			sql.Append(" @CorrectionValueFormula,");
			sql.Append(" @Enabled,");
			sql.Append(" @UpdateUserCode,");
			sql.Append(" @UpdateTimestamp)");

			var param = new
			{
				ConstructionPackageYear = entity.ConstructionPackageYear,
				ConstructionPackageMonth = entity.ConstructionPackageMonth,
				ConstructionPackageRevision = entity.ConstructionPackageRevision,
				ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
				ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
				ConstructionPackageCode = entity.ConstructionPackageCode,
				CorrectionConditionSequence = entity.CorrectionConditionSequence,
				CorrectionTargetConstitutionSequence = entity.CorrectionTargetConstitutionSequence,
				CorrectionTargetBasicUnitPriceCodeFormula = entity.CorrectionTargetBasicUnitPriceCodeFormula,
				CorrectionCodeFormula = entity.CorrectionCodeFormula,
				CorrectionValueFormula = entity.CorrectionValueFormula,
				Enabled = entity.Enabled,
				UpdateUserCode = entity.UpdateUserCode,
				UpdateTimestamp = entity.UpdateTimestamp
			};

			// There is no ON DUPLICATE KEY clause, so a row that collides with an existing key
			// makes Execute throw rather than overwrite it.
			return Connection.Execute(sql.ToString(), param);
		}

		/// <summary>
		/// DELETE文（1項目指定）
		/// </summary>
		/// <param name="constructionPackageYear">工事パッケージ年度</param>
		/// <param name="constructionPackageMonth">工事パッケージ月</param>
		/// <param name="constructionPackageRevision">工事パッケージ版数</param>
		/// <param name="constructionPackageOrdererCategoryCode">工事パッケージ発注者区分コード</param>
		/// <param name="constructionPackageStandardCategoryCode">工事パッケージ基準区分コード</param>
		/// <param name="constructionPackageCode">工事パッケージコード</param>
		/// <returns>影響を受けた行数</returns>
		public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode, string constructionPackageCode)
		{
			var sql = new StringBuilder();
			// Removes every condition of one package in the given combination, whatever its
			// sequence number.
			sql.Append("DELETE FROM M_ConstructionPackageCorrectionConditions");
			sql.Append(" WHERE ConstructionPackageYear = @ConstructionPackageYear");
			sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
			sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
			sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
			sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
			sql.Append(" AND ConstructionPackageCode = @ConstructionPackageCode");

			var param = new
			{
				ConstructionPackageYear = constructionPackageYear,
				ConstructionPackageMonth = constructionPackageMonth,
				ConstructionPackageRevision = constructionPackageRevision,
				ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
				ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
				ConstructionPackageCode = constructionPackageCode
			};

			// Returns the number of rows removed, which is 0 when the package had no conditions.
			return Connection.Execute(sql.ToString(), param);
		}
	}
}
