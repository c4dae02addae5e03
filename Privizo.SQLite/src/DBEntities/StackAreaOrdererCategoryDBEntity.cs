/*
 * Holds one orderer category row for stockpile areas, keyed by its code alone, with a name and a
 * display order, so each code can appear only once. The parameterless constructor lets Entity
 * Framework create instances when it reads rows, and the three-argument one builds a complete row
 * in a single call.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 盛土スパン発注機関区分情報テーブルAccessクラス
	/// </summary>
	public sealed class StackAreaOrdererCategoryDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 盛土スパン情報発注機関区分コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string StackAreaOrdererCategoryCode { get; set; }
		/// <summary>
		/// 盛土スパン情報発注機関区分名
		/// </summary>
		public string StackAreaOrdererCategoryName { get; set; }
		/// <summary>
		/// 表示順
		/// </summary>
		public long DisplayOrder { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public StackAreaOrdererCategoryDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="stackAreaOrdererCategoryCode"></param>
		/// <param name="stackAreaOrdererCategoryName"></param>
		/// <param name="displayOrder"></param>
		public StackAreaOrdererCategoryDBEntity(string stackAreaOrdererCategoryCode, string stackAreaOrdererCategoryName, long displayOrder)
		{
			// Values are stored as given, with no check for a null or empty code or name.
			this.StackAreaOrdererCategoryCode = stackAreaOrdererCategoryCode;
			this.StackAreaOrdererCategoryName = stackAreaOrdererCategoryName;
			this.DisplayOrder = displayOrder;
		}
	}
}
