/*
 * Reads one supplied-goods row of a construction package and turns its selection formula into a
 * formula row. The constructor rejects a missing entity, item key, expense code or formula.
 * ToFormulaEntity pairs the formula with a caller-chosen row number and "{0}" rounding, so the
 * computed unit price passes through unchanged.
 */
using System;
using Privizo.Entities;
using Privizo.SQLite.DBEntities;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.ConstructionPackages
{
	/// <summary>
	/// 構成表内情報（支給品）から計算に必要な情報を抽出する
	/// </summary>
	public class SuppliedGoodsSelectionEntity
	{
		/// <summary>
		/// 構成SEQ
		/// </summary>
		public long ConstitutionSequence { get; private set; }

		/// <summary>
		/// 構成アイテム分類区分
		/// </summary>
		public ConstructionPackageDetailType ConstitutionItemKey { get; private set; }

		/// <summary>
		/// 集計経費項目コード
		/// </summary>
		public string ExpenseKindAggregateCode { get; private set; }

		/// <summary>
		/// 算出式
		/// </summary>
		public string SelectionFormula { get; private set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="dbEntity">DBエンティティ</param>
		public SuppliedGoodsSelectionEntity(ConstructionPackageSuppliedGoodsSelectionDBEntity dbEntity)
		{
			// The entity is checked first, so the field reads below cannot fail on it.
			if (dbEntity == null)
			{
				throw new ArgumentNullException();
			}

			this.ConstitutionSequence = dbEntity.ConstitutionSequence;
			// A null item key throws before it is converted to ConstructionPackageDetailType.
			this.ConstitutionItemKey = (dbEntity.ConstitutionItemKey ?? throw new ArgumentNullException()).ToConstructionPackageDetailType();
			this.ExpenseKindAggregateCode = dbEntity.ExpenseKindAggregateCode ?? throw new ArgumentNullException();
			// A null formula is rejected here, so every formula row built later has a formula.
			this.SelectionFormula = dbEntity.SelectionFormula ?? throw new ArgumentNullException();
		}

		/// <summary>
		/// 計算に利用するフォーミュラを変換する
		/// </summary>
		/// <returns>計算に利用するフォーミュラ</returns>
		public FormulaEntity ToFormulaEntity(int rowNumber)
		{
			// 算出式は本処理は単価のみを対象に行う処理で、出力結果は常に単価であるという前提で、
			// 求められた単価をそのままフォーミュラ計算に渡せるよう穴埋め式を指定する。
			var result = new FormulaEntity(rowNumber, this.SelectionFormula, "{0}");
			// A new row is built on each call. Its number is whatever the caller passes, not
			// ConstitutionSequence.
			return result;
		}
	}
}
