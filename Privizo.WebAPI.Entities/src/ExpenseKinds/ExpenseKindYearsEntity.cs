namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_年
/// </summary>
public class ExpenseKindYearsEntity : CommonColumnEntity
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
}
