namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_条件_入力値
/// </summary>
public class ExpenseKindConditionInputValueEntity : CommonColumnEntity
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
	/// Nodeが入力タイプのときのみ、存在する。
	/// 
	/// ノード
	/// </summary>
	public long Node { get; set; } = default!;

	/// <summary>
	/// 入力値デフォルト式
	/// </summary>
	public string DefaultInputValueFormula { get; set; } = default!;

	/// <summary>
	/// 入力値表示文字式
	/// </summary>
	public string PlaceHolderValueFormula { get; set; } = default!;

	/// <summary>
	/// 入力チェック式
	/// </summary>
	public string InputCheckFormula { get; set; } = default!;
}
