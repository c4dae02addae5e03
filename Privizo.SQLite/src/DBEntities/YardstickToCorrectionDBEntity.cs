using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料積算資料補正情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickToCorrectionDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickCode { get; set; }
		/// <summary>
		/// 積算資料積算資料補正コード
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string CorrectionCode { get; set; }
		/// <summary>
		/// 積算資料積算資料補正積算資料デフォルト選択情報
		/// </summary>
		public string DefaultSetting { get; set; }
		/// <summary>
		/// 積算資料積算資料補正積算資料デフォルト選択値
		/// </summary>
		public string DefaultSettingValue { get; set; }
	}
}
