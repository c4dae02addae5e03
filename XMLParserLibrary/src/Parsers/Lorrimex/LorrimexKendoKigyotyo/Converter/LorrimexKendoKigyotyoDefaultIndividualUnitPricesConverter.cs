/*
 * Turns the rows of an individual unit-price summary into registered unit-price entities, one per
 * row that has a name, and does all the work in the constructor so callers only read the two
 * properties afterward. For each row it builds a unit-price element from the price text and copies
 * the summary lines. It picks a summary category and a management-cost entry by matching the row's
 * resource category against eight configured words, and adds an empty correction record. The
 * entity's final flag is true whenever the row's SiteClosingCorrection text is non-empty.
 * SuccessConvertPoint ends equal to the number of entities built, because it rises once per added
 * entity.
 */
using Newtonsoft.Json;
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader;


namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Converter
{
    class LorrimexKendoKigyotyoDefaultIndividualUnitPricesConverter
    {
        /// <summary>
        /// Supplies the eight resource-category words matched below; each converter creates its own
        /// instance.
        /// </summary>
        LorrimexKendoKigyotyoConverterConf ConverterConf { get; } = new LorrimexKendoKigyotyoConverterConf();

        /// <summary>
        /// A null or empty input sequence still yields an empty list rather than null, and
        /// SuccessConvertPoint stays at 0.
        /// </summary>
        internal LorrimexKendoKigyotyoDefaultIndividualUnitPricesConverter(string originalPath, IEnumerable<LorrimexKendoKigyotyoIndividualUnitPriceGridEntity> individualUnitPriceGridDocuments)
        {
            // インスタンス

            var ret = new List<TourokutankaEntity>();

            // 個別単価集計表を登録単価テーブルに変換
            if (individualUnitPriceGridDocuments != null && individualUnitPriceGridDocuments.Any())
            {
                // Rows whose Name is null or empty are skipped entirely: no entity is built for
                // them and they are not counted.
                foreach (var item in individualUnitPriceGridDocuments.Where(x => !string.IsNullOrEmpty(x.Name)))
                {
                    // 単価セット
                    ApproximateDoubleElemnt unit = new ApproximateDoubleElemnt();
                    double unitPriceValue = 0;

                    // There are three outcomes: empty text marks the element blank, parsable text
                    // sets its value, and unparsable text sets the value to 0 without marking it
                    // blank, so only IsBlank tells a missing price from an unreadable one.
                    if (!string.IsNullOrEmpty(item.UnitPrice))
                    {
                        // The text passes through VBReplaceNarrow before parsing, so the parse
                        // sees that result rather than the raw cell text.
                        if (double.TryParse(item.UnitPrice.VBReplaceNarrow(), out unitPriceValue))
                        {
                            unit.Value = unitPriceValue;
                        }
                        else
                        {
                            unit.Value = 0;
                        }
                    }
                    else
                    {
                        unit.IsBlank = true;
                    }

                    // 摘要
                    List<string> summaries = new List<string>();

                    // Copies into a new list, so the entity never holds the row's own collection;
                    // a null Summaries would throw here.
                    foreach (var summary in item.Summaries)
                    {
                        summaries.Add(summary);
                    }

                    // 管理費区分を作る
                    var managementCostCategory = new List<AttachKanrikuInformationEntity>();
                    // Stays empty when no configured word matches, so unmatched rows reach the
                    // entity with an empty category string.
                    var SummaryCategory = string.Empty;

                    // パターン１
                    if (item.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord1))
                    {
                        // The branches are tested in order with Contains and the first hit wins,
                        // so a resource category containing more than one configured word takes
                        // the earliest pattern; a null ResourceCategory would throw at the first
                        // test.
                        SummaryCategory = "経費";

                        // Patterns 1 and 8 always mark the entry as present and store the
                        // configured word itself, ignoring the row's ManagementCostCategory.
                        managementCostCategory.Add(new AttachKanrikuInformationEntity(
                            true, ConverterConf.ResourceCategoryWord1));
                    }
                    // パターン２
                    else if (item.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord2))
                    {
                        SummaryCategory = "材料";

                        // Patterns 2 to 7 and the fallback mark the entry as present only when the
                        // row's ManagementCostCategory is non-empty, and store that text as is.
                        managementCostCategory.Add(new AttachKanrikuInformationEntity(
                            !string.IsNullOrEmpty(item.ManagementCostCategory), item.ManagementCostCategory));
                    }
                    // パターン３
                    else if (item.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord3))
                    {
                        SummaryCategory = "材料";

                        managementCostCategory.Add(new AttachKanrikuInformationEntity(
                            !string.IsNullOrEmpty(item.ManagementCostCategory), item.ManagementCostCategory));
                    }
                    // パターン４
                    else if (item.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord4))
                    {
                        SummaryCategory = "損料";

                        managementCostCategory.Add(new AttachKanrikuInformationEntity(
                            !string.IsNullOrEmpty(item.ManagementCostCategory), item.ManagementCostCategory));
                    }
                    // パターン５
                    else if (item.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord5))
                    {
                        SummaryCategory = "材料";

                        managementCostCategory.Add(new AttachKanrikuInformationEntity(
                            !string.IsNullOrEmpty(item.ManagementCostCategory), item.ManagementCostCategory));
                    }
                    // パターン６
                    else if (item.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord6))
                    {
                        SummaryCategory = "材料";

                        managementCostCategory.Add(new AttachKanrikuInformationEntity(
                            !string.IsNullOrEmpty(item.ManagementCostCategory), item.ManagementCostCategory));
                    }
                    // パターン７
                    else if (item.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord7))
                    {
                        SummaryCategory = "労務";

                        managementCostCategory.Add(new AttachKanrikuInformationEntity(
                            !string.IsNullOrEmpty(item.ManagementCostCategory), item.ManagementCostCategory));
                    }
                    // パターン８
                    else if (item.ResourceCategory.Contains(ConverterConf.ResourceCategoryWord8))
                    {
                        SummaryCategory = "材料";

                        managementCostCategory.Add(new AttachKanrikuInformationEntity(
                            true, ConverterConf.ResourceCategoryWord8));
                    }
                    // パターンその他
                    else
                    {
                        // Rows matching none of the words still produce an entity and are counted,
                        // with an empty summary category and the row's own management-cost text.
                        managementCostCategory.Add(new AttachKanrikuInformationEntity(
                            !string.IsNullOrEmpty(item.ManagementCostCategory), item.ManagementCostCategory));
                    }


                    // 予備項目
                    AttachTankaHoseiInformationEntity tankaHosei = new AttachTankaHoseiInformationEntity();

                    // インスタンスに追加
                    ret.Add(new TourokutankaEntity(originalPath,
                                                    item.Page,
                                                    item.TotalLineNumber,
                                                    item.PageLineNumber,
                                                    item.Code,
                                                    string.Empty,
                                                    item.Name,
                                                    item.StandardName,
                                                    item.QuantityUnit,
                                                    unit,
                                                    SummaryCategory,
                                                    managementCostCategory,
                                                    summaries,
                                                    tankaHosei,
                                                    !string.IsNullOrEmpty(item.SiteClosingCorrection)));

                    // 成功した変換数を増やす
                    SuccessConvertPoint++;
                }
            }

            // プロパティにセットする
            IndividualUnitPriceDatas = ret;
        }
        /// <summary>
        ///  成功した項目数
        /// </summary>
        public int SuccessConvertPoint { get; private set; } = 0;

        /// <summary>
        ///  登録単価テーブルに変換した後の値
        /// </summary>
        public IEnumerable<TourokutankaEntity> IndividualUnitPriceDatas { get; private set; }


    }
}
