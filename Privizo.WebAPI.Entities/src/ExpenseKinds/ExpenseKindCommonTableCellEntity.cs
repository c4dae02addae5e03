namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_共通表セル
/// </summary>
public class ExpenseKindCommonTableCellEntity : CommonColumnEntity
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
	/// 共通表セル
	/// </summary>
	public string CommonTableCell { get; set; } = default!;

	/// <summary>
	/// 共通表セル項目種別
	/// </summary>
	public short CommonTableCellType { get; set; } = default!;

	/// <summary>
	/// 共通表セル値
	/// </summary>
	public string CommonTableCellValue { get; set; } = default!;
}
