using Privizo.Types;

namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_構成
/// </summary>
public class ExpenseKindConstitutionEntity : CommonColumnEntity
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
	/// 構成_通番
	/// </summary>
	public short ConstitutionSequence { get; set; } = default!;

	/// <summary>
	/// 経費工事費内訳書種類項目コード
	/// </summary>
	public string ExpenseKindItemCode { get; set; } = default!;

	/// <summary>
	/// 施工体制
	/// </summary>
	public short ExpenseKindItemLevel { get; set; } = default!;

	/// <summary>
	/// 内訳書種類_項目名
	/// </summary>
	public string ExpenseKindItemName { get; set; } = default!;

	/// <summary>
	/// 合算対象種別
	/// </summary>
	public CombineType CombineAdditionTargetType;

	/// <summary>
	/// みなし配賦対象区分
	/// </summary>
	public bool IsDeemedAssignLine;

	/// <summary>
	/// 単一参照区分
	/// </summary>
	public bool IsReferSingleColumn;

	/// <summary>
	/// 工事原価構成区分
	/// </summary>
	public ConstructionCostConstitutionType ConstructionCostConstitutionType { get; set; } = default!;

	/// <summary>
	/// 非表示条件式
	/// </summary>
	public string HiddenFormula { get; set; } = default!;

	/// <summary>
	/// 内訳書種類項目式
	/// </summary>
	public string Formula { get; set; } = default!;

	/// <summary>
	/// 端数処理式
	/// </summary>
	public string RoundFormula { get; set; } = default!;

	/// <summary>
	/// 注釈表示条件式
	/// </summary>
	public string CommentFormula { get; set; } = default!;

	/// <summary>
	/// 注釈端数処理式
	/// </summary>
	public string CommentRoundFormula { get; set; } = default!;

	/// <summary>
	/// 工期地域別加算額係数式
	/// </summary>
	public string ConstructionPriceAdjustmentSequenceFormula { get; set; } = default!;

	/// <summary>
	/// 工期地域加算最低金額値下限
	/// </summary>
	public decimal ConstructionPriceAdjustmentMinimumLimit { get; set; } = default!;

	/// <summary>
	/// 編集可能区分
	/// </summary>
	public ExpenseItemEditableType EditableType;

	/// <summary>
	/// 非表示区分
	/// </summary>
	public bool IsHiddenReportMainAreaItem;

	/// <summary>
	/// 非表示区分
	/// </summary>
	public bool IsHiddenReportNotMainAreaItem;

	/// <summary>
	/// 備考
	/// </summary>
	public string Remarks { get; set; } = default!;

	/// <summary>
	/// 表示順
	/// </summary>
	public long DisplayOrder { get; set; } = default!;
}
