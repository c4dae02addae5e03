/*
 * Holds one orderer category for site closing correction: a code, a name and a flag for whether
 * the estimate area is enabled. The three-argument constructor copies them unchanged. The
 * parameterless one leaves the code and name null and the flag false.
 */
using Privizo.SQLite.DBEntities.Bases;

namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 現場終い補正現場終い対象発注者区分のデータベースエンティティクラス
	/// </summary>
	public sealed class SiteClosingCorrectionOrdererCategoryDBEntity
		: BaseDBEntity
	{
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SiteClosingCorrectionOrdererCategoryDBEntity()
        {
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="siteClosingCorrectionOrdererCategoryCode">現場終い補正現場終い対象発注者コード</param>
        /// <param name="siteClosingCorrectionOrdererCategoryName">現場終い補正現場終い対象発注者名称</param>
        /// <param name="estimateAreaEnabled">見積対象エリア有効フラグ</param>
        public SiteClosingCorrectionOrdererCategoryDBEntity(string siteClosingCorrectionOrdererCategoryCode, string siteClosingCorrectionOrdererCategoryName, bool estimateAreaEnabled)
        {
            // Code and name are both strings, so passing them swapped still compiles. The bool
            // comes last and cannot be swapped with either of them without a compile error.
            this.SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode;
            this.SiteClosingCorrectionOrdererCategoryName = siteClosingCorrectionOrdererCategoryName;
            // The flag is false after the empty constructor, so an instance filled property by
            // property has the estimate area disabled until the flag is set.
            this.EstimateAreaEnabled = estimateAreaEnabled;
        }

        /// <summary>
        /// 現場終い補正現場終い対象発注者コード
        /// </summary>
        public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

        /// <summary>
        /// 現場終い補正現場終い対象発注者名称
        /// </summary>
        public string SiteClosingCorrectionOrdererCategoryName { get; set; }

        /// <summary>
        /// 見積対象エリア有効フラグ
        /// </summary>
        public bool EstimateAreaEnabled { get; set; }
    }
}
