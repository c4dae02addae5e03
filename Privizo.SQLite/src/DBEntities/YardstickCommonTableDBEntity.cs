using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料共通表情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickCommonTableDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料共通表コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string CommonTableCode { get; set; }
		/// <summary>
		/// 積算資料共通表番号
		/// </summary>
		public string CommonTableNumber { get; set; }
		/// <summary>
		/// 積算資料共通表名称
		/// </summary>
		public string CommonTableTitle { get; set; }
		/// <summary>
		/// 表示順
		/// </summary>
		public long DisplayOrder { get; set; }
	}
}
