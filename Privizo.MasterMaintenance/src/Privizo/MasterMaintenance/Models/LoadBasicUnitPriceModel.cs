/*
 * Replaces all basic unit price data of one year, month, revision and category with the contents
 * of a single Excel workbook. The constructor opens the workbook, and the three duplicate-check
 * methods pass its codes to BasicUnitPriceDuplicateChecks. Load then runs inside
 * ModelHelper.Write. Delete clears nine related tables for the key. Load then inserts, in this
 * order, the prices with their detail rows, rounding settings, unit conversions, addition rates,
 * coefficients, site closing coefficients, site closing corrections and standard unit prices.
 * Every row gets the same user code and timestamp and is flagged enabled.
 */
using System;
using System.Linq;
using MySql.Data.MySqlClient;
using Privizo.Elements;
using Privizo.MariaDB.Dao;
using Privizo.MariaDB.DBEntities;
using Privizo.MasterMaintenance.ExcelVersions;
using Privizo.MasterMaintenance.Excels;
using Privizo.MasterMaintenance.Models.DuplicateChecks;
using Privizo.Types;

namespace Privizo.MasterMaintenance.Models
{
    /// <summary>
    /// 基礎単価読み込みのモデル（分類ごとの基礎単価と、端数処理・単位変換・加算率・補正係数・現場閉所補正・標準単価を置き換えます）
    /// </summary>
    public class LoadBasicUnitPriceModel : IDuplicateCheckableLoadModel
    {
        private readonly string year;
        private readonly string month;
        private readonly short revision;
        private readonly string categoryCode;
        /// <summary>
        /// Created in the constructor, so anything the workbook constructor throws stops the model
        /// from being built at all.
        /// </summary>
        private readonly BasicUnitPriceExcel excel;
        private readonly int userCode;

        public LoadBasicUnitPriceModel(string year, string month, short revision, string categoryCode, string path, BasicUnitPriceExcelVersion excelVersion, int userCode)
        {
            this.year = year;
            this.month = month;
            this.revision = revision;
            this.categoryCode = categoryCode;
            excel = new BasicUnitPriceExcel(new FilePathElement(path), excelVersion);
            this.userCode = userCode;
        }

        /// <summary>
        /// The duplicate checks use only the codes of the price rows; codes that appear only on the
        /// other sheets are not passed.
        /// </summary>
        public string DuplicateCheckExcelCode() => BasicUnitPriceDuplicateChecks.Codes(excel.BasicUnitPrices.Select(x => x.BasicUnitPriceCode));

        public string DuplicateCheckExcelDisplayCode() =>
            BasicUnitPriceDuplicateChecks.DisplayCodes(year, month, revision, categoryCode, excel.BasicUnitPrices.Select(x => (x.BasicUnitPriceCode, x.BasicUnitPriceDisplayCode)));

        public string DuplicateCheck() => BasicUnitPriceDuplicateChecks.Registered(year, month, revision, categoryCode, excel.BasicUnitPrices.Select(x => x.BasicUnitPriceCode));

        public void Load()
        {
            // Taken once, so all nine tables receive an identical UpdateTimestamp for this load.
            var now = DateTime.Now;
            ModelHelper.Write((connection, transaction) =>
            {
                // Must run first because only plain Insert calls follow, with no upsert. The old
                // rows have to be gone for the key to end up holding only the file's rows.
                Delete(connection);

                var priceDao = new BasicUnitPriceDao(connection);
                var detailDao = new BasicUnitPriceDetailDao(connection);
                // Numbered 1, 2, 3 and so on in sheet order, for the price rows only; the detail
                // rows get no display order.
                long displayOrder = 0;
                foreach (var price in excel.BasicUnitPrices)
                {
                    priceDao.Insert(new BasicUnitPriceDBEntity
                    {
                        BasicUnitPriceYear = year, BasicUnitPriceMonth = month, BasicUnitPriceRevision = revision, BasicUnitPriceCategoryCode = categoryCode,
                        BasicUnitPriceCode = price.BasicUnitPriceCode,
                        BasicUnitPriceDisplayCode = price.BasicUnitPriceDisplayCode,
                        BasicUnitPriceName = price.BasicUnitPriceName,
                        BasicUnitPriceNameKana = price.BasicUnitPriceNameKana,
                        BasicUnitPriceNameAlias = price.BasicUnitPriceNameAlias,
                        BasicUnitPriceStandardName = price.BasicUnitPriceStandardName,
                        BasicUnitPriceAggregateCategoryCode = price.BasicUnitPriceAggregateCategoryCode,
                        DisplayOrder = ++displayOrder,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                    // Each price gets exactly one detail row, with sequence 1 and type
                    // BasicUnitPrice. The addition rate, coefficient, site closing correction and
                    // standard price rows below also use sequence 1, the same value as this detail
                    // row.
                    detailDao.Insert(new BasicUnitPriceDetailDBEntity
                    {
                        BasicUnitPriceYear = year, BasicUnitPriceMonth = month, BasicUnitPriceRevision = revision, BasicUnitPriceCategoryCode = categoryCode,
                        BasicUnitPriceCode = price.BasicUnitPriceCode,
                        BasicUnitPriceSequence = 1,
                        BasicUnitPriceType = (short)BasicUnitPriceType.BasicUnitPrice,
                        Unit = price.Unit,
                        UnitPrice = price.UnitPrice,
                        UnitPriceType = price.UnitPriceType,
                        IsNotSiteClosingCorrectionTarget = price.IsNotSiteClosingCorrectionTarget,
                        Document = price.Document,
                        SelectionUnitPrice = price.SelectionUnitPrice,
                        UpdateDate = price.UpdateDate,
                        Remarks = price.Remarks,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }

                var roundDao = new BasicUnitPriceRoundSettingDao(connection);
                // Each setting row carries its own price code from the sheet; the loop does not
                // look that code up among the price rows above.
                foreach (var round in excel.BasicUnitPriceRoundSettings)
                {
                    // The yen-stop and significant-digit switches are stored as 1 or 0, and the
                    // yen-stop length and the enum methods are cast to int. For example, IsYenStop
                    // true with a yen-stop length of 2 is passed as 1 and 2.
                    roundDao.Insert(new BasicUnitPriceRoundSettingDBEntity(year, month, revision, categoryCode, round.BasicUnitPriceCode,
                        round.YenStop.IsYenStop.Value ? 1 : 0, (int)round.YenStop.YenStopLength.Value, (int)round.YenStop.YenStopMethod.Value,
                        round.SignificantDigits.IsSignificantDigits.Value ? 1 : 0, round.SignificantDigits.SignificantDigitsLength.Value, (int)round.SignificantDigits.SignificantDigitsMethod.Value,
                        round.Round.RoundLength.Value, (int)round.Round.RoundMethod.Value, true, userCode, now));
                }

                var conversionDao = new BasicUnitPriceUnitConversionDao(connection);
                foreach (var conversion in excel.UnitConversions)
                {
                    // Keyed by price code and the unit sequence given in the sheet, so several
                    // units for one price keep the file's own numbering.
                    conversionDao.Insert(new BasicUnitPriceUnitConversionDBEntity
                    {
                        BasicUnitPriceYear = year, BasicUnitPriceMonth = month, BasicUnitPriceRevision = revision, BasicUnitPriceCategoryCode = categoryCode,
                        BasicUnitPriceCode = conversion.BasicUnitPriceCode,
                        BasicUnitPriceUnitSequence = conversion.BasicUnitPriceUnitSequence,
                        Unit = conversion.Unit,
                        Factor = conversion.Factor,
                        RoundFormula = conversion.RoundFormula,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }

                var additionDao = new BasicUnitPriceAdditionRateDao(connection);
                foreach (var addition in excel.BasicUnitPriceAdditionRates)
                {
                    additionDao.Insert(new BasicUnitPriceAdditionRateDBEntity
                    {
                        BasicUnitPriceYear = year, BasicUnitPriceMonth = month, BasicUnitPriceRevision = revision, BasicUnitPriceCategoryCode = categoryCode,
                        BasicUnitPriceCode = addition.BasicUnitPriceCode,
                        BasicUnitPriceSequence = 1,
                        AdditionSymbol = addition.AdditionSymbol,
                        AdditionName = addition.AdditionName,
                        AdditionRate = addition.AdditionRate,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }

                var coefficientDao = new BasicUnitPriceCoefficientDao(connection);
                foreach (var coefficient in excel.BasicUnitPriceCoefficients)
                {
                    coefficientDao.Insert(new BasicUnitPriceCoefficientDBEntity
                    {
                        BasicUnitPriceYear = year, BasicUnitPriceMonth = month, BasicUnitPriceRevision = revision, BasicUnitPriceCategoryCode = categoryCode,
                        BasicUnitPriceCode = coefficient.BasicUnitPriceCode,
                        BasicUnitPriceSequence = 1,
                        CoefficientSymbol = coefficient.CoefficientSymbol,
                        CoefficientName = coefficient.CoefficientName,
                        Coefficient = coefficient.Coefficient,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }

                // These rows are keyed by coefficient code and accomplish code, not by price code.
                var siteClosingCoefficientDao = new MarketUnitPriceSiteClosingCoefficientDao(connection);
                foreach (var coefficient in excel.MarketUnitPriceSiteClosingCoefficients)
                {
                    siteClosingCoefficientDao.Insert(new MarketUnitPriceSiteClosingCoefficientDBEntity
                    {
                        BasicUnitPriceYear = year, BasicUnitPriceMonth = month, BasicUnitPriceRevision = revision, BasicUnitPriceCategoryCode = categoryCode,
                        CoefficientCode = coefficient.CoefficientCode,
                        AccomplishCode = coefficient.AccomplishCode,
                        CoefficientName = coefficient.CoefficientName,
                        CoefficientSection = coefficient.CoefficientSection,
                        Coefficient = coefficient.Coefficient,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }

                var siteClosingCorrectionDao = new MarketUnitPriceSiteClosingCorrectionDao(connection);
                // Each correction row pairs a price code with a coefficient code, and both codes
                // come from the file.
                foreach (var correction in excel.MarketUnitPriceSiteClosingCorrections)
                {
                    siteClosingCorrectionDao.Insert(new MarketUnitPriceSiteClosingCorrectionDBEntity
                    {
                        BasicUnitPriceYear = year, BasicUnitPriceMonth = month, BasicUnitPriceRevision = revision, BasicUnitPriceCategoryCode = categoryCode,
                        BasicUnitPriceCode = correction.BasicUnitPriceCode,
                        BasicUnitPriceSequence = 1,
                        CoefficientCode = correction.CoefficientCode,
                        Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                    });
                }

                var standardDao = new StandardUnitPriceDao(connection);
                // GroupBy keeps codes in order of first appearance and keeps rows in sheet order
                // within each code, so the sequence restarts for each code. Rows for codes A, A, B
                // are numbered 1, 2 and 1.
                foreach (var group in excel.StandardUnitPrices.GroupBy(x => x.BasicUnitPriceCode))
                {
                    short sequence = 0;
                    foreach (var standard in group)
                    {
                        standardDao.Insert(new StandardUnitPriceDBEntity
                        {
                            BasicUnitPriceYear = year, BasicUnitPriceMonth = month, BasicUnitPriceRevision = revision, BasicUnitPriceCategoryCode = categoryCode,
                            BasicUnitPriceCode = standard.BasicUnitPriceCode,
                            BasicUnitPriceSequence = 1,
                            StandardUnitPriceSequence = ++sequence,
                            NightCorrectionState = standard.NightCorrectionState,
                            SnowCorrectionState = standard.SnowCorrectionState,
                            TimeConstraintCorrectionState = standard.TimeConstraintCorrectionState,
                            AccomplishCode = standard.AccomplishCode,
                            UnitPrice = standard.UnitPrice,
                            Document = standard.Document,
                            Enabled = true, UpdateUserCode = userCode, UpdateTimestamp = now,
                        });
                    }
                }
            });
        }

        /// <summary>
        /// Deletes by the same year, month, revision and category from the nine tables that Load
        /// fills. A table added to Load needs its delete here as well, or its old rows survive a
        /// reload.
        /// </summary>
        private void Delete(MySqlConnection connection)
        {
            new BasicUnitPriceDao(connection).Delete(year, month, revision, categoryCode);
            new BasicUnitPriceDetailDao(connection).Delete(year, month, revision, categoryCode);
            new BasicUnitPriceRoundSettingDao(connection).Delete(year, month, revision, categoryCode);
            new BasicUnitPriceUnitConversionDao(connection).Delete(year, month, revision, categoryCode);
            new BasicUnitPriceAdditionRateDao(connection).Delete(year, month, revision, categoryCode);
            new BasicUnitPriceCoefficientDao(connection).Delete(year, month, revision, categoryCode);
            new MarketUnitPriceSiteClosingCoefficientDao(connection).Delete(year, month, revision, categoryCode);
            new MarketUnitPriceSiteClosingCorrectionDao(connection).Delete(year, month, revision, categoryCode);
            new StandardUnitPriceDao(connection).Delete(year, month, revision, categoryCode);
        }
    }
}
