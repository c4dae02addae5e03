/*
 * Extracts the rounding formulas of one detail row in a yardstick price table. It takes the
 * row-specific formulas from the constitution row and the common ones from the yardstick round
 * setting. The base class reads them through these overrides when SetParameters runs at the end of
 * the constructor. Unlike the machine operation version, one quantity setting serves every
 * quantity round kind.
 */
using System;
using Privizo.Core.Entities;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails.Bases;
using Privizo.Types;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details
{
	/// <summary>
	/// 代価表の各種情報（選択式）から計算に必要な情報を抽出するクラス
	/// （積算用単価代価表用）
	/// </summary>
	public class YardstickDetailCalculationEntity : BasePriceTableDetailCalculationEntity
	{
		/// <summary>
		/// 積算用単価数量計算丸め設定
		/// </summary>
		protected YardstickRoundSettingEntity YardstickRoundSetting { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="detail">代価表選択式クエリー結果</param>
		/// <param name="yardstickRoundSetting">積算用単価数量計算丸め設定</param>
		public YardstickDetailCalculationEntity(PriceTableSelectionEntity detail, YardstickRoundSettingEntity yardstickRoundSetting)
			: base(detail)
		{
			// Stored before SetParameters, because the common-rounding getters read it.
			this.YardstickRoundSetting = yardstickRoundSetting ?? throw new ArgumentNullException();

			this.SetParameters();
		}

		/// <summary>
		/// Both sundry expense parent settings are title-level values of the yardstick setting.
		/// </summary>
		public override PriceRoundSettingEntity GetParentSundryExpenseRoundRoundSetting()
		{
			return this.YardstickRoundSetting.TitleSundryExpenseRoundRoundSetting;
		}

		public override PriceRoundSettingEntity GetParentSundryExpenseRateRoundRoundSetting()
		{
			return this.YardstickRoundSetting.TitleSundryExpenseRateRoundRoundSetting;
		}

		protected override string GetQuantityRoundFormula()
		{
			return this.PriceTableDetail.UnitPriceTableConstitution.QuantityRoundFormula;
		}

		protected override string GetQuantityCommonRoundFormula()
		{
			// The row's quantity round kind is not consulted, so every kind gets the same common
			// quantity rounding.
			return this.YardstickRoundSetting.DetailsQuantityRoundSetting.ToString();
		}

		protected override string GetUnitPriceRoundFormula()
		{
			return this.PriceTableDetail.UnitPriceTableConstitution.UnitPriceRoundFormula;
		}

		protected override string GetUnitPriceCommonRoundFormula()
		{
			// The shared helper receives the detail row as well, so the result can vary per row.
			return CalculatorUtility.GetUnitPriceCommonRoundFormula(this.PriceTableDetail, this.YardstickRoundSetting.DetailsUnitPriceRoundSetting);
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
			// The same detail-level price setting applies to every row.
			return this.YardstickRoundSetting.DetailsPriceRoundSetting.ToString();
		}
	}
}
