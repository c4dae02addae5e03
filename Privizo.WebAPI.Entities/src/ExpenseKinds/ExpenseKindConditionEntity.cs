namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類_条件
/// </summary>
public class ExpenseKindConditionEntity : CommonColumnEntity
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
	/// 含意条件コード
	/// </summary>
	public string ConditionCode { get; set; } = default!;

	/// <summary>
	/// 選択有効化形式ノード
	/// </summary>
	public long Node { get; set; } = default!;

	/// <summary>
	/// 親ノード
	/// </summary>
	public long ParentNode { get; set; } = default!;

	/// <summary>
	/// 含意条件項目コード
	/// </summary>
	public string ConditionItemCode { get; set; } = default!;

	/// <summary>
	/// 入力形式表示項目名
	/// </summary>
	/// <remarks>
	/// 内訳書の製作の条件項目のスロットのタイトル
	/// </remarks>
	public string ConditionTitle { get; set; } = default!;

	/// <summary>
	/// 入力形式表示項目名別名
	/// </summary>
	/// <remarks>
	/// PDF編集時に使われているスロットのタイトル
	/// </remarks>
	public string ConditionTitleAlias { get; set; } = default!;

	/// <summary>
	/// 入力形式表示項目名正規表現
	/// </summary>
	/// <remarks>
	/// PDF編集時の項目のタイトルに使われる可能正規表現
	/// </remarks>
	public string ConditionTitleRegex { get; set; } = default!;

	/// <summary>
	/// 入力形式種別
	/// </summary>
	/// <remarks>
	/// 選択、入力、固定表示の表示形式
	/// </remarks>
	public string InputType { get; set; } = default!;

	/// <summary>
	/// PDF編集不要
	/// </summary>
	/// <remarks>
	/// PDF編集の際に不要かどうか
	/// </remarks>
	public bool CanNotPDFMatching { get; set; } = default!;

	/// <summary>
	/// 推奨表示条件式
	/// </summary>
	/// <remarks>
	/// 推奨表示の条件式
	/// </remarks>
	public string RecommendFormula { get; set; } = default!;

	/// <summary>
	/// 注釈
	/// </summary>
	public string Annotation { get; set; } = default!;

	/// <summary>
	/// 表示順
	/// </summary>
	public long DisplayOrder { get; set; } = default!;
}
