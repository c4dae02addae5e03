namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_別冊集計
/// </summary>
public sealed class ExpenseKindToExpenseKindAggregateEntity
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
	/// 経費工事費内訳書種類項目コード
	/// </summary>
	public string ExpenseKindCode { get; set; } = default!;
	
	/// <summary>
	/// 経費工事費内訳書種類_別冊集計コード
	/// </summary>
	public string ExpenseKindAggregateCode { get; set; } = default!;
}
