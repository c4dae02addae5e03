namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_地域係数
/// </summary>
public class ExpenseKindRandomCoefficientEntity : CommonColumnEntity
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
	/// 地域係数種別
	/// </summary>
	/// <remarks>
	/// 例えば3倍とかの地域係数の意味
	/// </remarks>
	public short CoefficientSequence { get; set; } = default!;
	
	/// <summary>
	/// 地域係数
	/// </summary>
	public decimal Coefficient { get; set; } = default!;
}
