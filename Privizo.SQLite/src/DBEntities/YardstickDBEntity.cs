using Privizo.SQLite.DBEntities.Bases;

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickCode { get; set; }
		/// <summary>
		/// 積算資料単価表示コード
		/// </summary>
		public string YardstickDisplayCode { get; set; }
		/// <summary>
		/// 積算資料積算資料名称
		/// </summary>
		public string YardstickName { get; set; }
		/// <summary>
		/// 積算資料積算資料名称かな
		/// </summary>
		public string YardstickNameKana { get; set; }
		/// <summary>
		/// 積算資料積算資料名称別名
		/// </summary>
		public string YardstickNameAlias { get; set; }
		/// <summary>
		/// 積算資料積算資料標準名称
		/// </summary>
		public string YardstickStandardName { get; set; }
		/// <summary>
		/// 積算資料積算資料種別
		/// </summary>
		public short PriceTableType { get; set; }
		/// <summary>
		/// 積算資料単位計算式
		/// </summary>
		public string UnitFormula { get; set; }
		/// <summary>
		/// 積算資料積算資料単価端数処理計算式
		/// </summary>
		public string UnitPriceRoundFormula { get; set; }
		/// <summary>
		/// 積算資料資料
		/// </summary>
		public string Document { get; set; }
		/// <summary>
		/// 積算資料積算資料更新日
		/// </summary>
		[Column(TypeName = "datetime")]
		public DateTime UpdateDate { get; set; }
		/// <summary>
		/// 積算資料積算資料公表年月日
		/// </summary>
		[Column(TypeName = "datetime")]
		public DateTime StatementYearMonth { get; set; }
		/// <summary>
		/// 積算資料積算資料備考
		/// </summary>
		public string Remarks { get; set; }
		/// <summary>
		/// 積算資料積算資料表示順
		/// </summary>
		public long DisplayOrder { get; set; }
	}
}
