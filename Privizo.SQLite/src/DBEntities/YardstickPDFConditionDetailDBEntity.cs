using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料PDF条件詳細情報テーブル 
	/// </summary>
	public class YardstickPDFConditionDetailDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料コード
		/// </summary>
		public string YardstickCode { get; set; }
		/// <summary>
		/// 条件連番
		/// </summary>
		public short ConditionSequence { get; set; }
		/// <summary>
		/// 条件コード
		/// </summary>
		public string ConditionCode { get; set; }
		/// <summary>
		/// 条件項目コード
		/// </summary>
		public string ConditionItemCode { get; set; }
		/// <summary>
		/// 条件名正規表現
		/// </summary>
		[Column(TypeName = "varchar(1024)")]
		public string ConditionTitleRegex { get; set; }
	}
}
