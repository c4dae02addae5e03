/*
 * Reads basic unit prices as flat rows that join the price header with its sequence-1 detail row,
 * its sundry expense rate and its rounding settings. SetSelectAllSQL writes the shared SELECT and
 * joins into a builder. Each public reader then appends at most one WHERE condition, and Dapper
 * maps the columns by their aliases onto BasicUnitPriceExtensionDBEntity. No constructor here
 * takes a transaction.
 */
using System;
using System.Data.SQLite;
using System.Linq;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;
using System.Text;
using System.Collections.Generic;

namespace Privizo.SQLite.Dao
{
	/// <summary>
	/// 基本単価拡張DAO
	/// </summary>
	public class BasicUnitPriceExtensionDao : BaseDao
	{
		//▼===================================================================================

		/// <summary>
		/// 基本単価拡張DAOのコンストラクタ
		/// </summary>
		/// <param name="connection">接続</param>
		public BasicUnitPriceExtensionDao(SQLiteConnection connection) : base(connection)
		{
		}

		//▲===================================================================================

		//▼===================================================================================

		/// <summary>
		/// 全て取得するSQLを設定
		/// </summary>
		/// <param name="query">クエリ文字列ビルダー</param>
		private void SetSelectAllSQL(StringBuilder query)
		{
			// Writes no WHERE or ORDER BY so that callers can append their own filter; the text
			// must therefore always end with a complete FROM clause.
			query.Append("SELECT");
			query.Append(" MBUP.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUP.BasicUnitPriceDisplayCode AS BasicUnitPriceDisplayCode,");
			query.Append(" MBUP.BasicUnitPriceName AS BasicUnitPriceName,");
			query.Append(" MBUP.BasicUnitPriceNameKana AS BasicUnitPriceNameKana,");
			query.Append(" MBUP.BasicUnitPriceNameAlias AS BasicUnitPriceNameAlias,");
			query.Append(" MBUP.BasicUnitPriceStandardName AS BasicUnitPriceStandardName,");
			query.Append(" MBUP.BasicUnitPriceAggregateCategoryCode AS BasicUnitPriceAggregateCategoryCode,");
			query.Append(" MBUP.DisplayOrder AS DisplayOrder,");
			query.Append(" MBUPD.BasicUnitPriceSequence AS BasicUnitPriceSequence,");
			query.Append(" MBUPD.BasicUnitPriceType AS BasicUnitPriceType,");
			query.Append(" MBUPD.Unit AS Unit,");
			query.Append(" MBUPD.UnitPrice AS UnitPrice,");
			query.Append(" MBUPD.UnitPriceType AS UnitPriceType,");
			query.Append(" MBUPD.IsNotSiteClosingCorrectionTarget AS IsNotSiteClosingCorrectionTarget,");
			query.Append(" MBUPD.Document AS Document,");
			query.Append(" MBUPD.SelectionUnitPrice AS SelectionUnitPrice,");
			query.Append(" MBUPD.UpdateDate AS UpdateDate,");
			query.Append(" MBUPD.Remarks AS Remarks,");
			// ifnull turns a missing rate into 0.0, so Rate is never null; e.g. a price with no
			// M_SundryExpenseRates row for sequence 1 reads Rate 0.0.
			query.Append(" ifnull(MSER.Rate, 0.0) As Rate,");
			query.Append(" MBUPRS.IsYenStop AS IsYenStop,");
			query.Append(" MBUPRS.YenStopLength AS YenStopLength,");
			query.Append(" MBUPRS.YenStopMethod AS YenStopMethod,");
			query.Append(" MBUPRS.IsSignificantDigits AS IsSignificantDigits,");
			query.Append(" MBUPRS.SignificantDigitsLength AS SignificantDigitsLength,");
			query.Append(" MBUPRS.SignificantDigitsMethod AS SignificantDigitsMethod,");
			query.Append(" MBUPRS.RoundLength AS RoundLength,");
			query.Append(" MBUPRS.RoundMethod AS RoundMethod");
			query.Append(" FROM M_BasicUnitPrices MBUP");
			// Because this is an INNER JOIN on sequence 1, a price with no detail row whose
			// BasicUnitPriceSequence is 1 is never returned by any reader here.
			query.Append(" INNER JOIN M_BasicUnitPriceDetails MBUPD");
			query.Append(" ON MBUPD.BasicUnitPriceCode = MBUP.BasicUnitPriceCode");
			query.Append(" AND MBUPD.BasicUnitPriceSequence = 1");
			query.Append(" LEFT JOIN M_SundryExpenseRates MSER");
			query.Append(" ON MSER.BasicUnitPriceCode = MBUP.BasicUnitPriceCode");
			query.Append(" AND MSER.BasicUnitPriceSequence = 1");
			// This join matches on the code alone. Without a settings row the rounding columns
			// come back null, and with several settings rows the price appears once per row.
			query.Append(" LEFT JOIN M_BasicUnitPriceRoundSettings MBUPRS");
			query.Append(" ON MBUPRS.BasicUnitPriceCode = MBUP.BasicUnitPriceCode");
		}

		/// <summary>
		/// 選択を行う
		/// </summary>
		/// <param name="baicUnitPriceCode">基本単価コード</param>
		/// <returns>基本単価拡張DB</returns>
		public BasicUnitPriceExtensionDBEntity Select(string baicUnitPriceCode)
		{
			#region SQL

			var query = new StringBuilder();
			SetSelectAllSQL(query);
			query.Append(" WHERE MBUP.BasicUnitPriceCode = @BasicUnitPriceCode");

			#endregion

			var param = new
			{
				BasicUnitPriceCode = baicUnitPriceCode
			};

			var dbEntities = Connection.Query<BasicUnitPriceExtensionDBEntity>(query.ToString(), param);

			// Returns null when no row matches; otherwise it returns the first row returned.
			if (dbEntities.Count() <= 0)
				return null;

			return dbEntities.First();
		}

		/// <summary>
		/// 表示コードから取得を行う
		/// </summary>
		/// <param name="displayCode">表示コード</param>
		/// <returns>基本単価拡張DB</returns>
		public IEnumerable<BasicUnitPriceExtensionDBEntity> SelectFromDisplayCode(string displayCode)
		{
			#region SQL

			var query = new StringBuilder();
			SetSelectAllSQL(query);
			// The display code is matched exactly and several prices may share it, so a list is
			// returned; it is empty when nothing matches.
			query.Append(" WHERE MBUP.BasicUnitPriceDisplayCode = @BasicUnitPriceDisplayCode");

			#endregion

			var param = new
			{
				BasicUnitPriceDisplayCode = displayCode
			};

			return Connection.Query<BasicUnitPriceExtensionDBEntity>(query.ToString(), param);
		}

		/// <summary>
		/// 名前から取得を行う
		/// </summary>
		/// <param name="name">名前</param>
		/// <returns>基本単価拡張DB</returns>
		public IEnumerable<BasicUnitPriceExtensionDBEntity> SelectFromName(string name)
		{
			#region SQL

			var query = new StringBuilder();
			SetSelectAllSQL(query);
			// The name is matched exactly; several prices may carry the same name.
			query.Append(" WHERE MBUP.BasicUnitPriceName = @BasicUnitPriceName");

			#endregion

			var param = new
			{
				BasicUnitPriceName = name
			};

			return Connection.Query<BasicUnitPriceExtensionDBEntity>(query.ToString(), param);
		}

		/// <summary>
		/// 基本単価拡張一覧を取得する
		/// </summary>
		/// <returns>基本単価拡張DB列挙</returns>
		public IEnumerable<BasicUnitPriceExtensionDBEntity> SelectAll()
		{
			// There is no filter and no ORDER BY, so rows come in whatever order SQLite returns
			// them.
			var query = new StringBuilder();
			SetSelectAllSQL(query);

			return Connection.Query<BasicUnitPriceExtensionDBEntity>(query.ToString());
		}

		//▲===================================================================================
	}
}
