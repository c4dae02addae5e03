/*
 * Supplies the two header rounding formulas for a yardstick price table. The per-age formula is
 * read from the header query result, and the common formula from the yardstick title unit price
 * setting. Both are read when SetParameters runs after the setting is stored.
 */
using System;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details
{
	/// <summary>
	/// 代価表の各種情報（選択式）から計算に必要な情報を抽出するクラス
	/// （積算用単価代価表ヘッダ用）
	/// </summary>
	public class YardstickHeaderCalculationEntity : BasePriceTableHeaderCalculationEntity
	{
		/// <summary>
		/// 積算用単価数量計算丸め設定
		/// </summary>
		public YardstickRoundSettingEntity YardstickRoundSetting { get; protected set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="header">構成単価表各種選択式</param>
		public YardstickHeaderCalculationEntity(YardstickPriceTableSelectionEntity header, YardstickRoundSettingEntity yardstickRoundSetting)
			: base(header)
		{
			// Order matters: SetParameters calls GetSurveyUnitPriceCommonRoundFormula, which
			// dereferences this setting.
			this.YardstickRoundSetting = yardstickRoundSetting ?? throw new ArgumentNullException();

			this.SetParameters();
		}

		protected override string GetSurveyUnitPriceRoundFormula()
		{
			return this.PriceTableHeader.SourceSurveyUnitPriceRoundFormula;
		}

		/// <summary>
		/// Title-level unit price setting, rendered as a formula string by ToString.
		/// </summary>
		protected override string GetSurveyUnitPriceCommonRoundFormula()
		{
			return this.YardstickRoundSetting.TitleUnitPriceRoundSetting.ToString();
		}
	}
}
