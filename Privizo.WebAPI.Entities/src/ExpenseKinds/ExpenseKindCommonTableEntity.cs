namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_共通表
/// </summary>
public class ExpenseKindCommonTableEntity : CommonColumnEntity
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
	/// 共通表コード
	/// </summary>
	public string CommonTableCode { get; set; } = default!;

	/// <summary>
	/// 共通表番号
	/// </summary>
	public string CommonTableNumber { get; set; } = default!;

	/// <summary>
	/// 共通表題名
	/// </summary>
	public string CommonTableTitle { get; set; } = default!;

	/// <summary>
	/// 表示順
	/// </summary>
	public long DisplayOrder { get; set; } = default!;
}
