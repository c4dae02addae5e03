using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.ExpenseKinds;

/// <summary>
/// 経費工事費内訳書種類Result
/// </summary>
public class ExpenseKindResultEntity
{
    /// <summary>
    /// 経費工事費内訳書種類_階層リスト
    /// </summary>
	public IList<ExpenseKindHierarchyEntity> ExpenseKindHierarchies { get; set; } = default!;

    /// <summary>
    /// 経費工事費内訳書種類リスト
    /// </summary>
	public IList<ExpenseKindEntity> ExpenseKinds { get; set; } = default!;
	
    /// <summary>
    /// 経費工事費内訳書種類_備考リスト
    /// </summary>
	public IList<ExpenseKindRemarksEntity> ExpenseKindRemarks { get; set; } = default!;

    /// <summary>
    /// 経費工事費内訳書種類_条件リスト
    /// </summary>
	public IList<ExpenseKindConditionEntity> ExpenseKindConditions { get; set; } = default!;

    /// <summary>
    /// 経費工事費内訳書種類_条件_選択値リスト
    /// </summary>
	public IList<ExpenseKindConditionSelectionValueEntity> ExpenseKindConditionSelectionValues { get; set; } = default!;

    /// <summary>
    /// 経費工事費内訳書種類_条件_入力値リスト
    /// </summary>
	public IList<ExpenseKindConditionInputValueEntity> ExpenseKindConditionInputValues { get; set; } = default!;

    /// <summary>
    /// 経費工事費内訳書種類_条件_選択含意先リスト
    /// </summary>
	public IList<ExpenseKindConditionDisableConditionEntity> ExpenseKindConditionDisableConditions { get; set; } = default!;

    /// <summary>
    /// 経費工事費内訳書種類_構成リスト
    /// </summary>
	public IList<ExpenseKindConstitutionEntity> ExpenseKindConstitutions { get; set; } = default!;

    /// <summary>
    /// 経費工事費内訳書種類_適用工種リスト
    /// </summary>
	public IList<ExpenseKindApplicationTypeEntity> ExpenseKindApplicationTypes { get; set; } = default!;
	
	/// <summary>
	/// 経費工事費内訳書種類_地域係数リスト
	/// </summary>
	public IList<ExpenseKindRandomCoefficientEntity> ExpenseKindRandomCoefficients { get; set; } = default!;
	
	/// <summary>
	/// 経費工事費内訳書種類_歩切り端数処理リスト
	/// </summary>
	public IList<ExpenseKindLimitPriceRoundFormulaEntity> ExpenseKindLimitPriceRoundFormulas { get; set; } = default!;
	
	/// <summary>
	/// 経費工事費内訳書種類_別冊集計リスト
	/// </summary>
	public IList<ExpenseKindToExpenseKindAggregateEntity> ExpenseKindsToExpenseKindAggregates { get; set; } = default!;
}
