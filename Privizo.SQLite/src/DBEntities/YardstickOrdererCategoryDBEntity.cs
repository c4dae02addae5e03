/*
 * Holds one orderer category for estimation standards, keyed by the code alone, with a name and a
 * display order. The parameterless constructor lets Entity Framework create instances when reading
 * rows, and the other builds a complete row in a single call.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 積算資料発注機関情報テーブルAccessクラス
	/// </summary>
	public sealed class YardstickOrdererCategoryDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 積算資料積算資料発注機関区分
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string YardstickOrdererCategoryCode { get; set; }
		/// <summary>
		/// 積算資料積算資料発注機関区分名
		/// </summary>
		public string YardstickOrdererCategoryName { get; set; }
		/// <summary>
		/// 表示順
		/// </summary>
		public long DisplayOrder { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public YardstickOrdererCategoryDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="yardstickOrdererCategoryCode"></param>
		/// <param name="yardstickOrdererCategoryName"></param>
		/// <param name="displayOrder"></param>
		public YardstickOrdererCategoryDBEntity(string yardstickOrdererCategoryCode, string yardstickOrdererCategoryName, long displayOrder)
		{
			// Assigns the three values unchanged; a duplicate code would clash on the primary key
			// when saved.
			YardstickOrdererCategoryCode = yardstickOrdererCategoryCode;
			YardstickOrdererCategoryName = yardstickOrdererCategoryName;
			DisplayOrder = displayOrder;
		}
	}
}
