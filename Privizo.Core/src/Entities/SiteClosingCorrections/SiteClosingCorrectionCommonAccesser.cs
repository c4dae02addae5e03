/*
 * Answers about the site-closing corrections of an estimate from its master data and state: the
 * current accomplishment level, the unit price rounding a corrected basic unit price takes, and
 * the codes of the standard unit price corrections.
 */
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Master.SiteClosingCorrections;
using Privizo.Types;
using System.Linq;

namespace Privizo.Core.Entities.SiteClosingCorrections
{
    public class SiteClosingCorrectionCommonAccesser
    {
        private ConstructionEntity construction;

        public SiteClosingCorrectionCommonAccesser(ConstructionEntity construction)
        {
            this.construction = construction;
        }

        public void ChangeUnitPriceKind(ConstructionEntity construction)
        {
            this.construction = construction;
        }

        private SiteClosingCorrectionMasterData MasterData => construction.DynamicMasterData.SiteClosingCorrectionMasterData;

        /// <summary>The accomplishment level chosen for the current section; null when none.</summary>
        public SiteClosingCorrectionAccomplish GetCurrentAccomplish()
        {
            var state = construction.SiteClosingCorrectionState;
            return MasterData.SiteClosingCorrectionAccomplishes.FirstOrDefault(x =>
                x.SiteClosingSection == state.CurrentSiteClosingSection.Value && x.AccomplishOrder == state.CurrentAccomlishOrder.Value);
        }

        public string GetAccomplishCode() => GetCurrentAccomplish()?.AccomplishCode ?? string.Empty;

        public short GetAccomplishOrder() => GetCurrentAccomplish()?.AccomplishOrder ?? 0;

        /// <summary>The unit price round formula of the current section's correction of this basic unit price type; null when none.</summary>
        public string GetUnitPriceRoundFormula(BasicUnitPriceType basicUnitPriceType)
            => MasterData.SiteClosingBasicUnitPriceCorrections.FirstOrDefault(x =>
                x.SiteClosingSection == construction.SiteClosingCorrectionState.CurrentSiteClosingSection.Value && x.TargetBasicUnitPriceType == basicUnitPriceType)?.UnitPriceRoundFormula;

        private bool IsTarget => construction.SiteClosingCorrectionState.IsTarget.Value && construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;

        private short CurrentSection => construction.SiteClosingCorrectionState.CurrentSiteClosingSection.Value;

        private Master.Corrections.SiteClosingBasicUnitPriceCorrection GetBasicUnitPriceCorrection(string correctionCode)
            => MasterData.SiteClosingBasicUnitPriceCorrections.FirstOrDefault(x => x.CorrectionCode == correctionCode);

        /// <summary>The rate of the current accomplishment level for this basic unit price correction; 1 when none.</summary>
        public decimal GetBasicUnitPriceRate(string correctionCode)
        {
            var correction = GetBasicUnitPriceCorrection(correctionCode);
            if (correction == null)
            {
                return 1;
            }
            return MasterData.SiteClosingCorrectionRates.FirstOrDefault(x => x.SiteClosingSection == correction.SiteClosingSection
                && x.CorrectionKindSequence == correction.CorrectionKindSequence && x.AccomplishOrder == GetAccomplishOrder())?.CorrectionRate ?? 1;
        }

        /// <summary>
        /// Whether this basic unit price correction applies: the estimate applies site closing, the
        /// correction is of the current section and of the row's basic unit price type.
        /// </summary>
        public bool GetToBeBasicUnitPriceSelected(string correctionCode, Privizo.Core.Interfaces.Stack.IBasicUnitPriceCore stack)
        {
            var correction = GetBasicUnitPriceCorrection(correctionCode);
            return IsTarget && correction != null && correction.SiteClosingSection == CurrentSection && correction.TargetBasicUnitPriceType == stack.BasicUnitPriceType;
        }

        /// <summary>Whether the market unit price correction with this code is the current section's and applies.</summary>
        public bool GetToBeMarketUnitPriceSelected(string correctionCode)
            => IsTarget && MasterData.SiteClosingCorrections.Any(x => x.SiteClosingSection == CurrentSection && x.MarketUnitPriceCorrectionCode == correctionCode);

        /// <summary>Whether the standard unit price correction with this code is the current section's and applies.</summary>
        public bool GetToBeStandardUnitPriceSelected(string correctionCode)
            => IsTarget && MasterData.SiteClosingCorrections.Any(x => x.SiteClosingSection == CurrentSection && x.StandardUnitPriceCorrectionCode == correctionCode);

        public (string nightCode, string snowCode, string timeCode) GetStandardUnitPriceCorrectionCodes()
        {
            var codes = construction.DynamicMasterData.CorrectionMasterData.StandardUnitPriceCorrectionCode;
            return (codes?.NightCorrectionCode.Value, codes?.SnowCorrectionCode.Value, codes?.TimeConstraintCorrectionCode.Value);
        }
    }
}
