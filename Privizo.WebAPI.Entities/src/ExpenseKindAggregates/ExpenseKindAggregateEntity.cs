namespace Privizo.WebAPI.Entities.ExpenseKindAggregates;

/// <summary>
/// 経費工事費内訳書種類_別冊集計
/// </summary>
public class ExpenseKindAggregateEntity : CommonColumnEntity
{
	/// <summary>
	/// 経費工事費内訳書種類_年度
	/// </summary>
	public string ExpenseKindAggregateYear { get; set; } = default!;
	
	/// <summary>
	/// 経費工事費内訳書種類_月
	/// </summary>
	public string ExpenseKindAggregateMonth { get; set; } = default!;
	
	/// <summary>
	/// 経費工事費内訳書種類_リビジョン
	/// </summary>
	public short ExpenseKindAggregateRevision { get; set; } = default!;
	
	/// <summary>
	/// 経費工事費内訳書種類_別冊集計コード
	/// </summary>
	public string ExpenseKindAggregateCode { get; set; } = default!;
	
	/// <summary>
	/// 経費工事費内訳書種類_別冊集計名
	/// </summary>
	public string ExpenseKindAggregateName { get; set; } = default!;
	
	/// <summary>
	/// 備考
	/// </summary>
	public string Remarks { get; set; } = default!;
	
	/// <summary>
	/// 表示順
	/// </summary>
	public long DisplayOrder { get; set; } = default!;
	
	/// <summary>
	/// 経費工事費内訳書種類_別冊集計型
	/// </summary>
	public short ExpenseKindAggregateType { get; set; } = default!;
}
