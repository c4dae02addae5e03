/*
 * Lists the available correction data versions, one row per year, month and revision. Those three
 * values make up the whole primary key, in that order, and the table has no other column. The
 * parameterless constructor lets Entity Framework create instances when it reads rows.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報体系処理区分テーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceKindToCorrectionDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 補正年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string CorrectionYear { get; set; }
		/// <summary>
		/// 補正月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string CorrectionMonth { get; set; }
		/// <summary>
		/// 補正リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short CorrectionRevision { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceKindToCorrectionDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="correctionYear"></param>
		/// <param name="correctionMonth"></param>
		/// <param name="correctionRevision"></param>
		public UnitPriceKindToCorrectionDBEntity(string correctionYear, string correctionMonth, short correctionRevision)
		{
			// Stores the three key parts exactly as passed, with no checks.
			CorrectionYear = correctionYear;
			CorrectionMonth = correctionMonth;
			CorrectionRevision = correctionRevision;
		}
	}
}
