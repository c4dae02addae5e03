/*
 * Converts the grid rows of individually registered unit prices into TourokutankaEntity records in
 * one pass inside the constructor, so the results are ready once the object exists. Each named row
 * gets a parsed price, a copied summary list, a resource type, and a management-cost entry. The
 * resource type and management-cost entry are chosen by matching the row's resource category
 * against the configured words in a fixed order. Each record also gets an empty correction entity.
 * SuccessConvertPoint counts the records made and IndividualUnitPriceDatas holds them; both are
 * set only here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;
using Privizo.Common.Format;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Converter
{
    internal class LorrimexKendoKigyotyoDefaultIndividualUnitPricesConverter
    {
        /// <summary>
        /// Supplies the category words matched below; each converter builds its own instance.
        /// </summary>
        private LorrimexKendoKigyotyoConverterConf ConverterConf { get; } = new LorrimexKendoKigyotyoConverterConf();

        /// <summary>
        /// A null or empty sequence leaves an empty list and a count of zero.
        /// </summary>
        internal LorrimexKendoKigyotyoDefaultIndividualUnitPricesConverter(string originalPath, IEnumerable<LorrimexKendoKigyotyoIndividualUnitPriceGridEntity> individualUnitPriceGridDocuments)
        {
            var individualUnitPriceDatas = new List<TourokutankaEntity>();

            if (individualUnitPriceGridDocuments != null && individualUnitPriceGridDocuments.Any())
            {
                // Rows whose Name is null or empty are skipped entirely and are not counted.
                foreach (var data in individualUnitPriceGridDocuments.Where(x => !string.IsNullOrEmpty(x.Name)))
                {
                    // The price has three outcomes. It takes the parsed number when parsing
                    // succeeds, Value 0 when the text is present but fails to parse, or IsBlank
                    // when the text is missing. A blank cell therefore stays distinguishable from
                    // an unreadable one.
                    var price = new ApproximateDoubleElemnt();
                    if (!string.IsNullOrEmpty(data.UnitPrice))
                    {
                        // The text goes through VBReplaceNarrow before TryParse, which parses with
                        // the current culture.
                        if (double.TryParse(data.UnitPrice.VBReplaceNarrow(), out var priceTmp))
                        {
                            price.Value = priceTmp;
                        }
                        else
                        {
                            price.Value = 0;
                        }
                    }
                    else
                    {
                        price.IsBlank = true;
                    }

                    // The row's summaries are copied one by one into a new list owned by the
                    // record.
                    var summaries = new List<string>();
                    foreach (var summary in data.Summaries)
                    {
                        summaries.Add(summary);
                    }

                    var kanriku = new List<AttachKanrikuInformationEntity>();
                    var shigenType = string.Empty;
                    // The first matching word wins, so order matters: a category containing both
                    // Word2 and Word7 takes the Word2 branch. Contains is an ordinal substring
                    // test. Words 1 and 8 always set the flag to true and store the matched word
                    // itself. Every other branch, including no match, sets the flag only when
                    // ManagementCostCategory has text and stores that text. No match leaves
                    // shigenType empty.
                    if (data.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord1))
                    {
                        shigenType = "経費";
                        kanriku.Add(new AttachKanrikuInformationEntity(true, ConverterConf.ResourceCategoryWord1));
                    }
                    else if (data.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord2))
                    {
                        shigenType = "材料";
                        kanriku.Add(new AttachKanrikuInformationEntity(!string.IsNullOrEmpty(data.ManagementCostCategory), data.ManagementCostCategory));
                    }
                    else if (data.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord3))
                    {
                        shigenType = "材料";
                        kanriku.Add(new AttachKanrikuInformationEntity(!string.IsNullOrEmpty(data.ManagementCostCategory), data.ManagementCostCategory));
                    }
                    else if (data.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord4))
                    {
                        shigenType = "損料";
                        kanriku.Add(new AttachKanrikuInformationEntity(!string.IsNullOrEmpty(data.ManagementCostCategory), data.ManagementCostCategory));
                    }
                    else if (data.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord5))
                    {
                        shigenType = "材料";
                        kanriku.Add(new AttachKanrikuInformationEntity(!string.IsNullOrEmpty(data.ManagementCostCategory), data.ManagementCostCategory));
                    }
                    else if (data.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord6))
                    {
                        shigenType = "材料";
                        kanriku.Add(new AttachKanrikuInformationEntity(!string.IsNullOrEmpty(data.ManagementCostCategory), data.ManagementCostCategory));
                    }
                    else if (data.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord7))
                    {
                        shigenType = "労務";
                        kanriku.Add(new AttachKanrikuInformationEntity(!string.IsNullOrEmpty(data.ManagementCostCategory), data.ManagementCostCategory));
                    }
                    else if (data.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord8))
                    {
                        shigenType = "材料";
                        kanriku.Add(new AttachKanrikuInformationEntity(true, ConverterConf.ResourceCategoryWord8));
                    }
                    else
                    {
                        kanriku.Add(new AttachKanrikuInformationEntity(!string.IsNullOrEmpty(data.ManagementCostCategory), data.ManagementCostCategory));
                    }

                    // A default correction entity, since no unit-price correction data is read
                    // from these rows.
                    var kojiCosts = new AttachTankaHoseiInformationEntity();

                    // Page and line numbers come straight from the grid row, and the second code
                    // argument is always empty. The last argument is true whenever
                    // SiteClosingCorrection has any text.
                    individualUnitPriceDatas.Add(new TourokutankaEntity(
                        originalPath,
                        data.Page,
                        data.TotalLineNumber,
                        data.PageLineNumber,
                        data.Code,
                        string.Empty,
                        data.Name,
                        data.StandardName,
                        data.QuantityUnit,
                        price,
                        shigenType,
                        kanriku,
                        summaries,
                        kojiCosts,
                        !string.IsNullOrEmpty(data.SiteClosingCorrection)));
                    // Incremented once per record added, so after the loop the count equals the
                    // number of named rows.
                    SuccessConvertPoint++;
                }
            }

            // Assigned even when nothing was converted, so callers get an empty list rather than
            // null.
            IndividualUnitPriceDatas = individualUnitPriceDatas;
        }

        /// <summary>
        /// Counts only records produced; it reflects no price-parse failures.
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        public IEnumerable<TourokutankaEntity> IndividualUnitPriceDatas { get; private set; }
    }
}
