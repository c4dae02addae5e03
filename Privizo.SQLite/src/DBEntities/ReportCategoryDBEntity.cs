/*
 * Holds one report category: a code, its name and a display order. The three-argument constructor
 * copies them without checks. The empty constructor leaves the code and name null and the order 0.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 様式分類情報のデータベースエンティティクラス
	/// </summary>
	public sealed class ReportCategoryDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ReportCategoryDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="reportCategoryCode">様式分類コード</param>
        /// <param name="reportCategoryName">様式分類名</param>
        /// <param name="displayOrder">表示順序</param>
        public ReportCategoryDBEntity(string reportCategoryCode, string reportCategoryName, long displayOrder)
        {
            // Code and name are both strings, so passing them swapped still compiles and stores
            // them crossed; null values are kept as given.
            this.ReportCategoryCode = reportCategoryCode;
            this.ReportCategoryName = reportCategoryName;
            this.DisplayOrder = displayOrder;
        }

        /// <summary>
        /// 様式分類コード
        /// </summary>
        public string ReportCategoryCode { get; set; }

        /// <summary>
        /// 様式分類名
        /// </summary>
        public string ReportCategoryName { get; set; }

        /// <summary>
        /// 表示順序
        /// </summary>
        public long DisplayOrder { get; set; }
    }
}
