/*
 * Computes a stack's final unit price, and for IBasicUnitPriceCore stacks also its base unit
 * price, from one numbered formula set evaluated in a single CalculateExecutor run. The
 * constructor defaults the round formats and then calls Execute, which fills UnitPriceResult and
 * BaseUnitPriceResult. Each price passes through four-row steps: conversion, correction multiply
 * with correction rounding, individual rounding, and common rounding. Priority-0 and market
 * corrections give the first step's multiplier. Each higher priority adds a step that reads the
 * previous step's common-rounded row, and a selected unit price correction adds a final step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Privizo.Common.Calculator.Calculators;
using Privizo.Common.Calculator.Factors;
using Privizo.Common.Calculator.Formulas;
using Privizo.Common.Utility;
using Privizo.Core.CalculationModels.UnitPrice.CalculationEntities;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Core.CalculationModels.UnitPrice
{
	/// <summary>
	///     単価計算結果
	/// </summary>
	public sealed class UnitPriceCalculationModel : BaseCalculationModel
	{
		#region コンストラクタ

		/// <summary>
		///     単価計算結果
		/// </summary>
		/// <param name="stack">スタック</param>
		/// <param name="commonRoundFormula">実額丸め方法</param>
		/// <param name="marketUnitPriceCoefficientRoundFormula">市場単価補正係数丸め方法</param>
		/// <param name="unitPriceCorrectionRoundFormula">単価補正丸め方法</param>
		public UnitPriceCalculationModel(StackEntity stack, string commonRoundFormula, string marketUnitPriceCoefficientRoundFormula, string unitPriceCorrectionRoundFormula)
		{
			// A null stack throws, and every other format falls back to the pass-through {0} when
			// it is null or empty. Execute runs last because it reads all four properties.
			Stack = stack ?? throw new ArgumentException();
			CommonRoundFormula = string.IsNullOrEmpty(commonRoundFormula) ? "{0}" : commonRoundFormula;
			MarketUnitPriceCoefficientRoundFormula = string.IsNullOrEmpty(marketUnitPriceCoefficientRoundFormula) ? "{0}" : marketUnitPriceCoefficientRoundFormula;
			UnitPriceCorrectionRoundFormula = string.IsNullOrEmpty(unitPriceCorrectionRoundFormula) ? "{0}" : unitPriceCorrectionRoundFormula;
			Execute();
		}
		#endregion

		#region プロパティ

		/// <summary>
		///     スタック
		/// </summary>
		public StackEntity Stack { get; }

		/// <summary>
		///     実額丸め方法
		/// </summary>
		public string CommonRoundFormula { get; }

		/// <summary>
		///     市場単価補正係数丸め方法
		/// </summary>
		public string MarketUnitPriceCoefficientRoundFormula { get; }

		/// <summary>
		///     単価補正丸め方法
		/// </summary>
		public string UnitPriceCorrectionRoundFormula { get; }

		/// <summary>
		///     単価計算結果
		/// </summary>
		public ResultCalculationEntity UnitPriceResult { get; private set; }

		/// <summary>
		///     基礎単価計算結果
		/// </summary>
		public ResultCalculationEntity BaseUnitPriceResult { get; private set; }

		#endregion

		#region メソッド

		/// <summary>
		/// Rebuilds the whole formula set on every call, so calling it again recomputes both
		/// results from the stack's current values.
		/// </summary>
		public void Execute()
		{
			// Hands out row numbers in order. Each formula is added right after its row number is
			// taken, so row n is the nth formula added, and the results are later read with
			// ElementAt(row).
			var computeRow = 0;
			var formulaSet = new FormulaSet();
			var constantDictionary = new Dictionary<string, string>();

			#region 内訳数量取得
			// Stacks that are not BasicUnitPriceStackEntity keep factor 1 and the pass-through
			// format, so the conversion row leaves [U] and [BU] unchanged.
			var convertFactor = 1m;
			var convertRoundFormula = "{0}";
			if (Stack is BasicUnitPriceStackEntity stack)
			{
				(convertFactor, convertRoundFormula) = (stack.UnitConversionFactor.Value, string.IsNullOrEmpty(stack.UnitConversionRoundFormula.Value) ? "{0}" : stack.UnitConversionRoundFormula.Value);
			}

			constantDictionary.Add("[CR]", convertFactor.ToString());

			var unitPriceCorrections = Stack.GetUnitPriceCorrections().Where(x => x.PriorityOrder.Value == 0);
			// The priority-0 corrections are joined into one product expression. For example,
			// values 1.1 and 0.9 give "1.1*0.9", and no corrections give an empty string.
			var unitPriceCorrectionGeneralExpression = string.Join("*", unitPriceCorrections.Select(x => x.CorrectionValue.Value));
			// Market corrections are joined the same way, with no priority filter.
			var unitPriceMarketCorrectionGeneralExpression = string.Join("*", Stack.GetMarketUnitPriceCorrections().Select(x => x.CorrectionValue.Value));
			
			// 積算形式
			var row = computeRow++; // 積算単価
			// Row 0 is the multiplier shared by the first unit price and base unit price steps.
			// With both products present, row 1 holds the priority-0 product unrounded, row 2
			// holds the market product rounded by MarketUnitPriceCoefficientRoundFormula, and row
			// 0 is their product. With only one, row 0 is that product alone; with neither, row 0
			// is the constant 1.
			if (!string.IsNullOrEmpty(unitPriceCorrectionGeneralExpression) && !string.IsNullOrEmpty(unitPriceMarketCorrectionGeneralExpression))
			{
				var childRow1 = computeRow++;
				var childRow2 = computeRow++;
				// 積算単価計算行
				formulaSet.Add(new PartialFormula($"[{row}]", $"[{childRow1}]*[{childRow2}]", "{0}", true, false));
				
				// 積算単価算出行
				formulaSet.Add(new PartialFormula($"[{childRow1}]", unitPriceCorrectionGeneralExpression, "{0}", true, false));
				
				// 市場単価係数算出行
				formulaSet.Add(new PartialFormula($"[{childRow2}]", unitPriceMarketCorrectionGeneralExpression, MarketUnitPriceCoefficientRoundFormula, true, false));
			}
			else if (!string.IsNullOrEmpty(unitPriceCorrectionGeneralExpression)) // 単価補正のみ
			{
				// 積算単価計算行
				formulaSet.Add(new PartialFormula($"[{row}]", unitPriceCorrectionGeneralExpression, "{0}", true, false));
			}
			else if (!string.IsNullOrEmpty(unitPriceMarketCorrectionGeneralExpression)) // 市場単価補正係数のみ
			{
				// 積算単価計算行
				formulaSet.Add(new PartialFormula($"[{row}]", unitPriceMarketCorrectionGeneralExpression, MarketUnitPriceCoefficientRoundFormula, true, false));
				
			}
			else
			{
				// 積算単価計算行
				formulaSet.Add(new PartialFormula($"[{row}]", "1", "{0}", true, false));
			}

			// 優先度1以上の補正設定群を取得
			var corrections = Stack.GetUnitPriceCorrections().Where(x => x.PriorityOrder.Value > 0);

			// Each priority step is recorded in order, one list for the unit price chain and one
			// for the base unit price chain, so the last entry locates that chain's final rows.
			var priorityModels = new List<CalculationRowInfo>();
			var basePriorityModels = new List<CalculationRowInfo>();

			(var unitPriceRound, var commonRoundInPriority) = Utility.ResolveRoundFormulas(Stack.UnitPriceRoundFormula.Value, CommonRoundFormula);
			
			// The strongest round setting among the priority-0 corrections rounds the first step's
			// multiplied row. With no such setting, that row passes through.
			var correctionRoundSetting = Stack.GetStrongestCorrectionRoundSetting(unitPriceCorrections);
			var beforeCorrectionRoundFormula = correctionRoundSetting != null ? correctionRoundSetting.ToString() : "{0}";
			// Takes four consecutive rows. With no corrections at all, row 0 is the multiplier and
			// this step uses rows 1 to 4, and a base unit price step would then take rows 5 to 8.
			var unitPriceModel = new CalculationRowInfo(CalculationType.UnitPrice, computeRow++, computeRow++, computeRow++, computeRow++);
			// 内訳数量 × 戻し元単価
			formulaSet.Add(new PartialFormula($"[{unitPriceModel.ConvertedRow}]", "[U]*[CR]", convertRoundFormula, true, false));

			// 前優先度指定丸め数値 × 積算単価
			formulaSet.Add(new PartialFormula($"[{unitPriceModel.NotRoundedRow}]", $"[{unitPriceModel.ConvertedRow}]*[{row}]", beforeCorrectionRoundFormula, true, false));

			// 積算単価単体設定丸め
			formulaSet.Add(new PartialFormula($"[{unitPriceModel.IndividualRoundedRow}]", $"[{unitPriceModel.NotRoundedRow}]", unitPriceRound, true, false));

			// 積算単価共通設定丸め
			formulaSet.Add(new PartialFormula($"[{unitPriceModel.CommonRoundedRow}]", $"[{unitPriceModel.IndividualRoundedRow}]", commonRoundInPriority, true, false));

			// [U] can be added after the formulas that name it because the executor receives the
			// constants and the formulas together.
			constantDictionary.Add("[U]", Stack.SourceUnitPrice.ToDecimal().ToString());

			CalculationRowInfo baseUnitPriceModel = null;
			// The base unit price runs the same four-row step from [BU], sharing the multiplier
			// row and the round formats, and only for stacks implementing IBasicUnitPriceCore.
			if (Stack is IBasicUnitPriceCore basicUnitPriceStack)
			{
				baseUnitPriceModel = new CalculationRowInfo(CalculationType.BaseUnitPrice, computeRow++, computeRow++, computeRow++, computeRow++);
				// 内訳数量 × 戻し元基礎単価
				formulaSet.Add(new PartialFormula($"[{baseUnitPriceModel.ConvertedRow}]", "[BU]*[CR]", convertRoundFormula, true, false));

				// 前優先度指定丸め数値 × 積算単価
				formulaSet.Add(new PartialFormula($"[{baseUnitPriceModel.NotRoundedRow}]", $"[{baseUnitPriceModel.ConvertedRow}]*[{row}]", beforeCorrectionRoundFormula, true, false));

				// 積算基礎単価単体設定丸め
				formulaSet.Add(new PartialFormula($"[{baseUnitPriceModel.IndividualRoundedRow}]", $"[{baseUnitPriceModel.NotRoundedRow}]", unitPriceRound, true, false));

				// 積算基礎単価共通設定丸め
				formulaSet.Add(new PartialFormula($"[{baseUnitPriceModel.CommonRoundedRow}]", $"[{baseUnitPriceModel.IndividualRoundedRow}]", commonRoundInPriority, true, false));

				// [BU] exists only on this path, which is why base unit price rows are built only
				// here.
				constantDictionary.Add("[BU]", basicUnitPriceStack.SourceBaseUnitPrice.ToDecimal().ToString());
			}
			
			// 優先度設定処理
			var enumerable = Stack.GetUnitPriceCorrections().Where(x => x.PriorityOrder.Value > 0);
			// Each priority from 1 up to the highest present adds one step, and missing priorities
			// are skipped. For priorities 1 and 3, step 1 reads the first step's common-rounded
			// row and step 3 reads step 1's, so all four roundings happen after every priority.
			if (enumerable.Any())
			{
				#region 優先度指定がある場合

				// 補正結果保存行
				var beforePriority = unitPriceModel.CommonRoundedRow;

				#region 通常単価・優先度指定

				// The upper bound is recomputed on each pass but is always the highest priority
				// among corrections above zero.
				for (var i = 1; i < Stack.GetUnitPriceCorrections().Where(x => x.PriorityOrder.Value > 0).Max(x => x.PriorityOrder.Value) + 1; i++)
				{
					var priorityIndex = i;
					var priority = corrections.Where(x => x.PriorityOrder.Value == priorityIndex);

					if (priority.Any())
					{
						var generalExpressionInPriority = string.Join("*", priority.Select(x => x.CorrectionValue.Value));

						#region 単価補正

						// The priority's own product row comes first and stays unrounded. Its
						// strongest round setting applies to the multiplied row instead.
						var priorityRow = computeRow++; // X優先度値算出行
						// 単価補正情報
						formulaSet.Add(new PartialFormula($"[{priorityRow}]", generalExpressionInPriority, "{0}", true, false));

						// 補正値設定丸め
						// 優先度チェック
						var correctionRoundSettingInPriority = Stack.GetStrongestCorrectionRoundSetting(priority);
						var beforeCorrectionRoundFormulaInPriority = correctionRoundSettingInPriority != null ? correctionRoundSettingInPriority.ToString() : "{0}";

						var priorityUnitPriceModel = new CalculationRowInfo(CalculationType.UnitPrice, computeRow++, computeRow++, computeRow++, computeRow++);
						priorityModels.Add(priorityUnitPriceModel);
						// 前優先度の結果
						formulaSet.Add(new PartialFormula($"[{priorityUnitPriceModel.ConvertedRow}]", $"[{beforePriority}]", "{0}", true, false));


						// 前優先度指定丸め数値 × 積算単価
						formulaSet.Add(new PartialFormula($"[{priorityUnitPriceModel.NotRoundedRow}]", $"[{priorityUnitPriceModel.ConvertedRow}]*[{priorityRow}]", beforeCorrectionRoundFormulaInPriority, true, false));

						// 積算単価単体設定丸め
						formulaSet.Add(new PartialFormula($"[{priorityUnitPriceModel.IndividualRoundedRow}]", $"[{priorityUnitPriceModel.NotRoundedRow}]", unitPriceRound, true, false));

						// 積算単価共通設定丸め
						formulaSet.Add(new PartialFormula($"[{priorityUnitPriceModel.CommonRoundedRow}]", $"[{priorityUnitPriceModel.IndividualRoundedRow}]", commonRoundInPriority, true, false));

						// Chains the next present priority to this step's common-rounded row.
						beforePriority = priorityUnitPriceModel.CommonRoundedRow;

						#endregion
					}
				}

				#endregion

				#region 基礎単価・優先度指定

				// The base unit price chain repeats the same priorities with its own rows. These
				// rows are allocated after all unit price rows, and the chain starts from the base
				// step's common-rounded row.
				if (baseUnitPriceModel != null)
				{
					var beforePriorityInBase = baseUnitPriceModel.CommonRoundedRow;
					// 優先度計算設定
					for (var i = 1; i < Stack.GetUnitPriceCorrections().Where(x => x.PriorityOrder.Value > 0).Max(x => x.PriorityOrder.Value) + 1; i++)
					{
						var priorityIndex = i;
						var priority = corrections.Where(x => x.PriorityOrder.Value == priorityIndex);

						if (priority.Any())
						{
							var generalExpressionInPriority = string.Join("*", priority.Select(x => x.CorrectionValue.Value));

							#region 単価補正

							var priorityRow = computeRow++; // X優先度値算出行
							// 単価補正情報
							formulaSet.Add(new PartialFormula($"[{priorityRow}]", generalExpressionInPriority, "{0}", true, false));

							// 補正値設定丸め
							// 優先度チェック
							var correctionRoundSettingInPriority = Stack.GetStrongestCorrectionRoundSetting(priority);
							var beforeCorrectionRoundFormulaInPriority = correctionRoundSettingInPriority != null ? correctionRoundSettingInPriority.ToString() : "{0}";

							var priorityUnitPriceModel = new CalculationRowInfo(CalculationType.UnitPrice, computeRow++, computeRow++, computeRow++, computeRow++);
							basePriorityModels.Add(priorityUnitPriceModel);
							// 前優先度の結果
							formulaSet.Add(new PartialFormula($"[{priorityUnitPriceModel.ConvertedRow}]", $"[{beforePriorityInBase}]", "{0}", true, false));


							// 前優先度指定丸め数値 × 積算単価
							formulaSet.Add(new PartialFormula($"[{priorityUnitPriceModel.NotRoundedRow}]", $"[{priorityUnitPriceModel.ConvertedRow}]*[{priorityRow}]", beforeCorrectionRoundFormulaInPriority, true, false));

							// 積算単価単体設定丸め
							formulaSet.Add(new PartialFormula($"[{priorityUnitPriceModel.IndividualRoundedRow}]", $"[{priorityUnitPriceModel.NotRoundedRow}]", unitPriceRound, true, false));

							// 積算単価共通設定丸め
							formulaSet.Add(new PartialFormula($"[{priorityUnitPriceModel.CommonRoundedRow}]", $"[{priorityUnitPriceModel.IndividualRoundedRow}]", commonRoundInPriority, true, false));

							beforePriorityInBase = priorityUnitPriceModel.CommonRoundedRow;

							#endregion
						}
					}
				}

				#endregion

				#endregion
			}

			CalculationRowInfo unitPriceOverridingModel = null;
			CalculationRowInfo baseUnitPriceOverridingModel = null;
			// When a unit price correction is selected, the last common-rounded value of each
			// chain is multiplied by the correction value and rounded by
			// UnitPriceCorrectionRoundFormula. The two rows that follow pass through, so the step
			// keeps its four-row shape.
			if (Stack.UnitPriceCorrection.IsSelected.Value)
			{
				// 最終値取得
				var beforePriority = priorityModels.Any() ? priorityModels.Last().CommonRoundedRow : unitPriceModel.CommonRoundedRow;

				unitPriceOverridingModel = new CalculationRowInfo(CalculationType.UnitPriceCorrectionUnitPrice, computeRow++, computeRow++, computeRow++, computeRow++);
				// 最終優先度丸め数値 × 単価補正
				formulaSet.Add(new PartialFormula($"[{unitPriceOverridingModel.ConvertedRow}]", $"[UC]*[{beforePriority}]", "{0}", true, false));


				// 数値の丸め
				formulaSet.Add(new PartialFormula($"[{unitPriceOverridingModel.NotRoundedRow}]", $"[{unitPriceOverridingModel.ConvertedRow}]", UnitPriceCorrectionRoundFormula, true, false));

				// 積算モード単体設定丸め
				// なし固定
				formulaSet.Add(new PartialFormula($"[{unitPriceOverridingModel.IndividualRoundedRow}]", $"[{unitPriceOverridingModel.NotRoundedRow}]", "{0}", true, false));

				// 積算モード共通設定丸め
				// 単価補正共通丸め固定
				formulaSet.Add(new PartialFormula($"[{unitPriceOverridingModel.CommonRoundedRow}]", $"[{unitPriceOverridingModel.IndividualRoundedRow}]", "{0}", true, false));

				// [UC] and [BUC] hold the same correction value, formatted with the current
				// culture.
				constantDictionary.Add("[UC]", Stack.UnitPriceCorrection.CorrectionValue.Value.ToString(CultureInfo.CurrentCulture));

				// The base correction step is built only when the base unit price chain exists.
				if (Stack is IBasicUnitPriceCore && baseUnitPriceModel != null)
				{
					var beforePriorityInBase = basePriorityModels.Any() ? basePriorityModels.Last().CommonRoundedRow : baseUnitPriceModel.CommonRoundedRow;
					baseUnitPriceOverridingModel = new CalculationRowInfo(CalculationType.UnitPriceCorrectionUnitPrice, computeRow++, computeRow++, computeRow++, computeRow++);
					// 最終優先度丸め数値 × 単価補正
					formulaSet.Add(new PartialFormula($"[{baseUnitPriceOverridingModel.ConvertedRow}]", $"[BUC]*[{beforePriorityInBase}]", "{0}", true, false));
					// 数値の丸め
					formulaSet.Add(new PartialFormula($"[{baseUnitPriceOverridingModel.NotRoundedRow}]", $"[{baseUnitPriceOverridingModel.ConvertedRow}]", UnitPriceCorrectionRoundFormula, true, false));

					// 積算モード単体設定丸め
					// なし固定
					formulaSet.Add(new PartialFormula($"[{baseUnitPriceOverridingModel.IndividualRoundedRow}]", $"[{baseUnitPriceOverridingModel.NotRoundedRow}]", "{0}", true, false));

					// 積算モード共通設定丸め
					// 単価補正共通丸め固定
					formulaSet.Add(new PartialFormula($"[{baseUnitPriceOverridingModel.CommonRoundedRow}]", $"[{baseUnitPriceOverridingModel.IndividualRoundedRow}]", "{0}", true, false));
					constantDictionary.Add("[BUC]", Stack.UnitPriceCorrection.CorrectionValue.Value.ToString(CultureInfo.CurrentCulture));
				}
			}
			#endregion
			
			#region 計算実行
			// All rows of both chains are evaluated in this single run.
			var executor = new CalculateExecutor(constantDictionary, formulaSet, true);
			#endregion
			
			#region 計算結果取得
			// With a correction, SourceValue takes the corrected row after its correction
			// rounding. Without one, SourceValue takes the last step's multiplied row, rounded
			// only by the correction setting, while the rounded value starts from its
			// common-rounded row. In both cases the rounded value then gets the stack's individual
			// rounding through BasicUnitPriceRound.
			if (unitPriceOverridingModel != null)
			{
				UnitPriceResult = new ResultCalculationEntity(((NumericFactor) executor.Results.ElementAt(unitPriceOverridingModel.CommonRoundedRow).Result).ToDecimal(), BasicUnitPriceRound(((NumericFactor) executor.Results.ElementAt(unitPriceOverridingModel.CommonRoundedRow).Result).ToDecimal()));
			}
			else
			{
				var beforePriority = priorityModels.Any() ? priorityModels.Last() : unitPriceModel;
				UnitPriceResult = new ResultCalculationEntity(((NumericFactor) executor.Results.ElementAt(beforePriority.NotRoundedRow).Result).ToDecimal(), BasicUnitPriceRound(((NumericFactor) executor.Results.ElementAt(beforePriority.CommonRoundedRow).Result).ToDecimal()));
			}

			// Stacks without IBasicUnitPriceCore leave BaseUnitPriceResult null.
			if (Stack is IBasicUnitPriceCore)
			{
				if (baseUnitPriceOverridingModel != null)
				{
					// Reads NotRoundedRow, which carries the same value as the common-rounded row
					// here because the last two rows of a correction step pass through.
					BaseUnitPriceResult = new ResultCalculationEntity(((NumericFactor) executor.Results.ElementAt(baseUnitPriceOverridingModel.NotRoundedRow).Result).ToDecimal(), BasicUnitPriceRound(((NumericFactor) executor.Results.ElementAt(baseUnitPriceOverridingModel.CommonRoundedRow).Result).ToDecimal()));
				}
				else if (baseUnitPriceModel != null)
				{
					var beforePriorityInBase = basePriorityModels.Any() ? basePriorityModels.Last() : baseUnitPriceModel;
					BaseUnitPriceResult = new ResultCalculationEntity(((NumericFactor) executor.Results.ElementAt(beforePriorityInBase.NotRoundedRow).Result).ToDecimal(), BasicUnitPriceRound(((NumericFactor) executor.Results.ElementAt(beforePriorityInBase.CommonRoundedRow).Result).ToDecimal()));
				}
				else
				{
					throw new InvalidOperationException();
				}
			}
			#endregion
		}

		/// <summary>
		/// Applies the stack's individual unit price round setting only when the stack implements
		/// IBasicUnitPriceCore, has a round setting and has its individual flag set. In every other
		/// case the value is returned unchanged.
		/// </summary>
		private decimal BasicUnitPriceRound(decimal beforeValue)
		{
			if (Stack is IBasicUnitPriceCore basicUnitPriceStack)
			{
				if (basicUnitPriceStack.RoundSetting != null)
				{
					if (basicUnitPriceStack.RoundSetting.IsIndividualRoundSettingUnitPrice.Value == true)
					{
						return new BasicUnitPriceRoundUnitPriceCalculationModel(beforeValue, basicUnitPriceStack.RoundSetting.UnitPriceRoundSetting.ToString()).UnitPriceResult.RoundedValue;
					}
				}
			}

			return beforeValue;
		}
		#endregion

		#region クラス
		/// <summary>
		///     計算行情報
		/// </summary>
		private class CalculationRowInfo
		{
			/// <summary>
			///     計算行情報
			/// </summary>
			/// <param name="calculationType">種別</param>
			/// <param name="convertedRow">内訳数量乗算行</param>
			/// <param name="notRoundedRow">前優先度指定丸め</param>
			/// <param name="dataRoundedRow">積算単価単体設定丸め</param>
			/// <param name="commonRoundedRow">積算単価共通設定丸め</param>
			public CalculationRowInfo(CalculationType calculationType, int convertedRow, int notRoundedRow, int dataRoundedRow, int commonRoundedRow)
			{
				// Holds the four row numbers of one step in the order they are computed:
				// converted, multiplied with correction rounding, individual rounding, and common
				// rounding. Each row after the first reads the row before it.
				CalculationType = calculationType;
				ConvertedRow = convertedRow;
				NotRoundedRow = notRoundedRow;
				IndividualRoundedRow = dataRoundedRow;
				CommonRoundedRow = commonRoundedRow;
			}

			/// <summary>
			///     種別
			/// </summary>
			public CalculationType CalculationType { get; }

			/// <summary>
			///     内訳数量乗算行
			/// </summary>
			public int ConvertedRow { get; }

			/// <summary>
			///     前優先度指定丸め行
			/// </summary>
			public int NotRoundedRow { get; }

			/// <summary>
			///     積算単価単体設定丸め行
			/// </summary>
			public int IndividualRoundedRow { get; }

			/// <summary>
			///     積算単価共通設定丸め行
			/// </summary>
			public int CommonRoundedRow { get; }
		}
		#endregion

		#region 列挙型定義
		/// <summary>
		///     行種別
		/// </summary>
		private enum CalculationType
		{
			/// <summary>
			///     単価
			/// </summary>
			UnitPrice = 0,

			/// <summary>
			///     基礎単価
			/// </summary>
			BaseUnitPrice = 1,

			/// <summary>
			///     一般形式
			/// </summary>
			GeneralUnitPrice = 2,
			
			/// <summary>
			///     単価補正単価
			/// </summary>
			UnitPriceCorrectionUnitPrice = 3
		}
		#endregion
	}
}
