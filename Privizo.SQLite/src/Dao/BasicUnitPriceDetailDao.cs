/*
 * Reads and writes the rows of M_BasicUnitPriceDetails, the per-sequence type, unit and price
 * entries stored under one basic unit price code. SelectList reads through Connection alone.
 * Insert runs on Connection and passes Transaction, so a caller using the second constructor can
 * commit the detail rows together with its other writes.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dapper;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.Dao.Bases;

namespace Privizo.SQLite.Dao
{
	// 基本単価詳細DAO
	public class BasicUnitPriceDetailDao : BaseDao
	{
		//▼===================================================================================

		// 接続文字列を初期化する
		public BasicUnitPriceDetailDao(SQLiteConnection connection) : base(connection)
		{
		}

		// 接続文字列を初期化する
		// ※トランザクションあり
		public BasicUnitPriceDetailDao(SQLiteConnection connection, SQLiteTransaction transaction)
			: base(connection, transaction)
		{
		}

		//▲===================================================================================

		//▼===================================================================================

		// 基本単価詳細一覧データを取得する
		public IEnumerable<BasicUnitPriceDetailDBEntity> SelectList(string basicUnitPriceCode)
		{
			#region SQL

			// Rows come back ordered by BasicUnitPriceSequence, so result order follows the
			// sequence numbers; a code with no rows gives an empty sequence.
			var query = new StringBuilder();

			query.Append("SELECT");
			query.Append(" MBUPD.BasicUnitPriceCode AS BasicUnitPriceCode,");
			query.Append(" MBUPD.BasicUnitPriceSequence AS BasicUnitPriceSequence,");
			query.Append(" MBUPD.BasicUnitPriceType AS BasicUnitPriceType,");
			query.Append(" MBUPD.Unit AS Unit,");
			query.Append(" MBUPD.UnitPrice AS UnitPrice,");
			query.Append(" MBUPD.UnitPriceType AS UnitPriceType,");
			query.Append(" MBUPD.IsNotSiteClosingCorrectionTarget AS IsNotSiteClosingCorrectionTarget,");
			query.Append(" MBUPD.Document AS Document,");
			query.Append(" MBUPD.SelectionUnitPrice AS SelectionUnitPrice,");
			query.Append(" MBUPD.UpdateDate AS UpdateDate,");
			query.Append(" MBUPD.Remarks AS Remarks");
			query.Append(" FROM M_BasicUnitPriceDetails MBUPD");
			query.Append(" WHERE MBUPD.BasicUnitPriceCode = @BasicUnitPriceCode");
			query.Append(" ORDER BY MBUPD.BasicUnitPriceSequence");

			#endregion

			var param = new
			{
				BasicUnitPriceCode = basicUnitPriceCode
			};

			return Connection.Query<BasicUnitPriceDetailDBEntity>(query.ToString(), param);
		}

		// 挿入を行う
		public Task<int> Insert(IList<BasicUnitPriceDetailDBEntity> entities, CancellationToken cancellationToken)
		{
			#region SQL

			var query = new StringBuilder();

			query.Append("INSERT INTO M_BasicUnitPriceDetails");
			// VALUES has no column list, so the eleven parameters must stay in the table's column
			// order; adding or moving a column in M_BasicUnitPriceDetails means editing this list
			// too.
			query.Append(" VALUES(");
			query.Append(" @BasicUnitPriceCode,");
			query.Append(" @BasicUnitPriceSequence,");
			query.Append(" @BasicUnitPriceType,");
			query.Append(" @Unit,");
			query.Append(" @UnitPrice,");
			query.Append(" @UnitPriceType,");
			query.Append(" @IsNotSiteClosingCorrectionTarget,");
			query.Append(" @Document,");
			query.Append(" @SelectionUnitPrice,");
			query.Append(" @UpdateDate,");
			query.Append(" @Remarks)");

			#endregion

			// Each entity is copied only to turn UpdateDate into text in yyyy/MM/dd form, which
			// drops the time part; all other values pass through as they are.
			var executeEntities = entities.Select(x => new
			{
				x.BasicUnitPriceCode,
				x.BasicUnitPriceSequence,
				x.BasicUnitPriceType,
				x.Unit,
				x.UnitPrice,
				x.UnitPriceType,
				x.IsNotSiteClosingCorrectionTarget,
				x.Document,
				x.SelectionUnitPrice,
				UpdateDate = x.UpdateDate.ToString("yyyy/MM/dd"),
				x.Remarks
			}).ToList();

			// Dapper runs the statement once per element of the list and the task yields the total
			// rows inserted; an empty list inserts nothing and yields 0.
			return Connection.ExecuteAsync(query.ToString(), executeEntities, Transaction, cancellationToken);
		}

		//▲===================================================================================
	}
}
