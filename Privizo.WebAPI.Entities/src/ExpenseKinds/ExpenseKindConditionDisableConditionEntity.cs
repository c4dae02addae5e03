namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_条件_選択含意先
/// </summary>
public class ExpenseKindConditionDisableConditionEntity : CommonColumnEntity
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
	/// 選択含意先_通番
	/// </summary>
	public short DisableConditionSequence { get; set; } = default!;

	/// <summary>
	/// 選択含意先条件式
	/// </summary>
	public string DisableConditionFormula { get; set; } = default!;

	/// <summary>
	/// 含意条件コード
	/// </summary>
	public string DisableConditionCode { get; set; } = default!;

	/// <summary>
	/// 含意条件項目コード
	/// </summary>
	public string DisableConditionItemCode { get; set; } = default!;
}
