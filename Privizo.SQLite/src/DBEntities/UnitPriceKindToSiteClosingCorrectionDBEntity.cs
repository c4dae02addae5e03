/*
 * Lists site management expense correction data versions, one row per year, month, revision and
 * orderer category code, and all four make up the primary key in that order. The same year, month
 * and revision can therefore appear once per orderer category, for example once for each of two
 * categories. The parameterless constructor lets Entity Framework create instances when it reads
 * rows.
 */
using Privizo.SQLite.DBEntities.Bases;

using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;


namespace Privizo.SQLite.DBEntities
{
	/// <summary>
	/// 単価地区情報現場管理費補正情報テーブルAccessクラス
	/// </summary>
	public sealed class UnitPriceKindToSiteClosingCorrectionDBEntity : BaseDBEntity
	{
		/// <summary>
		/// 現場管理費補正年度
		/// </summary>
		[Key]
		[Column(Order = 0)]
		public string SiteClosingCorrectionYear { get; set; }
		/// <summary>
		/// 現場管理費補正月度
		/// </summary>
		[Key]
		[Column(Order = 1)]
		public string SiteClosingCorrectionMonth { get; set; }
		/// <summary>
		/// 現場管理費補正リビジョン
		/// </summary>
		[Key]
		[Column(Order = 2)]
		public short SiteClosingCorrectionRevision { get; set; }
		/// <summary>
		/// 現場管理費補正発注機関区分コード
		/// </summary>
		[Key]
		[Column(Order = 3)]
		public string SiteClosingCorrectionOrdererCategoryCode { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public UnitPriceKindToSiteClosingCorrectionDBEntity() { }
		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="siteClosingCorrectionYear"></param>
		/// <param name="siteClosingCorrectionMonth"></param>
		/// <param name="siteClosingCorrectionRevision"></param>
		/// <param name="siteClosingCorrectionOrdererCategoryCode"></param>
		public UnitPriceKindToSiteClosingCorrectionDBEntity(string siteClosingCorrectionYear, string siteClosingCorrectionMonth, short siteClosingCorrectionRevision, string siteClosingCorrectionOrdererCategoryCode)
		{
			// Copies the four key parts in order, with no check for null or empty values.
			SiteClosingCorrectionYear = siteClosingCorrectionYear;
			SiteClosingCorrectionMonth = siteClosingCorrectionMonth;
			SiteClosingCorrectionRevision = siteClosingCorrectionRevision;
			SiteClosingCorrectionOrdererCategoryCode = siteClosingCorrectionOrdererCategoryCode;
		}
	}
}
