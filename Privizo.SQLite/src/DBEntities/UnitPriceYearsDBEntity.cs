/*
 * Lists the year, month and revision combinations available for each unit price district. The
 * district code comes first in the four-part primary key, so the same version may appear once for
 * each district. IsOldData marks a row as past data.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報年度情報テーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceYearsDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 単価地区情報単価地区コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string UnitPriceDistrictCode { get; set; }
		/// <summary>
		/// 単価地区情報年度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string UnitPriceYear { get; set; }
		/// <summary>
		/// 実質単価地区情報月度
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public string UnitPriceMonth { get; set; }
		/// <summary>
		/// 実質単価地区情報リビジョン
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public short UnitPriceRevision { get; set; }
		/// <summary>
		/// 過去データ
		/// </summary>
		public bool IsOldData { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceYearsDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="unitPriceDistrictCode"></param>
		/// <param name="unitPriceYear"></param>
		/// <param name="unitPriceMonth"></param>
		/// <param name="unitPriceRevision"></param>
		public UnitPriceYearsDBEntity(string unitPriceDistrictCode, string unitPriceYear, string unitPriceMonth, short unitPriceRevision)
		{
			// Fills only the four key parts. IsOldData is not set here, so it stays false unless
			// assigned afterwards.
			UnitPriceDistrictCode = unitPriceDistrictCode;
			UnitPriceYear = unitPriceYear;
			UnitPriceMonth = unitPriceMonth;
			UnitPriceRevision = unitPriceRevision;
		}
	}
}
