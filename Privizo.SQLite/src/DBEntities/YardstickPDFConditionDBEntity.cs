using Privizo.SQLite.DBEntities.Bases;

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料PDF条件情報テーブル 
	/// </summary>
	public class YardstickPDFConditionDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料コード
		/// </summary>
		public string YardstickCode { get; set; }
		/// <summary>
		/// 更新年月日
		/// </summary>
		[Column(TypeName = "datetime")]
		public DateTime UpdateDate { get; set; }
	}
}
