/*
 * Immutable pairing of a supplied-goods row's constitution sequence and expense code with the
 * formula row that computes it. All values are fixed in the constructor.
 */
using System;
using Privizo.Entities;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details
{
	/// <summary>
	/// 支給品情報テーブルから得られた計算に必要な情報（計算情報タイプ）
	/// </summary>
	public class SuppliedGoodsCalculationInfo
	{
		/// <summary>
		/// 構成SEQ
		/// </summary>
		public int ConstitutionSequence { get; }

		/// <summary>
		/// 集計経費コード
		/// </summary>
		public string ExpenseKindAggregateCode { get; }

		/// <summary>
		/// 算出フォーミュラ
		/// </summary>
		public FormulaEntity Formula { get; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="constitutionSequence">構成SEQ</param>
		/// <param name="expenseKindAggregateCode">支給品経費項目コード</param>
		/// <param name="formula">算出フォーミュラクラス</param>
		public SuppliedGoodsCalculationInfo(int constitutionSequence, string expenseKindAggregateCode, FormulaEntity formula)
		{
			// The sequence is stored as given; zero or negative values are not checked.
			this.ConstitutionSequence = constitutionSequence;
			// Null code or formula throws, so consumers can rely on both being present.
			this.ExpenseKindAggregateCode = expenseKindAggregateCode ?? throw new ArgumentNullException();
			this.Formula = formula ?? throw new ArgumentNullException();
		}
	}
}
