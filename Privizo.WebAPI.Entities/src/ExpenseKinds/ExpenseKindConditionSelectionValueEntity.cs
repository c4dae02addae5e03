namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_条件_選択値
/// </summary>
public class ExpenseKindConditionSelectionValueEntity : CommonColumnEntity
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
	/// 含意条件コード
	/// </summary>
	public string ConditionCode { get; set; } = default!;

	/// <summary>
	/// Nodeが選択タイプのときのみ、存在する。
	/// 
	/// ノード
	/// </summary>
	public long Node { get; set; } = default!;

	/// <summary>
	/// 選択値
	/// </summary>
	public string SelectionValue { get; set; } = default!;
}
