namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_分類
/// </summary>
public class ExpenseKindCategoryEntity : CommonColumnEntity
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
	/// 内訳書種類_分類名
	/// </summary>
	public string ExpenseKindCategoryName { get; set; } = default!;

	/// <summary>
	/// 表示順
	/// </summary>
	public long DisplayOrder { get; set; } = default!;
}
