/*
 * Builds the calculation model for rate-based detail rows of a system unit price. It sums the
 * prices of the sibling rows that count toward the sundry expense selected by SundryExpenseNumber,
 * then hands that sum, the master rate rows and the price rounding formulas to
 * RateDetailCalculationModel.
 */
using Privizo.Core.CalculationModels.RateDetail;
using Privizo.Core.Entities.Master.RateDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Calculator.CalculationEntities.Details;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Function.DaikaHyouSentaku.Model.Calculator.SystemUnitPrice
{
    public class RateDetailCalculator
    {
        public IEnumerable<RateDetailItemEntity> RateDetailItems { get; private set; }

        public SystemUnitPriceCalculationInformation Information { get; }

        public int SundryExpenseNumber { get; private set; }

        public RateDetailCalculator(IEnumerable<RateDetailItemEntity> masterDataRows, SystemUnitPriceCalculationInformation information, int sundryExpenseNumber)
        {
            this.RateDetailItems = masterDataRows ?? throw new ArgumentNullException(); ;
            this.Information = information ?? throw new ArgumentNullException();
            this.SundryExpenseNumber = sundryExpenseNumber;
        }

        public RateDetailCalculationModel ExecuteCalculation()
        {
            // A sibling counts only if its flag at index SundryExpenseNumber is set and it is not
            // supplied goods. For example, prices 1000 (flagged), 500 (flagged, supplied goods)
            // and 300 (unflagged) sum to 1000.
            decimal sundrypriceSum = Privizo.Common.Utility.Utility.SumDecimal(this.Information.Siblings.Where(x => x.IsSundryExpenseTargets[this.SundryExpenseNumber].Value && !x.IsSuppliedGoodsTarget).Select(x => x.Price.ToDecimal()));
            return new RateDetailCalculationModel(
                this.RateDetailItems,
                sundrypriceSum,
                Information.PriceRoundFormula,
                this.Information.PriceCommonRoundFormula);
        }
    }
}
