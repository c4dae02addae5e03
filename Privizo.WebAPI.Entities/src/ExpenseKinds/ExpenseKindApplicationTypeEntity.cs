namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_適用工種
/// </summary>
public class ExpenseKindApplicationTypeEntity : CommonColumnEntity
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
	/// 内訳書種類_順序
	/// </summary>
	public short Sequence { get; set; } = default!;

	/// <summary>
	/// 適用工種名
	/// </summary>
	public string ApplicationTypeName { get; set; } = default!;
}
