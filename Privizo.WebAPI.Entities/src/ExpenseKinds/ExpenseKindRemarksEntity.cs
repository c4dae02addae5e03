namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_備考
/// </summary>
public class ExpenseKindRemarksEntity : CommonColumnEntity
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
	/// 内訳書種類_備考_通番
	/// </summary>
	public short ExpenseKindRemarksSequence { get; set; } = default!;
	
	/// <summary>
	/// 備考
	/// </summary>
	public string Remarks { get; set; } = default!;
}
