using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料備考情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickRemarksDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickCode { get; set; }
		/// <summary>
		/// 積算資料積算資料備考通番
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public short YardstickRemarksSequence { get; set; }
		/// <summary>
		/// 備考
		/// </summary>
		public string Remarks { get; set; }
	}
}
