/*
 * Supplies the two header rounding formulas for a price table inside a machine operation package.
 * The per-age formula comes from the header query result, and the common formula comes from the
 * package's title unit price setting. SetParameters runs at the end of the constructor, after the
 * setting is stored.
 */
using System;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details
{
	/// <summary>
	/// 代価表の各種情報（選択式）から計算に必要な情報を抽出するクラス
	/// （機械経費パッケージ内代価表ヘッダ用）
	/// </summary>
	public class MachineOperationHeaderCalculationEntity : BasePriceTableHeaderCalculationEntity
	{
		/// <summary>
		/// 機械経費パッケージ数量計算丸め設定
		/// </summary>
		public MachineOperationRoundSettingEntity MachineOperationRoundSetting { get; protected set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="header">構成単価表各種選択式</param>
		public MachineOperationHeaderCalculationEntity(MachineOperationPriceTableSelectionEntity header, MachineOperationRoundSettingEntity machineOperationRoundSetting)
			: base(header)
		{
			// Must be set before SetParameters, which calls GetSurveyUnitPriceCommonRoundFormula.
			this.MachineOperationRoundSetting = machineOperationRoundSetting ?? throw new ArgumentNullException();

			this.SetParameters();
		}

		/// <summary>
		/// PriceTableHeader has the base type here, so this reads that type's
		/// SourceSurveyUnitPriceRoundFormula member.
		/// </summary>
		protected override string GetSurveyUnitPriceRoundFormula()
		{
			return this.PriceTableHeader.SourceSurveyUnitPriceRoundFormula;
		}

		/// <summary>
		/// Title-level setting, rendered as a formula string by ToString.
		/// </summary>
		protected override string GetSurveyUnitPriceCommonRoundFormula()
		{
			return this.MachineOperationRoundSetting.TitleUnitPriceRoundSetting.ToString();
		}
	}
}
