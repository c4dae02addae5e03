/*
 * Holds one category of the estimation standard classification, keyed by the category code alone,
 * with a name and a display order. The empty constructor lets Entity Framework create instances
 * when reading rows, and the other fills all three columns at once.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料2012年改定体系情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickStandardCategoryDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料2012年改定体系区分
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickStandardCategoryCode { get; set; }
		/// <summary>
		/// 積算資料積算資料2012年改定体系区分名
		/// </summary>
		public string YardstickStandardCategoryName { get; set; }
		/// <summary>
		/// 表示順
		/// </summary>
		public long DisplayOrder { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public YardstickStandardCategoryDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="yardstickStandardCategoryCode"></param>
		/// <param name="yardstickStandardCategoryName"></param>
		/// <param name="displayOrder"></param>
		public YardstickStandardCategoryDBEntity(string yardstickStandardCategoryCode, string yardstickStandardCategoryName, long displayOrder)
		{
			// Stores the code, name and display order as passed, with no validation and no default
			// values.
			YardstickStandardCategoryCode = yardstickStandardCategoryCode;
			YardstickStandardCategoryName = yardstickStandardCategoryName;
			DisplayOrder = displayOrder;
		}
	}
}
