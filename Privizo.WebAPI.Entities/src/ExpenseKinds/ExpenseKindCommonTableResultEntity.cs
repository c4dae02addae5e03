using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_共通表Result
/// </summary>
public class ExpenseKindCommonTableResultEntity
{
	/// <summary>
	/// 経費工事費内訳書種類_共通表リスト
	/// </summary>
	public IList<ExpenseKindCommonTableEntity> ExpenseKindCommonTables { get; set; } = default!;

	/// <summary>
	/// 経費工事費内訳書種類_共通表セルリスト
	/// </summary>
	public IList<ExpenseKindCommonTableCellEntity> ExpenseKindCommonTableCells { get; set; } = default!;

	/// <summary>
	/// 経費工事費内訳書種類_共通表備考リスト
	/// </summary>
	public IList<ExpenseKindCommonTableRemarksEntity> ExpenseKindCommonTableRemarks { get; set; } = default!;
}
