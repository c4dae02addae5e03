/*
 * Checks each calculation model against set numbers. The models are built from plain decimals,
 * round formula strings or setting entities. Some compute when they are constructed, and others
 * need Execute or a calculation method first. In these round formulas, method 3 rounds down,
 * method 4 rounds up, and a negative length counts places left of the point.
 */
using Privizo.Core.CalculationModels.ActualQuantity;
using Privizo.Core.CalculationModels.ConstructionPackage;
using Privizo.Core.CalculationModels.ConstructionPackage.EstimateUnitPrice;
using Privizo.Core.CalculationModels.ConstructionPackage.EstimateUnitPrice.CalculationEntities;
using Privizo.Core.CalculationModels.Correction;
using Privizo.Core.CalculationModels.FreeLoanMachinePrice;
using Privizo.Core.CalculationModels.RateDetail;
using Privizo.Core.Entities.Master.RateDetails;
using Privizo.Core.CalculationModels.SundryExpense;
using Privizo.Core.CalculationModels.SurveyUnitPrice;
using Privizo.Core.CalculationModels.UnitPrice;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Master.ConstructionPackages;
using Privizo.Core.Entities;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Types;
using System.Linq;
using Xunit;

namespace Privizo.Core.Tests
{
    public class CalculationModelTests
    {
        [Fact]
        public void ActualQuantityIsTheShareOfTheSurveyQuantityTimesTheQuantity()
        {
            // The three values give 30 × 100 / 40 = 75.
            Assert.Equal(75m, new ActualQuantityCalculationModel(30m, 40m, 100m).Result.RoundedValue);

            // Constitution 40 % of a 1000 package, area prices 120 after and 100 standard: 1000 * 0.4 / 100 * 120 / 120.
            var detail = new ActualQuantityConstructionPackageDetailsCalculationModel(1000m, 40m, 100m, 120m, 120m);
            Assert.Equal(4m, detail.Result.RoundedValue);
        }

        [Fact]
        public void SundryExpenseByRateByRoundingAndByBoth()
        {
            // One model is reused, and each call replaces ResultPrice.
            var model = new SundryExpenseCalculationModel();

            // The item's own rule "{1}" takes the common rule: 1234 * 0.15 = 185.1, rounded down to 185.
            model.CalculationRate(1234m, 0.15m, "{1}", "{2:3:0}");
            Assert.Equal(185m, model.ResultPrice);

            // The amount that brings 12,345 up to the next thousand.
            model.CalculationRound(12345m, "{2:4:-3}");
            // 12,345 rounded up to thousands is 13,000, and 13,000 - 12,345 = 655.
            Assert.Equal(655m, model.ResultPrice);

            // 150 of overhead on 12,000 rounds the total down to 12,100: 100 is kept.
            model.CalculationRateRound(12000m, 1000m, 0.15m, "{2:3:-2}");
            // 1000 × 0.15 = 150. 12,000 + 150 = 12,150 rounds down to 12,100, and 12,100 - 12,000
            // = 100.
            Assert.Equal(100m, model.ResultPrice);
        }

        [Fact]
        public void FreeLoanMachinePriceIsTheGapBetweenGeneralAndOwnUnitPriceTimesQuantity()
        {
            var model = new FreeLoanMachinePriceCalculationModel(1234.5m, 1000m, 3m, "{2:3:0}");
            // Execute must run before Result is read. SourceValue keeps (1234.5 - 1000) × 3 =
            // 703.5, and RoundedValue rounds it down to 703.
            model.Execute();
            Assert.Equal(703.5m, model.Result.SourceValue);
            Assert.Equal(703m, model.Result.RoundedValue);
        }

        [Fact]
        public void SurveyUnitPriceDividesTheTotalBySurveyQuantity()
        {
            var model = new SurveyUnitPriceCalculationModel(10000m, 3m, "{2:3:0}", "{0}", false);
            model.Execute();
            // 10,000 / 3 = 3,333.33..., which is rounded down to whole yen.
            Assert.Equal(3333m, model.Result.RoundedValue);
        }

        [Fact]
        public void CorrectedValueAppliesTheRateAndTheRounding()
        {
            var model = new CorrectedValueCalculationModel(1234m, 1.25m, "{2:3:-1}");
            model.Execute();
            // 1234 × 1.25 = 1542.5, which is rounded down to tens, 1540.
            Assert.Equal(1540m, model.Result.CorrectedValue);
        }

        [Fact]
        public void RoundSettingAppliedToAPrice()
        {
            // Round down to yen, keep 4 significant digits (down), then a 1000 yen stop (half up).
            var setting = new PriceRoundSettingEntity(
                new IsYenStopElement(true), new YenStopLengthElement(YenStopLengthType.YenStop1000), new YenStopMethodElement(RoundMethodType.Round),
                new IsSignificantDigitsElement(true), new SignificantDigitsLengthElement(4), new SignificantDigitsMethodElement(RoundMethodType.RoundDown),
                new RoundLengthElement(0), new RoundMethodElement(RoundMethodType.RoundDown));

            // 123,789.99 rounds down to yen, 123,789, then to four significant digits, 123,700,
            // then to the nearest thousand, 124,000.
            Assert.Equal(124000m, new BasicUnitPriceRoundUnitPriceCalculationModel(123789.99m, setting.ToString()).UnitPriceResult.RoundedValue);
            // A rule read back from its round formula (as a price table's rate rounding is) is the same rule.
            var read = new PriceRoundSettingEntity();
            read.SetValueByRoundFormulaString(setting.ToString());
            Assert.Equal(setting.ToString(), read.ToString());

            var none = new PriceRoundSettingEntity(
                new IsYenStopElement(false), new YenStopLengthElement(YenStopLengthType.None), new YenStopMethodElement(RoundMethodType.None),
                new IsSignificantDigitsElement(false), new SignificantDigitsLengthElement(0), new SignificantDigitsMethodElement(RoundMethodType.None),
                new RoundLengthElement(0), new RoundMethodElement(RoundMethodType.None));
            // A setting with every step off writes the no-rounding formula.
            Assert.Equal("{0}", none.ToString());
        }

        [Fact]
        public void ConstructionPackageEstimateUnitPriceFollowsThePackageFormulas()
        {
            // Package standard unit price Ps scaled by the machine share K1 from its standard to its estimate area price.
            var details = new[]
            {
                new ConstructionPackageFormulaDetail(1, "[Ps]*[K1r]/100*[K1t']/[K1t]", "K", "{1}"),
                new ConstructionPackageFormulaDetail(2, "[Ps]*(100-[K1r])/100", "", "{0}"),
                new ConstructionPackageFormulaDetail(3, "[1]+[2]", "", "{2:3:0}"),
            };
            var roundSettings = new[]
            {
                new ConstructionPackageRoundSettingEntity(new ConstitutionItemKeyElement("K"), new PriceRoundSettingEntity(
                    new IsYenStopElement(false), new YenStopLengthElement(YenStopLengthType.None), new YenStopMethodElement(RoundMethodType.None),
                    new IsSignificantDigitsElement(false), new SignificantDigitsLengthElement(0), new SignificantDigitsMethodElement(RoundMethodType.None),
                    new RoundLengthElement(1), new RoundMethodElement(RoundMethodType.RoundDown))),
            };
            // The stack round settings are derived from the same entries, so both lists hold K's
            // rule.
            var data = new ConstructionPackageCalculationData(roundSettings,
                roundSettings.Select(x => new ConstructionPackageDetailsStackRoundSettingEntity(x)), details);

            var area = new ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity("0", "0", "0");
            var rate = new ConstructionPackageDetailRateCalculationEntity("0");
            // Besides the standard price of 1000, only the third argument holds non-zero values,
            // 30, 300 and 333. Every other rate and area entity is zero.
            var model = new EstimateUnitPriceCalculationModel(
                new ConstructionPackageDetailStandardUnitPriceCalculationEntity("1000"),
                rate, new ConstructionPackageDetailEstimateAreaUnitPriceCalculationEntity("30", "300", "333"), area, area,
                rate, area, area, area, area,
                rate, area, area, area, area,
                area, null, data);

            // 1000 * 0.3 * 333 / 300 = 333.0 (rounded down to 0.1 by K's rule), plus 700: 1033.
            Assert.Equal(1033m, model.Result.Price);
        }

        [Fact]
        public void RateDetailTakesTheRateOfTheAmountsBand()
        {
            // Builds one rate band. All the key fields are the same, so the bands differ only in
            // sequence, limits and rate.
            RateDetailItemEntity Band(short sequence, decimal? minimum, decimal? maximum, string rate) => new RateDetailItemEntity(
                new BasicUnitPriceYearElement("2024"), new BasicUnitPriceMonthElement("04"), new BasicUnitPriceRevisionElement(1), new BasicUnitPriceCategoryCodeElement("01"),
                new BasicUnitPriceCodeElement("R1"), new BasicUnitPriceSequenceElement(1), new RateSequenceElement(sequence), new DisplayNameElement(""),
                new RateDetailMinimumValueElement(minimum), new RateDetailMaximumValueElement(maximum), new RateDisplayNameElement(""), new RateFormulaElement(rate));
            // A null limit leaves that end of the band open.
            var bands = new[] { Band(1, null, 100000m, "0.05"), Band(2, 100000m, null, "0.03") };

            // 250,000 lies in the second band (over 100,000): 3 %, 7,500.
            var model = new RateDetailCalculationModel(bands, 250000m, "{1}", "{2:3:-2}");
            // 250,000 × 0.03 = 7,500, which is already a multiple of a hundred, so rounding down
            // to hundreds keeps it.
            Assert.Equal(0.03m, model.ResultRate);
            Assert.Equal(7500m, model.ResultPrice);

            // Exactly 100,000 still belongs to the first band: 5 %, 5,000.
            Assert.Equal(0.05m, new RateDetailCalculationModel(bands, 100000m, "{1}", "{2:3:-2}").ResultRate);
        }
    }
}
