/*
 * Extracts the rounding formulas of one detail row inside a machine operation package price table.
 * It combines the row's own constitution formulas with the package's machine operation round
 * setting. The base class reads them through the overridden getters once SetParameters runs at the
 * end of the constructor. The common quantity rounding is chosen by the row's quantity round kind.
 * The sundry expense settings come from the package's title level.
 */
using Privizo.Core.Entities;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details
{
	/// <summary>
	/// 代価表の各種情報（選択式）から計算に必要な情報を抽出するクラス
	/// （機械経費パッケージ内代価表用）
	/// </summary>
	public class MachineOperationDetailCalculationEntity : BasePriceTableDetailCalculationEntity
	{
		/// <summary>
		/// 機械経費パッケージ数量計算丸め設定
		/// </summary>
		protected MachineOperationRoundSettingEntity MachineOperationRoundSetting { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="detail">代価表各種選択クエリー結果</param>
		/// <param name="machineOperationRoundSetting">機械経費パッケージ数量計算丸め設定</param>
		public MachineOperationDetailCalculationEntity(PriceTableSelectionEntity detail, MachineOperationRoundSettingEntity machineOperationRoundSetting)
			: base(detail)
		{
			// Stored before SetParameters, because every common-rounding getter below reads this
			// setting.
			this.MachineOperationRoundSetting = machineOperationRoundSetting ?? throw new ArgumentNullException();

			// Called last so that the base class sees both the detail row and the round setting
			// when it fills its formula properties.
			this.SetParameters();
		}

		/// <summary>
		/// Parent settings for sundry expense rows that use round processing. The method name is
		/// kept exactly as declared.
		/// </summary>
		public override PriceRoundSettingEntity GetParentSundryExpenseRoundRoundSetting()
		{
			return this.MachineOperationRoundSetting.TitleSundryExpenseRoundRoundSetting;
		}

		public override PriceRoundSettingEntity GetParentSundryExpenseRateRoundRoundSetting()
		{
			return this.MachineOperationRoundSetting.TitleSundryExpenseRateRoundRoundSetting;
		}

		/// <summary>
		/// The row-specific formulas are taken straight from the constitution row. Only the common
		/// formulas depend on the package setting.
		/// </summary>
		protected override string GetQuantityRoundFormula()
		{
			return this.PriceTableDetail.UnitPriceTableConstitution.QuantityRoundFormula;
		}

		protected override string GetQuantityCommonRoundFormula()
		{
			// Each quantity round kind maps to its own detail setting. For example, Loss uses
			// DetailsQuantityLossRoundSetting, rendered as its formula string.
			switch (this.PriceTableDetail.UnitPriceTableConstitution.QuantityRoundSettingKind)
			{
				case QuantityRoundSettingKindType.Other:
					return this.MachineOperationRoundSetting.DetailsQuantityOtherRoundSetting.ToString();
				case QuantityRoundSettingKindType.Loss:
					return this.MachineOperationRoundSetting.DetailsQuantityLossRoundSetting.ToString();
				case QuantityRoundSettingKindType.WearLoss:
					return this.MachineOperationRoundSetting.DetailsQuantityWearCostRoundSetting.ToString();
				case QuantityRoundSettingKindType.Labor:
					return this.MachineOperationRoundSetting.DetailsQuantityLaborCostRoundSetting.ToString();
				// Any kind without a case here, including values added to the enum later, stops
				// the calculation.
				default:
					throw new NotSupportedException();
			}
		}

		protected override string GetUnitPriceRoundFormula()
		{
			return this.PriceTableDetail.UnitPriceTableConstitution.UnitPriceRoundFormula;
		}

		protected override string GetUnitPriceCommonRoundFormula()
		{
			// Unlike the other common formulas, this one also depends on the detail row, so the
			// shared helper receives both the row and the package's detail unit price setting.
			return CalculatorUtility.GetUnitPriceCommonRoundFormula(this.PriceTableDetail, this.MachineOperationRoundSetting.DetailsUnitPriceRoundSetting);
		}

		protected override string GetFreeLoanMachineUnitPriceRoundFormula()
		{
			return this.PriceTableDetail.UnitPriceTableConstitution.FreeLoanMachineRoundFormula;
		}

		protected override string GetPriceRoundFormula()
		{
			return this.PriceTableDetail.UnitPriceTableConstitution.PriceRoundFormula;
		}

		protected override string GetPriceCommonRoundFormula()
		{
			// The same package-wide price setting applies to every row, whatever its kind.
			return this.MachineOperationRoundSetting.DetailsPriceRoundSetting.ToString();
		}
	}
}
