/*
 * Reads, adds and removes rows of M_ConstructionPackageFormulas through Dapper, using the base
 * class's MySqlConnection. Each row holds Formula, RoundInheritedType and RoundFormula values for
 * one year, month, revision, orderer category and standard category, under a FormulaType and
 * FormulaSequence. Select returns all rows of one combination, and Insert writes one entity
 * exactly as given, including its FormulaSequence. Delete clears every row of one FormulaType in a
 * combination, which lets a caller remove a type's rows before inserting new ones.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.DBEntities;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Text;
using System.Linq;

namespace Privizo.MariaDB.Dao
{
	/// <summary>
	/// M_ConstructionPackageFormulas用のDao
	/// </summary>
	/// <seealso cref="Privizo.MariaDB.Dao.Bases.BaseDao" />
	public class ConstructionPackageFormulaDao : BaseDao
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="connection">DbConnection</param>
		public ConstructionPackageFormulaDao(MySqlConnection connection) : base(connection)
		{
		}

		/// <summary>
		/// 工事パッケージ端数設定内訳一覧取得用のSelect
		/// </summary>
		/// <param name="constructionPackageYear">工事パッケージ年度</param>
		/// <param name="constructionPackageMonth">工事パッケージ月</param>
		/// <param name="constructionPackageRevision">工事パッケージ版数</param>
		/// <param name="constructionPackageOrdererCategoryCode">工事パッケージ発注者区分コード</param>
		/// <param name="constructionPackageStandardCategoryCode">工事パッケージ基準区分コード</param>
		/// <returns>List&lt;ConstructionPackageFormulaDBEntity&gt;</returns>
		public List<ConstructionPackageFormulaDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
		{
			var sql = new StringBuilder();
			sql.Append("SELECT");
			// Each MCPF-qualified column is aliased to its bare name so that Dapper maps it onto
			// the entity property of the same name.
			sql.Append(" MCPF.ConstructionPackageYear AS ConstructionPackageYear,");                                      // 工事パッケージ年度
			sql.Append(" MCPF.ConstructionPackageMonth AS ConstructionPackageMonth,");                                     // 工事パッケージ月
			sql.Append(" MCPF.ConstructionPackageRevision AS ConstructionPackageRevision,");                               // 工事パッケージ版数
			sql.Append(" MCPF.ConstructionPackageOrdererCategoryCode AS ConstructionPackageOrdererCategoryCode,");         // 工事パッケージ発注者区分コード
			sql.Append(" MCPF.ConstructionPackageStandardCategoryCode AS ConstructionPackageStandardCategoryCode,");       // 工事パッケージ基準区分コード
			sql.Append(" MCPF.FormulaType AS FormulaType,");                                                        // 内訳書端数設定区分
			sql.Append(" MCPF.FormulaSequence AS FormulaSequence,");                                                        // 内訳書端数設定項番
			sql.Append(" MCPF.Formula AS Formula,");
			sql.Append(" MCPF.RoundInheritedType AS RoundInheritedType,");
			sql.Append(" MCPF.RoundFormula AS RoundFormula,");
			sql.Append(" MCPF.Enabled AS Enabled,");
			sql.Append(" MCPF.UpdateUserCode AS UpdateUserCode,");
			sql.Append(" MCPF.UpdateTimestamp AS UpdateTimestamp");
			sql.Append(" FROM M_ConstructionPackageFormulas MCPF");
			// All five combination values must match. FormulaType is not filtered, so rows of
			// every type in the combination are returned together.
			sql.Append(" WHERE MCPF.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
			sql.Append(" AND MCPF.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
			sql.Append(" AND MCPF.ConstructionPackageRevision = @ConstructionPackageRevision");
			sql.Append(" AND MCPF.ConstructionPackageMonth = @ConstructionPackageMonth");
			sql.Append(" AND MCPF.ConstructionPackageYear = @ConstructionPackageYear");

			var param = new
			{
				ConstructionPackageYear = constructionPackageYear,
				ConstructionPackageMonth = constructionPackageMonth,
				ConstructionPackageRevision = constructionPackageRevision,
				ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
				ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
			};

			// A combination with no rows yields an empty list. With no ORDER BY, rows of different
			// FormulaType and FormulaSequence values come back in server order.
			return Connection.Query<ConstructionPackageFormulaDBEntity>(sql.ToString(), param).ToList();
		}

		/// <summary>
		/// Insert文
		/// </summary>
		/// <param name="entity">ConstructionPackageFormulaDBEntity</param>
		/// <returns>影響を受けた行数</returns>
		public int Insert(ConstructionPackageFormulaDBEntity entity)
		{
			var sql = new StringBuilder();
			// The INSERT has no column list, so values are matched to table columns by position
			// and must follow the table's column order.
			sql.Append("INSERT INTO M_ConstructionPackageFormulas");
			sql.Append(" VALUES ");
			sql.Append("(@ConstructionPackageYear,");
			sql.Append(" @ConstructionPackageMonth,");
			sql.Append(" @ConstructionPackageRevision,");
			sql.Append(" @ConstructionPackageOrdererCategoryCode,");
			sql.Append(" @ConstructionPackageStandardCategoryCode,");
			sql.Append(" @FormulaType,");
			// Unlike the other DAOs' Insert methods, nothing here computes the sequence:
			// FormulaSequence comes from the entity, so the caller must supply a number that is
			// not already used.
			sql.Append(" @FormulaSequence,");
			sql.Append(" @Formula,");
			sql.Append(" @RoundInheritedType,");
			sql.Append(" @RoundFormula,");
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
				FormulaType = entity.FormulaType,
				FormulaSequence = entity.FormulaSequence,
				Formula = entity.Formula,
				RoundInheritedType = entity.RoundInheritedType,
				RoundFormula = entity.RoundFormula,
				Enabled = entity.Enabled,
				UpdateUserCode = entity.UpdateUserCode,
				UpdateTimestamp = entity.UpdateTimestamp
			};

			// Execute returns the affected-row count, which is 1 for a written row.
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
		/// <param name="formulaType">内訳書端数設定区分</param>
		/// <returns>影響を受けた行数</returns>
		public int Delete(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode, short formulaType)
		{
			var sql = new StringBuilder();
			sql.Append("DELETE FROM M_ConstructionPackageFormulas");
			// Filtering on FormulaType with the five combination values removes all sequences of
			// that type in one statement.
			sql.Append(" WHERE FormulaType = @FormulaType");
			sql.Append(" AND ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
			sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
			sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
			sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
			sql.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");

			var param = new
			{
				ConstructionPackageYear = constructionPackageYear,
				ConstructionPackageMonth = constructionPackageMonth,
				ConstructionPackageRevision = constructionPackageRevision,
				ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
				ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode,
				FormulaType = formulaType
			};

			// Returns the number of rows removed, which is 0 when the type had no rows.
			return Connection.Execute(sql.ToString(), param);
		}
	}
}
