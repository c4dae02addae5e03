/*
 * Holds one unit price district row, keyed by the district code alone, with a name and a display
 * order. The empty constructor lets Entity Framework create instances when reading rows, and the
 * other fills all three columns at once.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報テーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceDistrictDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 単価地区情報単価地区コード
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string UnitPriceDistrictCode { get; set; }
		/// <summary>
		/// 単価地区情報単価地区名
		/// </summary>
		public string UnitPriceDistrictName { get; set; }
		/// <summary>
		/// 表示順
		/// </summary>
		public long DisplayOrder { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceDistrictDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="unitPriceDistrictCode"></param>
		/// <param name="unitPriceDistrictName"></param>
		/// <param name="displayOrder"></param>
		public UnitPriceDistrictDBEntity(string unitPriceDistrictCode, string unitPriceDistrictName, long displayOrder)
		{
			// Assigns the values as given; nothing here checks the code for null or for duplicates
			// before saving.
			UnitPriceDistrictCode = unitPriceDistrictCode;
			UnitPriceDistrictName = unitPriceDistrictName;
			DisplayOrder = displayOrder;
		}
	}
}
