namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_階層
/// </summary>
public class ExpenseKindHierarchyEntity : CommonColumnEntity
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
	/// ノード
	/// </summary>
	public long Node { get; set; } = default!;

	/// <summary>
	/// 親ノード
	/// </summary>
	public long ParentNode { get; set; } = default!;

	/// <summary>
	/// 要素種別
	/// </summary>
	public short ElementType { get; set; } = default!;

	/// <summary>
	/// カテゴリコード
	/// </summary>
	public string CategoryCode { get; set; } = default!;

	/// <summary>
	/// カテゴリ名
	/// </summary>
	public string CategoryName { get; set; } = default!;

	/// <summary>
	/// 経費工事費内訳書種類項目コード
	/// </summary>
	public string ExpenseKindCode { get; set; } = default!;

	/// <summary>
	/// 順序
	/// </summary>
	public long DisplayOrder { get; set; } = default!;
}
