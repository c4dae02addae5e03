using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単位情報テーブル Accessクラス
	/// </summary>
	public sealed class UnitDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 単位
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string Unit { get; set; }
		/// <summary>
		/// 表示順
		/// </summary>
		public long DisplayOrder { get; set; }
	}
}
