using Privizo.Function.ReportSupport.Construction.Model;
using Xunit;

namespace Privizo.Tests.Function
{
    public class ReportSupportTests
    {
        /// <summary>
        /// The bid support as ReportConstructionSupportViewModel joins it: the limits come from the
        /// planned price and its three rates, the bid amount from the construction difference, the
        /// slider rate and the random maximum.
        /// </summary>
        [Fact]
        public void LimitsAndBidAmountFollowThePlannedPrice()
        {
            var limits = new LimitPriceCalculationModel(10000000m, 1.0, 0.95, 0.8, null, null);
            limits.Execute();
            Assert.Equal(10000000m, limits.CurrentPrice);
            Assert.Equal(9500000m, limits.UpperPrice);
            Assert.Equal(8000000m, limits.LowerPrice);

            var bid = new ConstructionPriceCalculationModel(50m, 1000m, 0.9);
            bid.Execute();
            Assert.Equal(950m, bid.Result);
        }
    }
}
