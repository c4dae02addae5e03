using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料共通表セル情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickCommonTableCellDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料共通表コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string CommonTableCode { get; set; }
		/// <summary>
		/// 積算資料共通表セル
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string CommonTableCell { get; set; }
		/// <summary>
		/// 積算資料共通表セル種類
		/// </summary>
		public short CommonTableCellType { get; set; }
		/// <summary>
		/// 積算資料共通表セル値
		/// </summary>
		public string CommonTableCellValue { get; set; }
	}
}
