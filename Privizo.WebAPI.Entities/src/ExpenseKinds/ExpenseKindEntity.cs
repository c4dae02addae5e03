using System;

namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類
/// </summary>
public class ExpenseKindEntity : CommonColumnEntity
{
	/// <summary>
	/// 経費工事費内訳書種類_年度
	/// </summary>
	public string ExpenseKindYear { get; set; } = default!;

	/// <summary>
	/// 経費工事費内訳書種類_月
	/// </summary>
	public string ExpenseKindMonth { get; set; } = default!;

	/// <summary>
	/// 経費工事費内訳書種類_リビジョン
	/// </summary>
	public short ExpenseKindRevision { get; set; } = default!;

	/// <summary>
	/// 経費工事費内訳書種類_種類分類コード
	/// </summary>
	public string ExpenseKindCategoryCode { get; set; } = default!;

	/// <summary>
	/// 経費工事費内訳書種類_種類コード
	/// </summary>
	public string ExpenseKindCode { get; set; } = default!;

	/// <summary>
	/// 内訳書種類_項目名
	/// </summary>
	public string ExpenseKindName { get; set; } = default!;

	/// <summary>
	/// 内訳書種類カナ
	/// </summary>
	public string ExpenseKindNameKana { get; set; } = default!;

	/// <summary>
	/// 内訳書種類別名
	/// </summary>
	public string ExpenseKindNameAlias { get; set; } = default!;

	/// <summary>
	/// 内訳書種類_正規表現
	/// </summary>
	public string ExpenseKindNameRegex { get; set; } = default!;

	/// <summary>
	/// 内訳書規格名
	/// </summary>
	public string ExpenseKindStandardName { get; set; } = default!;

	/// <summary>
	/// 工期計算方法
	/// </summary>
	public short WorkPeriodCalculationMethod { get; set; } = default!;

	/// <summary>
	/// 資料
	/// </summary>
	public string Document { get; set; } = default!;

	/// <summary>
	/// 適用年版開始日
	/// </summary>
	public DateTime ApplicableYearVersionStartDate { get; set; } = default!;

	/// <summary>
	/// 適用年版終了日
	/// </summary>
	public DateTime ApplicableYearVersionEndDate { get; set; } = default!;

	/// <summary>
	/// 更新日時
	/// </summary>
	public DateTime UpdateDate { get; set; } = default!;

	/// <summary>
	/// 備考
	/// </summary>
	public string Remarks { get; set; } = default!;

	/// <summary>
	/// 発注者システム補助情報
	/// </summary>
	public string OrderingSourceAncillaryInformation { get; set; } = default!;

	/// <summary>
	/// 表示順
	/// </summary>
	public long DisplayOrder { get; set; } = default!;
}
