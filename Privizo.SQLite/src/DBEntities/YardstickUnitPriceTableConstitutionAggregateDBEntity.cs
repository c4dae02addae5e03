using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料単価表構成集約情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickUnitPriceTableConstitutionAggregateDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickCode { get; set; }
		/// <summary>
		/// 積算資料単価表構成集約通番
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public short ConstitutionAggregateSequence { get; set; }
		/// <summary>
		/// 積算資料単価表構成通番群
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short ConstitutionSequence { get; set; }
	}
}
