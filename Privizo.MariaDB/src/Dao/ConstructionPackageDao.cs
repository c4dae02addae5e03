/*
 * Reads and writes M_ConstructionPackages rows through Dapper, using the base class's
 * MySqlConnection. The methods identify a row by year, month, revision, orderer category, standard
 * category and ConstructionPackageCode. Two Select overloads list packages in DisplayOrder: one
 * for a single standard category, and one across all standard categories of an orderer.
 * InsertOnDuplicateKeyUpdate both creates and edits rows. A new row is appended to the end of the
 * display order, while an existing row has its descriptive columns overwritten but keeps its
 * position. CopyInsert writes an entity verbatim, DisplayOrder included, and Delete removes one
 * package row.
 */
using Dapper;
using MySql.Data.MySqlClient;
using Privizo.MariaDB.Dao.Bases;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Privizo.MariaDB.DBEntities;

namespace Privizo.MariaDB.Dao
{
	/// <summary>
	/// M_ConstructionPackageS用のDao
	/// </summary>
	/// <seealso cref="Privizo.MariaDB.Dao.Bases.BaseDao" />
	public class ConstructionPackageDao : BaseDao
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="connection">DbConnection</param>
		public ConstructionPackageDao(MySqlConnection connection) : base(connection)
		{
		}

		/// <summary>
		/// 工事パッケージ一覧取得用のSelect
		/// </summary>
		/// <param name="constructionPackageYear">工事パッケージ年度</param>
		/// <param name="constructionPackageMonth">工事パッケージ月</param>
		/// <param name="constructionPackageRevision">工事パッケージ版数</param>
		/// <param name="constructionPackageOrdererCategoryCode">工事パッケージ発注者区分コード</param>
		/// <param name="constructionPackageStandardCategoryCode">工事パッケージ基準区分コード</param>
		/// <returns>List&lt;ConstructionPackageDBEntity&gt;</returns>
		public List<ConstructionPackageDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode, string constructionPackageStandardCategoryCode)
		{
			// Columns are selected by name so that Dapper can fill the entity properties of the
			// same name.
			var sql = new StringBuilder();
			sql.Append("SELECT");
			sql.Append(" ConstructionPackageYear,");                           // 工事パッケージ年度
			sql.Append(" ConstructionPackageMonth,");                          // 工事パッケージ月
			sql.Append(" ConstructionPackageRevision,");                       // 工事パッケージ版数
			sql.Append(" ConstructionPackageOrdererCategoryCode,");            // 工事パッケージ発注者区分コード
			sql.Append(" ConstructionPackageStandardCategoryCode,");           // 工事パッケージ基準区分コード
			sql.Append(" ConstructionPackageCode,");                           // 工事パッケージコード
			sql.Append(" ConstructionPackageDisplayCode,");                    // 工事パッケージ表示用コード
			sql.Append(" ConstructionPackageName,");                           // 工事パッケージ名
			sql.Append(" ConstructionPackageNameKana,");                       // 工事パッケージ名カナ
			sql.Append(" ConstructionPackageNameAlias,");                      // 工事パッケージ名エイリアス
			sql.Append(" ConstructionPackageStandardName,");                   // 工事パッケージ基準名
			sql.Append(" Unit,");                                              // 単位
			sql.Append(" UnitPriceRoundFormula,");                             // 単価端数処理
			sql.Append(" Document,");                                          // 備考資料
			sql.Append(" UpdateDate,");                                        // 更新日
			sql.Append(" StatementYearMonth,");                                // 内訳書年月
			sql.Append(" Remarks,");                                           // 備考
			sql.Append(" DisplayOrder,");                                      // 表示順
			sql.Append(" Enabled,");                                           // 有効区分
			sql.Append(" UpdateUserCode,");                                    // 更新ユーザコード
			sql.Append(" UpdateTimestamp");                                    // 更新日時
			sql.Append(" FROM M_ConstructionPackages");
			// The conditions appear in reverse key order, which does not change the result. All
			// five combination values must match, and the package code is not filtered, so this
			// lists every package of the combination.
			sql.Append(" WHERE ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
			sql.Append(" AND ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
			sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
			sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
			sql.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");
			// Rows are sorted by DisplayOrder, the number InsertOnDuplicateKeyUpdate assigns
			// within this same five-value combination.
			sql.Append(" ORDER BY DisplayOrder");

			var param = new
			{
				ConstructionPackageYear = constructionPackageYear,
				ConstructionPackageMonth = constructionPackageMonth,
				ConstructionPackageRevision = constructionPackageRevision,
				ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode,
				ConstructionPackageStandardCategoryCode = constructionPackageStandardCategoryCode
			};

			// A combination with no packages yields an empty list.
			return Connection.Query<ConstructionPackageDBEntity>(sql.ToString(), param).ToList();
		}

		/// <summary>
		/// （共通対応）工事パッケージ複写用のSelect(発注者区分のみ抽出)
		/// </summary>
		/// <param name="constructionPackageYear">工事パッケージ年度</param>
		/// <param name="constructionPackageMonth">工事パッケージ月</param>
		/// <param name="constructionPackageRevision">工事パッケージ版数</param>
		/// <param name="constructionPackageOrdererCategoryCode">工事パッケージ発注者区分コード</param>
		/// <returns>List&lt;ConstructionPackageDBEntity&gt;</returns>
		public List<ConstructionPackageDBEntity> Select(string constructionPackageYear, string constructionPackageMonth, short constructionPackageRevision, string constructionPackageOrdererCategoryCode)
		{
			// Same columns as the five-value overload, but without the standard-category
			// condition, so the packages of every standard category for the orderer come back
			// together.
			var sql = new StringBuilder();
			sql.Append("SELECT");
			sql.Append(" ConstructionPackageYear,");                           // 工事パッケージ年度
			sql.Append(" ConstructionPackageMonth,");                          // 工事パッケージ月
			sql.Append(" ConstructionPackageRevision,");                       // 工事パッケージ版数
			sql.Append(" ConstructionPackageOrdererCategoryCode,");            // 工事パッケージ発注者区分コード
			sql.Append(" ConstructionPackageStandardCategoryCode,");           // 工事パッケージ基準区分コード
			sql.Append(" ConstructionPackageCode,");                           // 工事パッケージコード
			sql.Append(" ConstructionPackageDisplayCode,");                    // 工事パッケージ表示用コード
			sql.Append(" ConstructionPackageName,");                           // 工事パッケージ名
			sql.Append(" ConstructionPackageNameKana,");                       // 工事パッケージ名カナ
			sql.Append(" ConstructionPackageNameAlias,");                      // 工事パッケージ名エイリアス
			sql.Append(" ConstructionPackageStandardName,");                   // 工事パッケージ基準名
			sql.Append(" Unit,");                                              // 単位
			sql.Append(" UnitPriceRoundFormula,");                             // 単価端数処理
			sql.Append(" Document,");                                          // 備考資料
			sql.Append(" UpdateDate,");                                        // 更新日
			sql.Append(" StatementYearMonth,");                                // 内訳書年月
			sql.Append(" Remarks,");                                           // 備考
			sql.Append(" DisplayOrder,");                                      // 表示順
			sql.Append(" Enabled,");                                           // 有効区分
			sql.Append(" UpdateUserCode,");                                    // 更新ユーザコード
			sql.Append(" UpdateTimestamp");                                    // 更新日時
			sql.Append(" FROM M_ConstructionPackages");
			sql.Append(" WHERE ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
			sql.Append(" AND ConstructionPackageRevision = @ConstructionPackageRevision");
			sql.Append(" AND ConstructionPackageMonth = @ConstructionPackageMonth");
			sql.Append(" AND ConstructionPackageYear = @ConstructionPackageYear");
			// Sorting is by DisplayOrder only. Because InsertOnDuplicateKeyUpdate numbers
			// DisplayOrder separately per standard category, rows from different standard
			// categories interleave. Example: two categories each holding DisplayOrder 1 and 2
			// come back as 1, 1, 2, 2, and the SQL leaves the order among equal numbers undefined.
			sql.Append(" ORDER BY DisplayOrder");

			var param = new
			{
				ConstructionPackageYear = constructionPackageYear,
				ConstructionPackageMonth = constructionPackageMonth,
				ConstructionPackageRevision = constructionPackageRevision,
				ConstructionPackageOrdererCategoryCode = constructionPackageOrdererCategoryCode
			};

			return Connection.Query<ConstructionPackageDBEntity>(sql.ToString(), param).ToList();
		}

		/// <summary>
		/// InsertまたはUPDATE文
		/// </summary>
		/// <param name="entity">ConstructionPackageDBEntity</param>
		/// <returns>影響を受けた行数</returns>
		public int InsertOnDuplicateKeyUpdate(ConstructionPackageDBEntity entity)
		{
			var sql = new StringBuilder();
			// The INSERT has no column list, so values bind to table columns by position. This
			// order must match the table's column order exactly.
			sql.Append("INSERT INTO M_ConstructionPackages");
			sql.Append(" VALUES ");
			sql.Append("(@ConstructionPackageYear,");
			sql.Append(" @ConstructionPackageMonth,");
			sql.Append(" @ConstructionPackageRevision,");
			sql.Append(" @ConstructionPackageOrdererCategoryCode,");
			sql.Append(" @ConstructionPackageStandardCategoryCode,");
			sql.Append(" @ConstructionPackageCode,");
			sql.Append(" @ConstructionPackageDisplayCode,");
			sql.Append(" @ConstructionPackageName,");
			sql.Append(" @ConstructionPackageNameKana,");
			sql.Append(" @ConstructionPackageNameAlias,");
			sql.Append(" @ConstructionPackageStandardName,");
			sql.Append(" @Unit,");
			sql.Append(" @UnitPriceRoundFormula,");
			sql.Append(" @Document,");
			sql.Append(" @UpdateDate,");
			sql.Append(" @StatementYearMonth,");
			sql.Append(" @Remarks,");
			// DisplayOrder is computed as one above the highest value among packages sharing the
			// five combination values, with the package code excluded, so a new package lands last
			// in the list. COALESCE makes the first package of an empty combination 1. Example:
			// existing orders 1, 2 and 3 give 4.
			sql.Append(" (SELECT");
			sql.Append(" COALESCE(MAX(MCP.DisplayOrder) + 1, 1) AS DisplayOrder");
			sql.Append(" FROM M_ConstructionPackages MCP");
			sql.Append(" WHERE MCP.ConstructionPackageStandardCategoryCode = @ConstructionPackageStandardCategoryCode");
			sql.Append(" AND MCP.ConstructionPackageOrdererCategoryCode = @ConstructionPackageOrdererCategoryCode");
			sql.Append(" AND MCP.ConstructionPackageRevision = @ConstructionPackageRevision");
			sql.Append(" AND MCP.ConstructionPackageMonth = @ConstructionPackageMonth");
			sql.Append(" AND MCP.ConstructionPackageYear = @ConstructionPackageYear),");
			sql.Append(" @Enabled,");
			sql.Append(" @UpdateUserCode,");
			sql.Append(" @UpdateTimestamp)");
			// When the insert would collide with an existing primary or unique key, MariaDB
			// updates that row instead. Neither the six identifying values nor DisplayOrder
			// appears in this list, so an edit leaves them, and the package's place in the list,
			// unchanged.
			sql.Append(" ON DUPLICATE KEY UPDATE");
			sql.Append(" ConstructionPackageDisplayCode = @ConstructionPackageDisplayCode,");
			sql.Append(" ConstructionPackageName = @ConstructionPackageName,");
			sql.Append(" ConstructionPackageNameKana = @ConstructionPackageNameKana,");
			sql.Append(" ConstructionPackageNameAlias = @ConstructionPackageNameAlias,");
			sql.Append(" ConstructionPackageStandardName = @ConstructionPackageStandardName,");
			sql.Append(" Unit = @Unit,");
			sql.Append(" UnitPriceRoundFormula = @UnitPriceRoundFormula,");
			sql.Append(" Document = @Document,");
			sql.Append(" UpdateDate = @UpdateDate,");
			sql.Append(" StatementYearMonth = @StatementYearMonth,");
			sql.Append(" Remarks = @Remarks,");
			sql.Append(" Enabled = @Enabled,");
			sql.Append(" UpdateUserCode = @UpdateUserCode,");
			sql.Append(" UpdateTimestamp = @UpdateTimestamp");

			// Values are bound to the @ placeholders by property name.
			var param = new
			{
				ConstructionPackageYear = entity.ConstructionPackageYear,
				ConstructionPackageMonth = entity.ConstructionPackageMonth,
				ConstructionPackageRevision = entity.ConstructionPackageRevision,
				ConstructionPackageOrdererCategoryCode = entity.ConstructionPackageOrdererCategoryCode,
				ConstructionPackageStandardCategoryCode = entity.ConstructionPackageStandardCategoryCode,
				ConstructionPackageCode = entity.ConstructionPackageCode,
				ConstructionPackageDisplayCode = entity.ConstructionPackageDisplayCode,
				ConstructionPackageName = entity.ConstructionPackageName,
				ConstructionPackageNameKana = entity.ConstructionPackageNameKana,
				ConstructionPackageNameAlias = entity.ConstructionPackageNameAlias,
				ConstructionPackageStandardName = entity.ConstructionPackageStandardName,
				Unit = entity.Unit,
				UnitPriceRoundFormula = entity.UnitPriceRoundFormula,
				Document = entity.Document,
				UpdateDate = entity.UpdateDate,
				StatementYearMonth = entity.StatementYearMonth,
				Remarks = entity.Remarks,
				DisplayOrder = entity.DisplayOrder,
				Enabled = entity.Enabled,
				UpdateUserCode = entity.UpdateUserCode,
				UpdateTimestamp = entity.UpdateTimestamp
			};

			// MariaDB reports an upsert that changes an existing row as 2 affected rows and a
			// fresh insert as 1. The count therefore does not simply equal the number of rows
			// touched.
			return Connection.Execute(sql.ToString(), param);
		}

		/// <summary>
		/// トランザクション制御を行うメソッドのためのInsert
		/// </summary>
		/// <param name="entity">ConstructionPackageDBEntity</param>
		/// <returns>影響を受けた行数</returns>
		public int CopyInsert(ConstructionPackageDBEntity entity)
		{
			var sql = new StringBuilder();
			// A plain insert with every value taken from the entity, including DisplayOrder, so
			// copies keep the source ordering instead of being appended at the end.
			sql.Append("INSERT INTO M_ConstructionPackages");
			sql.Append(" VALUES ");
			sql.Append("(@ConstructionPackageYear,");
			sql.Append(" @ConstructionPackageMonth,");
			sql.Append(" @ConstructionPackageRevision,");
			sql.Append(" @ConstructionPackageOrdererCategoryCode,");
			sql.Append(" @ConstructionPackageStandardCategoryCode,");
			sql.Append(" @ConstructionPackageCode,");
			sql.Append(" @ConstructionPackageDisplayCode,");
			sql.Append(" @ConstructionPackageName,");
			sql.Append(" @ConstructionPackageNameKana,");
			sql.Append(" @ConstructionPackageNameAlias,");
			sql.Append(" @ConstructionPackageStandardName,");
			sql.Append(" @Unit,");
			sql.Append(" @UnitPriceRoundFormula,");
			sql.Append(" @Document,");
			sql.Append(" @UpdateDate,");
			sql.Append(" @StatementYearMonth,");
			sql.Append(" @Remarks,");
			// DisplayOrder is not recomputed here. If the caller passes a value already used in
			// the combination, two packages share a position.
			sql.Append(" @DisplayOrder,");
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
				ConstructionPackageDisplayCode = entity.ConstructionPackageDisplayCode,
				ConstructionPackageName = entity.ConstructionPackageName,
				ConstructionPackageNameKana = entity.ConstructionPackageNameKana,
				ConstructionPackageNameAlias = entity.ConstructionPackageNameAlias,
				ConstructionPackageStandardName = entity.ConstructionPackageStandardName,
				Unit = entity.Unit,
				UnitPriceRoundFormula = entity.UnitPriceRoundFormula,
				Document = entity.Document,
				UpdateDate = entity.UpdateDate,
				StatementYearMonth = entity.StatementYearMonth,
				Remarks = entity.Remarks,
				DisplayOrder = entity.DisplayOrder,
				Enabled = entity.Enabled,
				UpdateUserCode = entity.UpdateUserCode,
				UpdateTimestamp = entity.UpdateTimestamp
			};

			// Without ON DUPLICATE KEY UPDATE, a row that collides with an existing key makes
			// Execute throw instead of overwriting.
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
			// Removes one package row, matched on all six identifying values.
			sql.Append("DELETE FROM M_ConstructionPackages");
			// Only M_ConstructionPackages is touched here.
			// ConstructionPackageCorrectionConditionDao.Delete takes the same six values for that
			// package's condition rows.
			sql.Append(" WHERE ConstructionPackageCode = @ConstructionPackageCode");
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
				ConstructionPackageCode = constructionPackageCode
			};

			// Returns the number of rows removed, which is 0 when nothing matched. The remaining
			// packages keep their DisplayOrder, so the sequence can gain a gap, and the next
			// insert continues from the maximum rather than filling it.
			return Connection.Execute(sql.ToString(), param);
		}
	}
}
