using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料補正条件情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickCorrectionConditionDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickCode { get; set; }
		/// <summary>
		/// 積算資料補正条件通番
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public short CorrectionConditionSequence { get; set; }
		/// <summary>
		/// 積算資料補正条件補正対象単価構成通番
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short CorrectionTargetConstitutionSequence { get; set; }
		/// <summary>
		/// 積算資料補正条件補正対象基礎単価コード計算式
		/// </summary>
		public string CorrectionTargetBasicUnitPriceCodeFormula { get; set; }
		/// <summary>
		/// 積算資料補正条件補正コード計算式
		/// </summary>
		public string CorrectionCodeFormula { get; set; }
		/// <summary>
		/// 積算資料補正条件補正値計算式
		/// </summary>
		public string CorrectionValueFormula { get; set; }
	}
}
