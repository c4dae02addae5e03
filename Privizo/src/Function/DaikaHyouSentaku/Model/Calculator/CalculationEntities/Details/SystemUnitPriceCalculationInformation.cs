/*
 * Gathers, for one system unit price row, what is needed to output its SUM code. This includes the
 * row's price rounding formulas from its detail calculation entity, the visible rows that share
 * its table, and, for sundry expense rows, a rounding setting chosen by the applied processing
 * type. The constructor does all the work. Result, HasError and IsCalculated are left settable for
 * the caller that performs the calculation.
 */
using System.Collections.Generic;
using System.Linq;
using Privizo.Core.CalculationModels;
using Privizo.Core.Entities;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details
{
	/// <summary>
	/// システム単価算出方法の各選択式に対し、SUMコード出力に必要な情報を抽出し取りまとめる
	/// </summary>
	public class SystemUnitPriceCalculationInformation
	{
		/// <summary>
		/// Used only during construction, to look up which sundry expense processing type applies.
		/// </summary>
		private RoundSettingEntity RoundSetting { get; }

		/// <com cit="No5" date="2017-08-07">No5対応によりローカル処理を外部化とするため、アクセッサをPublic化（システムから呼び出されるクラスが同一プロジェクトに無くなったため）</com>
		/// <summary>
		/// 構成表情報テーブル情報
		/// </summary>
		public SystemUnitPriceCalculateSelectionEntity SystemUnitPrice { get; }

		/// <summary>
		/// Copied from the detail calculation entity, together with PriceCommonRoundFormula.
		/// </summary>
		public string PriceRoundFormula { get; }

		public string PriceCommonRoundFormula { get; }

		/// <summary>
		/// 作業間接費ﾃｷﾞｭﾗｰ計算丸め設定。
		/// システム単価が 作業間接費ﾃｷﾞｭﾗｰ の時、
		/// 当オブジェクトを利用し、SUMコードに出力するもの以外の情報を
		/// 編集するために利用する。
		/// </summary>
		public PriceRoundSettingEntity SundryExpenseRoundSetting { get; }

		/// <summary>
		/// システム単価算出方法の構成SEQ
		/// </summary>
		public int ConstitutionSequence { get; }

		/// <summary>
		/// Materialized once in the constructor, so later enumeration always sees the rows as they
		/// were at that time.
		/// </summary>
		public IEnumerable<PriceTableSelectionEntity> Siblings { get; }

		/// <summary>
		/// SUMコード出力に必要な情報を取りまとめた結果
		/// </summary>
		public BaseCalculationModel Result { get; set; }

		/// <summary>
		/// エラーが発生したか示す
		/// </summary>
		public bool HasError { get; set; }

		/// <summary>
		/// 計算済みか
		/// </summary>
		public bool IsCalculated { get; set; }

		/// <summary>
		/// Null checks run in order: roundSetting, then systemUnitPrice, then the sibling filter,
		/// and only then detailInfo. A null details list therefore fails inside GetSiblings before
		/// detailInfo is checked.
		/// </summary>
		public SystemUnitPriceCalculationInformation(RoundSettingEntity roundSetting, SystemUnitPriceCalculateSelectionEntity systemUnitPrice, IEnumerable<PriceTableSelectionEntity> priceTableSelectionDetails, BasePriceTableDetailCalculationEntity detailInfo, bool isCalculated)
		{
			this.RoundSetting = roundSetting ?? throw new System.ArgumentNullException();
			this.SystemUnitPrice = systemUnitPrice ?? throw new System.ArgumentNullException();
			// Must follow the systemUnitPrice null check, because the filter reads its
			// constitution sequence.
			this.Siblings = this.GetSiblings(systemUnitPrice, priceTableSelectionDetails);
			this.ConstitutionSequence = this.SystemUnitPrice.UnitPriceTableConstitution.ConstitutionSequence;
			this.IsCalculated = isCalculated;

			if (detailInfo == null)
			{
				throw new System.ArgumentNullException();
			}
			this.PriceRoundFormula = detailInfo.PriceRoundFormula;
			this.PriceCommonRoundFormula = detailInfo.PriceCommonRoundFormula;

			if (systemUnitPrice is SundryExpensePriceTableSelectionEntity sundryExpenseSystemPrice)
			{
				// Rate processing needs no rounding setting. Round and RateRound start from
				// different parent settings, and both may then be overwritten by the row's rate
				// rounding formula.
				this.SundryExpenseRoundSetting = this.RoundSetting.Other.GetApplySundryExpenseProcessType(sundryExpenseSystemPrice.SundryExpenseProcessType.Value) switch {
					SundryExpenseProcessType.Rate => null,
					SundryExpenseProcessType.Round => CreateSundryExpenseRoundSetting(detailInfo.GetParentSundryExpenseRoundRoundSetting(), detailInfo),
					SundryExpenseProcessType.RateRound => CreateSundryExpenseRoundSetting(detailInfo.GetParentSundryExpenseRateRoundRoundSetting(), detailInfo),
					_ => throw new System.NotSupportedException(),
				};
			}
			else if (systemUnitPrice is RateDetailPriceTableSelectionEntity)
			{
				// A rate detail row never carries a sundry expense setting. Any other row type
				// also leaves the property null, since nothing assigns it.
				this.SundryExpenseRoundSetting = null;
			}
		}

		/// <summary>
		/// A row is kept only if IsHidden is false and its constitution sequence differs from the
		/// system unit price's. A null IsHidden throws when Value is read.
		/// </summary>
		private IEnumerable<PriceTableSelectionEntity> GetSiblings(SystemUnitPriceCalculateSelectionEntity systemUnitPrice, IEnumerable<PriceTableSelectionEntity> priceTableSelectionDetails)
		{
			// 自身、グループヘッダ、コメント行を除外
			return priceTableSelectionDetails
				.Where(x => !x.IsHidden.Value && !x.UnitPriceTableConstitution.ConstitutionSequence.Equals(systemUnitPrice.UnitPriceTableConstitution.ConstitutionSequence))
				.ToArray();
		}

		/// <summary>
		/// Returns a new setting built from the parent's. Any overwrite is applied to the new
		/// instance, not to original.
		/// </summary>
		private static PriceRoundSettingEntity CreateSundryExpenseRoundSetting(
			PriceRoundSettingEntity original,
			BasePriceTableDetailCalculationEntity detailInfo)
		{
			var sundryExpenseRoundSetting = new PriceRoundSettingEntity(original);
			// 式が未定義な状態で丸め式2-4を[2]を含む式に上書きすると文字列が化けて処理を中断してしまうため、
			// [2]で始まり[1]で終わっている（＝[2]以外の有効な計算式が入っている）か判定している
			if (detailInfo.RateRoundFormula.StartsWith("{2")
				&& detailInfo.RateRoundFormula.EndsWith("}"))
			{
				// Applied only when RateRoundFormula starts with "{2" and ends with "}". Otherwise
				// the returned setting keeps the parent's values.
				sundryExpenseRoundSetting.SetValueByRoundFormulaString(detailInfo.RateRoundFormula);
			}
			return sundryExpenseRoundSetting;
		}
	}
}
