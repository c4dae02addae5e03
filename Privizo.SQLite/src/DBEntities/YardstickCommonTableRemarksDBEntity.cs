using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料共通表備考情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickCommonTableRemarksDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料共通表コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string CommonTableCode { get; set; }
		/// <summary>
		/// 積算資料共通表備考通番
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public short CommonTableRemarksSequence { get; set; }
		/// <summary>
		/// 備考
		/// </summary>
		public string Remarks { get; set; }
	}
}
