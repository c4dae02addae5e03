/*
 * Holds the quantity and unit price rounding formulas of one price table header and turns them
 * into the numbered formula rows used to recalculate the header's unit price. A derived class
 * supplies the two rounding formulas through the abstract getters. Its constructor must call
 * SetParameters once its own round setting is stored. GetSurveyUnitPriceFormulas then chains the
 * rows: each later row refers to the previous one by its row number in brackets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Common.Utility;
using Privizo.Entities;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details
{
	/// <summary>
	/// 代価表の各種情報（選択式）から計算に必要な情報を抽出する基底抽象クラス
	/// （代価表ヘッダ版）
	/// </summary>
	public abstract class BasePriceTableHeaderCalculationEntity
	{
		/// <summary>
		/// Set once by the constructor and never null, because a null header is rejected there.
		/// </summary>
		public PriceTablePriceTableSelectionEntity PriceTableHeader { get; protected set; }

		/// <summary>
		/// 数量式
		/// </summary>
		public string SurveyQuantityFormula { get; protected set; }

		/// <summary>
		/// 単価丸め式（材令ごと）
		/// </summary>
		public string SourceSurveyUnitPriceRoundFormula { get; protected set; }

		/// <summary>
		/// 単価丸め式
		/// </summary>
		public string SurveyUnitPriceRoundFormula { get; set; }

		/// <summary>
		/// 単価共通丸め式
		/// </summary>
		public string SurveyUnitPriceCommonRoundFormula { get; protected set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="header">代価表ヘッダ各種選択クエリー結果</param>
		public BasePriceTableHeaderCalculationEntity(PriceTablePriceTableSelectionEntity header)
		{
			// Only the header is stored here; the formula properties stay null until the derived
			// constructor calls SetParameters.
			this.PriceTableHeader = header ?? throw new ArgumentNullException();
		}

		/// <summary>
		///【単価再計算用】代価表ヘッダの丸め式を計算式に変換した値を取得する
		/// </summary>
		public FormulaEntity GetCalculationSurveyUnitPriceRoundFormula()
		{
			// Uses the untouched per-age formula from SourceSurveyUnitPriceRoundFormula, not the
			// settable SurveyUnitPriceRoundFormula. It is always row 1, with "{0}" as its
			// rounding.
			return CalculatorUtility.CreateFormulaEntity(1, this.SourceSurveyUnitPriceRoundFormula, "{0}");
		}

		/// <summary>
		///【単価再計算用】単価再計算エントリーポイント
		/// </summary>
		/// <param name="unitPrice">算出単価</param>
		public IEnumerable<FormulaEntity> GetSurveyUnitPriceFormulas(decimal unitPrice)
		{
			// The counter is pre-incremented before each row, so the rows are numbered from 1.
			// Because the method is an iterator, nothing here runs, and the NotSupportedException
			// is not thrown, until the caller enumerates the result.
			var destinationFormulaRowNumber = 0;
			var correctionFormulaSources = CalculatorUtility.GetCorrectionFormulaSources(this.PriceTableHeader, CorrectionTargetType.UnitPrice);
			string correctedFormulaString;
			string commonCalculateFormula;

			if (correctionFormulaSources.Any())
			{
				// Any market unit price correction aborts the whole enumeration.
				if (correctionFormulaSources.Any(x => x.Type == CoefficientRoundCalculationType.MarketUnitPrice))
				{
					throw new NotSupportedException("代価表ヘッダに対する市場単価系補正は未サポート");
				}

				// 「会社集計単価」系補正
				var normalFormula = correctionFormulaSources.SingleOrDefault(x => x.Type == CoefficientRoundCalculationType.Normal);

				// If more than one Normal source exists, SingleOrDefault throws.
				yield return CalculatorUtility.CreateFormulaEntity(++destinationFormulaRowNumber, normalFormula.Formula, normalFormula.RoundFormula);
			}

			// The header's own rounding formula and the common rounding formula are resolved
			// together into the pair of rounding strings used by the next two rows.
			string roundFormula;
			(roundFormula, commonCalculateFormula) = Utility.ResolveRoundFormulas(this.SurveyUnitPriceRoundFormula, this.SurveyUnitPriceCommonRoundFormula);

			// Example with one correction: row 1 is the correction, and row 2 combines the unit
			// price text with "[1]". Without a correction, the reference is empty and the unit
			// price row becomes row 1.
			var priceCalculateString = correctionFormulaSources.Any() ? $"[{destinationFormulaRowNumber}]" : String.Empty;
			correctedFormulaString = CalculatorUtility.CreateCorrectedFormulaString(unitPrice.ToString(), priceCalculateString);
			yield return CalculatorUtility.CreateFormulaEntity(++destinationFormulaRowNumber, correctedFormulaString, roundFormula);

			// The last row takes the previous row's result and applies only the common rounding.
			// The rows are therefore 1 to 3 with a correction and 1 to 2 without.
			var commonCalculateString = $"[{destinationFormulaRowNumber}]";
			yield return CalculatorUtility.CreateFormulaEntity(++destinationFormulaRowNumber, commonCalculateString, commonCalculateFormula);
		}

		/// <summary>
		/// Must run after the derived class has stored its round setting, because the abstract
		/// getters read that setting.
		/// </summary>
		protected void SetParameters()
		{
			// 数量式
			this.SurveyQuantityFormula = this.PriceTableHeader.QuantitySurveyFormula;

			// 単価丸め
			this.SourceSurveyUnitPriceRoundFormula = this.GetSurveyUnitPriceRoundFormula();
			// Starts as a copy of the source formula. Only the public setter can change it later,
			// while SourceSurveyUnitPriceRoundFormula keeps the value read here.
			this.SurveyUnitPriceRoundFormula = this.SourceSurveyUnitPriceRoundFormula;
			this.SurveyUnitPriceCommonRoundFormula = this.GetSurveyUnitPriceCommonRoundFormula();
		}

		protected abstract string GetSurveyUnitPriceRoundFormula();
		protected abstract string GetSurveyUnitPriceCommonRoundFormula();
	}
}
