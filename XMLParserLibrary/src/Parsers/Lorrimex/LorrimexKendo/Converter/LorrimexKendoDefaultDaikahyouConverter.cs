/*
 * Turns the reader's price tables and construction packages into DaikahyouEntity records, all
 * inside the constructor. Before any rows are read, it changes the reader's own lists. Headerless
 * tables and floated conditions are attached to the titled table on the previous page. Each titled
 * table also takes in same-titled tables on the following consecutive pages, and those tables are
 * then skipped. Every table that remains gets a title entity, with page and line counters shared
 * by both table kinds, and its rows become grid cores carrying codes, quantities, prices,
 * correction data, overhead marks and expense categories. All words and patterns come from one
 * converter configuration instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Privizo.Common.Format;
using Privizo.Elements;
using Privizo.Types;

using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Converter
{
    /// <summary>
    /// Default代価表へのコンバータ
    /// </summary>
    internal class LorrimexKendoDefaultDaikahyouConverter
    {
        /// <summary>
        /// Supplies every word, separator and regex pattern used below. Changing its values changes
        /// which rows are skipped, split or classified.
        /// </summary>
        private LorrimexKendoConverterConf ConverterConf { get; } = new LorrimexKendoConverterConf();

        /// <summary>
        /// 変換に成功したポイント
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// Default代価表群
        /// </summary>
        public IEnumerable<DaikahyouEntity> DaikahyouDatas { get; private set; }

        /// <summary>
        /// LorrimexKendo data using Default
        /// </summary>
        /// <param name="originalPath"></param>
        /// <param name="beforeData"></param>
        internal LorrimexKendoDefaultDaikahyouConverter(string originalPath, AHPDFXMLLorrimexKendoReader beforeData)
        {
            // Stays empty when the reader has no price tables, because the whole conversion,
            // construction packages included, sits inside the null check below.
            List<DaikahyouEntity> daikahyouDatas = new List<DaikahyouEntity>();

            if (beforeData.PriceTableDocumentElements != null)
            {
                int tempLinecount = 0;
                int tempLinenumber = 0;
                int tempPageCount = 0;

                // 一時的に、タイトルが無い内訳書などは、直前の工事代価表へ結合する
                MergeNoHeaderPriceTables(beforeData);

                // Walks the reader's list in stored order. The merge call below appends rows into
                // these same element objects while the loop runs.
                foreach (var priceTableDocumentElement in beforeData.PriceTableDocumentElements)
                {
                    // Tables with no title or an empty title name are skipped. MergePriceTable
                    // runs only after those checks and has side effects: it appends the rows and
                    // conditions of same-titled tables on the next consecutive pages to this
                    // element, and it returns false for an element that is itself such a
                    // continuation, which is then not emitted. Because the merge runs inside the
                    // condition, the subtotal and unit price below already see the merged rows.
                    if (priceTableDocumentElement.TitleContentsElement != null && !priceTableDocumentElement.TitleContentsElement.TitleName.Equals(string.Empty) &&
                        MergePriceTable(priceTableDocumentElement, beforeData.PriceTableDocumentElements.ToList()))
                    {
                        tempLinecount++;

                        // A table on a new page restarts the per-page line number at 1; a table on
                        // the same page counts on from the previous one.
                        if (priceTableDocumentElement.TitleContentsElement.Page != tempPageCount)
                        {
                            tempPageCount = priceTableDocumentElement.TitleContentsElement.Page;
                            tempLinenumber = 1;
                        }
                        else
                        {
                            tempLinenumber++;
                        }

                        // Designation is the first part of SeparateNumbersUnit on TitleSanteisu,
                        // parsed as a double, or 0 when that part is empty or unparsable; the
                        // second part becomes the resource category code. The block category code
                        // is the title number code followed by the category text. 内訳書 maps to
                        // Breakdown, 下位内訳書 to LowerBreakdown, 単価表 to UnitCostTable, and any other
                        // text to CostComparisonTable. Only a 単価表 with a non-empty TitleStepInf is
                        // marked approximate-quantity-only.
                        var title = new PriceTableTitleEntity(
                            pdfSourcePath: originalPath,
                            titlePage: priceTableDocumentElement.TitleContentsElement.Page,
                            totalLineNumber: tempLinecount,
                            pageLineNumber: tempLinenumber,
                            titleNumberCode: priceTableDocumentElement.TitleContentsElement.TitleNumberCode + priceTableDocumentElement.TitleContentsElement.TitleCategory,
                            titleName: priceTableDocumentElement.TitleContentsElement.TitleName,
                            santeisu: PrivizoFormating.SeparateNumbersUnit(priceTableDocumentElement.TitleContentsElement.TitleSanteisu).Item1 is string sanTeiSuUnit1 && !string.IsNullOrEmpty(sanTeiSuUnit1) && double.TryParse(sanTeiSuUnit1, out double sanTeiSuResult1) ? sanTeiSuResult1 : 0,
                            titleQuantityUnit: PrivizoFormating.SeparateNumbersUnit(priceTableDocumentElement.TitleContentsElement.TitleSanteisu).Item2,
                            titleStandardName: string.Empty,
                            titleBranchNumber: string.Empty,
                            attachConfirmHoseiInformation: new AttachConfirmHoseiInformation(),
                            AttachKanrikuInformation: new AttachKanrikuInformationEntity(false, string.Empty),
                            titleApplicableYearVersion: priceTableDocumentElement.TitleContentsElement.TitleApplicableYearVersion,
                            titleGoukeikingaku: GetTotalPrice(priceTableDocumentElement.GridContentsElements),
                            titleTanka: GetUnitPrice(priceTableDocumentElement.GridContentsElements),
                            titleStackKind: priceTableDocumentElement.TitleContentsElement.TitleCategory == "内訳書" ? PDFTitleStackKind.Breakdown :
                                               priceTableDocumentElement.TitleContentsElement.TitleCategory == "下位内訳書" ? PDFTitleStackKind.LowerBreakdown :
                                               priceTableDocumentElement.TitleContentsElement.TitleCategory == "単価表" ? PDFTitleStackKind.UnitCostTable : PDFTitleStackKind.CostComparisonTable,
                            titleIsSpecial: priceTableDocumentElement.TitleContentsElement.TitleCategory == "単価表" && !string.IsNullOrEmpty(priceTableDocumentElement.TitleContentsElement.TitleStepInf),
                            titleCode: priceTableDocumentElement.TitleContentsElement.TitleCode);

                        // Pairs the title with grid cores built from the table's rows and
                        // conditions, which may include merged ones.
                        daikahyouDatas.Add(new DaikahyouEntity(
                            title,
                            CreateGridContentsCoreEntity(originalPath, priceTableDocumentElement, beforeData)));

                        // Counts emitted tables only, so continuation tables skipped by the merge
                        // do not add to it.
                        SuccessConvertPoint++;
                    }
                }

                // Construction packages are handled after all price tables, with the same filter,
                // merge and counter logic, so their lineCount values always follow those of the
                // price tables.
                foreach (var priceTableConstructionPackageDocumentElement in beforeData.PriceTableConstructionPackageDocumentElements)
                {
                    // Applies the same skip rule as the price-table loop: untitled or blank-named
                    // packages, and packages that MergeConstructionPackage reports as
                    // continuations, are not emitted.
                    if (priceTableConstructionPackageDocumentElement.TitleContentsElement != null && !priceTableConstructionPackageDocumentElement.TitleContentsElement.TitleName.Equals(string.Empty) &&
                        MergeConstructionPackage(priceTableConstructionPackageDocumentElement, beforeData.PriceTableConstructionPackageDocumentElements.ToList()))
                    {
                        tempLinecount++;

                        // tempPageCount carries over from the price-table loop, so the first
                        // package's page is compared with the page of the last emitted price
                        // table.
                        if (priceTableConstructionPackageDocumentElement.TitleContentsElement.Page != tempPageCount)
                        {
                            tempPageCount = priceTableConstructionPackageDocumentElement.TitleContentsElement.Page;
                            tempLinenumber = 1;
                        }
                        else
                        {
                            tempLinenumber++;
                        }

                        // Unlike price tables, the subtotal is always the fixed element (0, false,
                        // true), the kind is always UnitCostTable and the quantity-only flag is
                        // always false. The unit price comes from the area unit price of the last
                        // row.
                        var title = new PriceTableTitleEntity(
                            pdfSourcePath: originalPath,
                            titlePage: priceTableConstructionPackageDocumentElement.TitleContentsElement.Page,
                            totalLineNumber: tempLinecount,
                            pageLineNumber: tempLinenumber,
                            titleNumberCode: priceTableConstructionPackageDocumentElement.TitleContentsElement.TitleNumberCode + priceTableConstructionPackageDocumentElement.TitleContentsElement.TitleCategory,
                            titleName: priceTableConstructionPackageDocumentElement.TitleContentsElement.TitleName,
                            santeisu: PrivizoFormating.SeparateNumbersUnit(priceTableConstructionPackageDocumentElement.TitleContentsElement.TitleSanteisu).Item1 is string sanTeiSuUnit2 && !string.IsNullOrEmpty(sanTeiSuUnit2) && double.TryParse(sanTeiSuUnit2, out double sanTeiSuResult2) ? sanTeiSuResult2 : 0,
                            titleQuantityUnit: PrivizoFormating.SeparateNumbersUnit(priceTableConstructionPackageDocumentElement.TitleContentsElement.TitleSanteisu).Item2,
                            titleStandardName: string.Empty,
                            titleBranchNumber: string.Empty,
                            attachConfirmHoseiInformation: new AttachConfirmHoseiInformation(),
                            AttachKanrikuInformation: new AttachKanrikuInformationEntity(false, string.Empty),
                            titleApplicableYearVersion: priceTableConstructionPackageDocumentElement.TitleContentsElement.TitleApplicableYearVersion,
                            titleGoukeikingaku: new ApproximateDoubleElemnt(0, false, true),
                            titleTanka: GetUnitPrice(priceTableConstructionPackageDocumentElement.GridContentsElements),
                            titleStackKind: PDFTitleStackKind.UnitCostTable,
                            titleIsSpecial: false,
                            titleCode: priceTableConstructionPackageDocumentElement.TitleContentsElement.TitleCode);

                        // Grid cores here use the construction-package row shape, which carries a
                        // composition rate and a display code instead of a quantity.
                        daikahyouDatas.Add(new DaikahyouEntity(
                            title,
                            CreateGridContentsCoreConstructionPackageEntity(originalPath, priceTableConstructionPackageDocumentElement)));

                        SuccessConvertPoint++;
                    }
                }
            }

            // Exposes the collected list as an enumerable. The reader's lists keep the rows and
            // conditions added to them during conversion.
            DaikahyouDatas = daikahyouDatas;
        }

        /// <summary>
        /// Builds one grid core per row, skipping rows with an empty name and the total row. Each
        /// kept row is parsed on its own, and the table's non-blank conditions are then attached as
        /// a whole. The rows must already be merged, so this is called only after MergePriceTable
        /// has returned true.
        /// </summary>
        private GridContentsEntity CreateGridContentsCoreEntity(string originalPath, LorrimexKendoPriceTableDocumentEntity priceTableDocumentElement, AHPDFXMLLorrimexKendoReader beforeData)
        {
            List<GridContentsCoreEntity> cores = new List<GridContentsCoreEntity>();

            foreach (LorrimexKendoPriceTableDetailEntity detail in priceTableDocumentElement.GridContentsElements)
            {
                // The name is normalized only for the total-word comparison; the raw DetailName is
                // kept as the item name. DetailName must not be null, since Equals is called on
                // it.
                if (!detail.DetailName.Equals(string.Empty) && !ConverterConf.TotalWord.Equals(PrivizoFormating.ReplacePrivizoFormatStringEx(detail.DetailName)))
                {
                    var kgpath = originalPath;
                    var kgpage = detail.DetailPage;
                    var kgline = detail.DetailLineNumber;
                    // Starts as the Default line type with no base mark and no rate, and is
                    // replaced below only for overhead rows.
                    LineInformationEntity kglinfo = new LineInformationEntity(LineInformationType.Default, null, null);

                    // 小挿
                    if (detail.DetailName.Contains(ConverterConf.ShozappiWord) || detail.DetailStandard.Contains(ConverterConf.ShozappiSumWord))
                    {
                        // A row is an overhead row when its name contains ShozappiWord or its
                        // standard contains ShozappiSumWord. The name checks run in the order
                        // rate-rounding, rounding, rate, so a name containing several of these
                        // words takes the first matching branch. Both the aggregation-base mark
                        // and the rate are read from DetailStandard.
                        if (detail.DetailName.Contains(ConverterConf.ShozappiRitsuMarumeWord))
                        {
                            var Kshozeikeisankiso = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(detail.DetailStandard, ConverterConf.ShozappiSumWord, ConverterConf.ShozappiMultiplicationWord);
                            var Ksyozeiritu = ConverterUtility.GetSyozappiRitu_Name(detail.DetailStandard, ConverterConf.ShozappiMultiplicationWord, ConverterConf.ShozappiUnitPercentWord);
                            kglinfo = new LineInformationEntity(LineInformationType.RituMarume, Kshozeikeisankiso.Item1, Ksyozeiritu.Item1);
                        }
                        else if (detail.DetailName.Contains(ConverterConf.ShozappiMarumeWord))
                        {
                            var sinfo = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(detail.DetailStandard, ConverterConf.ShozappiSumWord, ConverterConf.ShozappiMultiplicationWord);
                            // Rounding-only rows carry the base mark but no rate.
                            kglinfo = new LineInformationEntity(LineInformationType.Marume, sinfo.Item1, null);
                        }
                        else if (detail.DetailName.Contains(ConverterConf.ShozappiRitsuWord))
                        {
                            var Kshozeikeisankiso = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(detail.DetailStandard, ConverterConf.ShozappiSumWord, ConverterConf.ShozappiMultiplicationWord);
                            var Ksyozeiritu = ConverterUtility.GetSyozappiRitu_Name(detail.DetailStandard, ConverterConf.ShozappiMultiplicationWord, ConverterConf.ShozappiUnitPercentWord);
                            kglinfo = new LineInformationEntity(LineInformationType.Ritu, Kshozeikeisankiso.Item1, Ksyozeiritu.Item1);
                        }
                        else if (detail.DetailStandard.Contains(ConverterConf.ShozappiSumWord) && detail.DetailStandard.Contains(ConverterConf.ShozappiMultiplicationWord))
                        {
                            // This is the fallback when the name gives no type but the standard
                            // contains both the sum word and the multiplication word; the type is
                            // then left open as RituOrRituMarume. An overhead row that matches
                            // none of the branches stays Default.
                            var Kshozeikeisankiso = ConverterUtility.GetKeisanyoSyozappiSyuukeiMark_Name(detail.DetailStandard, ConverterConf.ShozappiSumWord, ConverterConf.ShozappiMultiplicationWord);
                            var Ksyozeiritu = ConverterUtility.GetSyozappiRitu_Name(detail.DetailStandard, ConverterConf.ShozappiMultiplicationWord, ConverterConf.ShozappiUnitPercentWord);
                            kglinfo = new LineInformationEntity(LineInformationType.RituOrRituMarume, Kshozeikeisankiso.Item1, Ksyozeiritu.Item1);
                        }
                    }

                    // One correction object is shared by the upper-unit cell and the summary lines
                    // further down. Later sources add reasons to the same object, and a later
                    // numeric coefficient replaces an earlier one.
                    var kgconfirm = new AttachConfirmHoseiInformation();
                    if (!string.IsNullOrEmpty(detail.DetailUnitUpper))
                    {
                        // 補正係数or補正理由
                        var hosei = Regex.Match(detail.DetailUnitUpper, ConverterConf.GetHoseiValueRegex).Value;
                        // The matched text becomes a coefficient when it parses as a double and a
                        // reason otherwise. The coefficient is stored by formatting the parsed
                        // double back with ToString, so "1.50" is stored as "1.5". When the
                        // pattern does not match, Value is empty and an empty reason is added.
                        if (double.TryParse(hosei, out double hvalule))
                        {
                            kgconfirm.ConfirmHoseiInformationCoefficient = hvalule.ToString();
                        }
                        else
                        {
                            kgconfirm.HoseiInformations.Add(new HoseiInformation(hosei, false));
                        }
                    }

                    var kgkanrikuinfo = new List<AttachKanrikuInformationEntity>();
                    // Only the listed expense marks yield a code. An empty result means the row
                    // gets no expense-category entry.
                    var kgcode = GetAttachKanrikuInformations(detail.DetailExpenseKindAggregateMark);
                    if (!string.IsNullOrEmpty(kgcode))
                    {
                        kgkanrikuinfo.Add(new AttachKanrikuInformationEntity(true, kgcode));
                    }


                    // Full-width parentheses are removed before normalizing, then the link pattern
                    // splits the code into two parts.
                    var kgstrsp = PrivizoFormating.ReplacePrivizoFormatStringEx(detail.DetailCode.Replace("（", "").Replace("）", ""));
                    var kgre = Regex.Match(kgstrsp, ConverterConf.LinkCodeWordRegexPattern);
                    string kgblockcode = string.Empty;
                    string kgresourcecode = string.Empty;
                    // A failed match also reports Index 0, so both "no match" and "match at the
                    // first character" leave the whole string as the block code. Otherwise one
                    // character at the match index is dropped. Example: a match at index 4 of a
                    // nine-character code makes characters 0 to 3 the block code and 5 to 8 the
                    // resource code, even when the match is longer than one character.
                    if (kgre.Index > 0)
                    {
                        // 前半と後半に分割
                        kgblockcode = kgstrsp.Substring(0, kgre.Index);
                        kgresourcecode = kgstrsp.Substring(kgre.Index + 1);
                    }
                    else
                    {
                        kgblockcode = kgstrsp;
                    }

                    var kgname = detail.DetailName;
                    var kgded = detail.DetailStandard;
                    var kgunit = detail.DetailUnitLower;
                    // Quantity has three outcomes: an empty cell sets IsBlank; text that fails to
                    // parse after VBReplaceNarrow gives 0 without setting IsBlank; a number gives
                    // its value.
                    var kgquantity = new ApproximateDoubleElemnt();
                    if (!string.IsNullOrEmpty(detail.DetailQuantityLower))
                    {
                        if (double.TryParse(detail.DetailQuantityLower.VBReplaceNarrow(), out double result))
                        {
                            kgquantity.Value = result;
                        }
                        else
                        {
                            kgquantity.Value = 0;
                        }
                    }
                    else
                    {
                        kgquantity.IsBlank = true;
                    }

                    // Both unit-price elements follow the quantity rule and are filled from the
                    // same DetailUnitPriceLower cell, so they end up with identical value and
                    // blank state.
                    var kgupriceinadvanceascendingorder = new ApproximateDoubleElemnt(0, false, false);
                    if (!string.IsNullOrEmpty(detail.DetailUnitPriceLower))
                    {
                        if (double.TryParse(detail.DetailUnitPriceLower.VBReplaceNarrow(), out double result))
                        {
                            kgupriceinadvanceascendingorder.Value = result;
                        }
                        else
                        {
                            kgupriceinadvanceascendingorder.Value = 0;
                        }
                    }
                    else
                    {
                        kgupriceinadvanceascendingorder.IsBlank = true;
                    }

                    var kgupriceascendingorder = new ApproximateDoubleElemnt(0, false, false);
                    if (!string.IsNullOrEmpty(detail.DetailUnitPriceLower))
                    {
                        if (double.TryParse(detail.DetailUnitPriceLower.VBReplaceNarrow(), out double result))
                        {
                            kgupriceascendingorder.Value = result;
                        }
                        else
                        {
                            kgupriceascendingorder.Value = 0;
                        }
                    }
                    else
                    {
                        kgupriceascendingorder.IsBlank = true;
                    }

                    // The aggregation text is split first by the SyozappiSyuukeiMark regex and
                    // then by SyozappiSyuukeiSplitMark. Only pieces that parse as int are kept, in
                    // order. Text that does not match the mark pattern gives an empty list.
                    var kgshozeikeisanmokuroku = new List<int>();
                    // 集計記号
                    if (Regex.IsMatch(detail.DetailSyozappiMarkNumbers, ConverterConf.SyozappiSyuukeiMark))
                    {
                        // Empty pieces, such as those produced around a leading mark, fail
                        // int.TryParse and are dropped. Repeated numbers are kept as they appear.
                        foreach (var sd2 in Regex.Split(detail.DetailSyozappiMarkNumbers, ConverterConf.SyozappiSyuukeiMark))
                        {
                            foreach (var sd3 in sd2.Split(ConverterConf.SyozappiSyuukeiSplitMark))
                            {
                                if (int.TryParse(sd3, out int sd3Result))
                                {
                                    kgshozeikeisanmokuroku.Add(sd3Result);
                                }
                            }
                        }
                    }

                    // Display notes are built in a fixed order: link information first, then
                    // summaries that are not correction lines, then remarks.
                    var kgambohyoji = new List<string>();
                    if (!string.IsNullOrEmpty(detail.DetailLinkInformation))
                    {
                        kgambohyoji.Add(detail.DetailLinkInformation);
                    }

                    foreach (var summary in detail.DetailSummaries)
                    {
                        // Summaries that match HoseiString go to the correction data instead of
                        // the notes, using the same coefficient-or-reason rule as the upper-unit
                        // cell. A later numeric summary overwrites an earlier coefficient.
                        if (Regex.IsMatch(summary, ConverterConf.HoseiString))
                        {
                            // 補正係数or補正理由
                            var hosei = Regex.Match(summary, ConverterConf.GetHoseiValueRegex).Value;
                            if (double.TryParse(hosei, out double hvalule))
                            {
                                kgconfirm.ConfirmHoseiInformationCoefficient = hvalule.ToString();
                            }
                            else
                            {
                                kgconfirm.HoseiInformations.Add(new HoseiInformation(hosei, false));
                            }
                        }
                        else
                        {
                            kgambohyoji.Add(summary);
                        }
                    }

                    if (!string.IsNullOrEmpty(detail.DetailRemarks))
                    {
                        kgambohyoji.Add(detail.DetailRemarks);
                    }

                    // Link target text is kept only when the link information mentions the
                    // lower-classification abbreviation or the unit-cost-table word. In that case
                    // the abbreviation is expanded to the full classification word; any other link
                    // text leaves the target empty.
                    string kgibco = string.Empty;
                    if (detail.DetailLinkInformation.Contains(ConverterConf.TitleCategoryLowerClassificationAbbreviation) || detail.DetailLinkInformation.Contains(ConverterConf.TankahyouWord))
                    {
                        kgibco = detail.DetailLinkInformation.Replace(ConverterConf.TitleCategoryLowerClassificationAbbreviation, ConverterConf.TitleCategoryLowerClassification);
                    }

                    // Unit-price correction and used registered unit prices start empty, and
                    // per-row conditions are always an empty sequence, because conditions are
                    // attached at table level below.
                    AttachTankaHoseiInformationEntity kgutanka = new AttachTankaHoseiInformationEntity();

                    cores.Add(new GridContentsCoreEntity(kgpath, kgpage, kgline, kglinfo, kgresourcecode, kgconfirm, kgkanrikuinfo, kgblockcode, kgname, kgded, Enumerable.Empty<PDFConditionEntity>(), kgunit, kgquantity, kgupriceinadvanceascendingorder, kgupriceascendingorder, kgambohyoji, kgshozeikeisanmokuroku, kgibco, kgutanka, new List<UsedTourokutankaInformationEntity>()));
                }
            }

            // Only table conditions with a non-blank input value are converted, in their stored
            // order. This includes floated conditions attached earlier and conditions merged from
            // continuation pages.
            List<PDFConditionEntity> pDFConditionEntities = new List<PDFConditionEntity>();

            if (priceTableDocumentElement.ConditionContentsElements.Any())
            {
                foreach (var property in priceTableDocumentElement.ConditionContentsElements.Where(x => !string.IsNullOrEmpty(x.InputValue) && !string.IsNullOrWhiteSpace(x.InputValue)))
                {
                    bool isrealnumberinput = false;

                    // The real-number flag is always passed as false here.
                    pDFConditionEntities.Add(new PDFConditionEntity(property.ConditionCode, property.ConditionName, property.InputValue, property.ConditionValue, false, isrealnumberinput));
                }
            }

            return new GridContentsEntity(cores, pDFConditionEntities, Enumerable.Empty<BranchNumberEntity>());
        }

        /// <summary>
        /// Builds grid cores for a construction package. Rows with an empty name and the row whose
        /// normalized standard is 標準単価 are left out, and conditions are attached in the same way as
        /// for price tables.
        /// </summary>
        private GridContentsEntity CreateGridContentsCoreConstructionPackageEntity(string originalPath, LorrimexKendoPriceTableConstructionPackageDocumentEntity priceTableDocumentElement)
        {
            List<GridContentsCoreConstructionPackageEntity> cores = new List<GridContentsCoreConstructionPackageEntity>();
            foreach (LorrimexKendoPriceTableConstructionPackageDetailEntity detail in priceTableDocumentElement.GridContentsElements)
            {
                if (!detail.DetailName.Equals(string.Empty) && !"標準単価".Equals(PrivizoFormating.ReplacePrivizoFormatStringEx(detail.DetailStandard)))
                {
                    var kgpath = originalPath;
                    var kgpage = detail.DetailPage;
                    var kgline = detail.DetailLineNumber;

                    var kgcode = string.Empty;
                    // The code is the text after the first link-pattern match, skipping the one
                    // character at the match index; without a match, the whole serial number is
                    // used. Example: a match at index 3 yields the substring starting at index 4.
                    if (Regex.IsMatch(detail.SerialNumber, ConverterConf.LinkCodeWordRegexPattern))
                    {
                        Match re = Regex.Match(detail.SerialNumber, ConverterConf.LinkCodeWordRegexPattern);
                        kgcode = detail.SerialNumber.Substring(re.Index + 1);
                    }
                    else
                    {
                        kgcode = detail.SerialNumber;
                    }

                    // The upper info cell takes precedence. When it has text, the matched value is
                    // always stored as a reason, even if it is numeric, and the lower cell is
                    // ignored. Only when the upper cell is empty is the lower cell read, and then
                    // a coefficient is stored only if the text parses; otherwise nothing is
                    // stored.
                    var kgconfirm = new AttachConfirmHoseiInformation();
                    if (!string.IsNullOrEmpty(detail.DetailInfoUpper))
                    {
                        // 補正理由
                        var hosei = Regex.Match(detail.DetailInfoUpper, ConverterConf.GetHoseiValueRegex).Value;
                        kgconfirm.HoseiInformations.Add(new HoseiInformation(hosei, false));
                    }
                    else if (!string.IsNullOrEmpty(detail.DetailInfoLower))
                    {
                        // 補正係数
                        var hosei = Regex.Match(detail.DetailInfoLower, ConverterConf.GetHoseiValueRegex).Value;
                        if (double.TryParse(hosei, out double hvalule))
                        {
                            kgconfirm.ConfirmHoseiInformationCoefficient = hvalule.ToString();
                        }
                    }


                    // Package rows never receive expense-category entries.
                    var kgkanrikuinfo = new List<AttachKanrikuInformationEntity>();

                    // The composition rate starts as the (0, false, true) element and becomes
                    // (value, false, false) only when DetailCompositionRate parses. The unit is
                    // always empty.
                    var kgcompositionrate = new ApproximateDoubleElemnt(0, false, true);
                    if (double.TryParse(detail.DetailCompositionRate, out double kgcompositionrateresult))
                    {
                        kgcompositionrate = new ApproximateDoubleElemnt(kgcompositionrateresult, false, false);
                    }

                    var kgcodedokuji = detail.DisplayCode;
                    var kgname = detail.DetailName;
                    var kgded = detail.DetailStandard;
                    var kgunit = string.Empty;

                    // The in-advance price always keeps its default. Only the other price can be
                    // replaced, by the area unit price, using the same parse-or-default rule.
                    var kgupriceinadvanceascendingorder = new ApproximateDoubleElemnt(0, false, true);

                    var kgupriceascendingorder = new ApproximateDoubleElemnt(0, false, true);
                    // XMLで分岐している
                    if (double.TryParse(detail.DetailAreaUnitPriceLower, out double kgupvalueresult))
                    {
                        kgupriceascendingorder = new ApproximateDoubleElemnt(kgupvalueresult, false, false);
                    }

                    var kgambohyoji = detail.DetailSummaries;

                    cores.Add(new GridContentsCoreConstructionPackageEntity(kgpath, kgpage, kgline, kgcode, kgconfirm, kgkanrikuinfo, kgcompositionrate, kgcodedokuji, kgname, kgded, kgunit, kgupriceinadvanceascendingorder, kgupriceascendingorder, kgambohyoji));
                }
            }

            List<PDFConditionEntity> pDFConditionEntities = new List<PDFConditionEntity>();

            // Uses the same non-blank input filter as price tables, with the real-number flag
            // fixed to false.
            if (priceTableDocumentElement.ConditionContentsElements.Any())
            {
                foreach (var property in priceTableDocumentElement.ConditionContentsElements.Where(x => !string.IsNullOrEmpty(x.InputValue) && !string.IsNullOrWhiteSpace(x.InputValue)))
                {
                    pDFConditionEntities.Add(new PDFConditionEntity(property.ConditionCode, property.ConditionName, property.InputValue, property.ConditionValue, false, false));
                }
            }

            return new GridContentsEntity(cores, pDFConditionEntities, Enumerable.Empty<BranchNumberEntity>());
        }

        /// <summary>
        /// 条件が実数値の入力かどうか判定
        /// </summary>
        /// <param name="condition">条件</param>
        /// <returns>入力値が実数値ならTrue。入力値の末尾にカンマが追加されたらFalse。入力値＋カンマで条件値ならFalse。余分な文字列が入力されたらFalse。それ以外はTrue。</returns>
        private bool IsRealNumberInput(LorrimexKendoPriceTableConditionEntity condition)
        {
            // The checks run in order and the first one that applies decides the result. A name
            // containing RealNumberInputWord returns true, and so does an input that contains a
            // comma or is not an int. Example: inputs "2,5" and "abc" both return true before the
            // condition value is looked at.
            if (condition.ConditionName.Contains(ConverterConf.RealNumberInputWord))
            {
                return true;
            }

            if (condition.InputValue.Contains(",") || !int.TryParse(condition.InputValue, out int value))
            {
                return true;
            }

            // temp is the leading number of the condition value, as text. The result can be true
            // only when temp equals the trimmed input; any other case returns false.
            var temp = PrivizoFormating.FromTheBeginningNumbers(condition.ConditionValue).ToString();
            // 入力値が「入力＋カンマ」の条件値と一致する場合、カンマの入力を促しFalse。実数値（面積など）の場合は除く
            if (temp.Equals(condition.InputValue.Trim()))
            {
                // 実数値かどうかの判定。（mm2）が（mm）となる条件があるので対処。100mm足す12桁（0.000000001～）を面積の実数値と判定。
                if (ConverterConf.NotRealNumberInputWords.Any(x => condition.ConditionValue.Contains(x)))
                {
                    // 「寸法」が重要かは不明
                    return false;
                }

                // Example: with temp "5", a condition value that still has 12 or more characters
                // after removing every "5" returns false, and a shorter remainder returns true.
                // Replace removes every occurrence of temp, not only the leading one.
                if (condition.ConditionValue.Replace(temp, string.Empty).Length >= 12)
                {
                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Changes the reader in place. It must run before the main loops so that moved rows and
        /// conditions appear in totals, unit prices and grid cores.
        /// </summary>
        private void MergeNoHeaderPriceTables(AHPDFXMLLorrimexKendoReader beforeData)
        {
            foreach (var priceTableDocumentElement in beforeData.PriceTableDocumentElements)
            {
                // A headerless table is appended to the last titled table whose page is one before
                // the page of its first row. Example: rows starting on page 6 join the last titled
                // table on page 5. If there is no titled table on page 5, the rows do not appear
                // in the output, because untitled tables are never emitted.
                if (priceTableDocumentElement.TitleContentsElement == null &&
                    priceTableDocumentElement.GridContentsElements != null &&
                    priceTableDocumentElement.GridContentsElements.Any())
                {
                    var temp = beforeData.PriceTableDocumentElements.LastOrDefault(x =>
                    x.TitleContentsElement != null &&
                    x.TitleContentsElement.Page == priceTableDocumentElement.GridContentsElements.First().DetailPage - 1);

                    if (temp != null)
                    {
                        // AddRange extends the titled table's own list. The headerless element
                        // stays in the list, but it is skipped later because it has no title.
                        temp.GridContentsElements.AddRange(priceTableDocumentElement.GridContentsElements);
                    }
                }
            }

            // Applies the same rule to construction packages, which join only other construction
            // packages.
            foreach (var priceTableDocumentElement in beforeData.PriceTableConstructionPackageDocumentElements)
            {
                if (priceTableDocumentElement.TitleContentsElement == null &&
                    priceTableDocumentElement.GridContentsElements != null &&
                    priceTableDocumentElement.GridContentsElements.Any())
                {
                    var temp = beforeData.PriceTableConstructionPackageDocumentElements.LastOrDefault(x =>
                    x.TitleContentsElement != null &&
                    x.TitleContentsElement.Page == priceTableDocumentElement.GridContentsElements.First().DetailPage - 1);

                    if (temp != null)
                    {
                        temp.GridContentsElements.AddRange(priceTableDocumentElement.GridContentsElements);
                    }
                }
            }

            // Each floated group is placed by the page of its first condition, so a group must not
            // be empty, since First throws on an empty sequence. The candidate targets are the
            // last titled table of each kind on the previous page.
            foreach (var floatedConditions in beforeData.PriceTableFloatedConditions)
            {
                var priceTableTarget = beforeData.PriceTableDocumentElements.LastOrDefault(x =>
                    x.TitleContentsElement != null &&
                    x.TitleContentsElement.Page == floatedConditions.First().ConditionPage - 1);

                var constructionPackageTarget = beforeData.PriceTableConstructionPackageDocumentElements.LastOrDefault(x =>
                    x.TitleContentsElement != null &&
                    x.TitleContentsElement.Page == floatedConditions.First().ConditionPage - 1);

                // When only one kind has a target, the conditions go there. When both have one,
                // the target with the larger title Sequence wins, and ties go to the construction
                // package. Conditions whose ConditionCode the target already holds are skipped.
                // Because the filter is evaluated lazily while adding, a second condition with the
                // same code in one group is skipped as well.
                if (priceTableTarget != null && constructionPackageTarget == null)
                {
                    foreach (var condition in floatedConditions.Where(x => !priceTableTarget.ConditionContentsElements.Any(y => y.ConditionCode == x.ConditionCode)))
                    {
                        priceTableTarget.ConditionContentsElements.Add(condition);
                    }
                }
                else if (priceTableTarget == null && constructionPackageTarget != null)
                {
                    foreach (var condition in floatedConditions.Where(x => !constructionPackageTarget.ConditionContentsElements.Any(y => y.ConditionCode == x.ConditionCode)))
                    {
                        constructionPackageTarget.ConditionContentsElements.Add(condition);
                    }
                }
                else if (priceTableTarget != null && constructionPackageTarget != null)
                {
                    if (priceTableTarget.TitleContentsElement.Sequence > constructionPackageTarget.TitleContentsElement.Sequence)
                    {
                        foreach (var condition in floatedConditions.Where(x => !priceTableTarget.ConditionContentsElements.Any(y => y.ConditionCode == x.ConditionCode)))
                        {
                            priceTableTarget.ConditionContentsElements.Add(condition);
                        }
                    }
                    else
                    {
                        foreach (var condition in floatedConditions.Where(x => !constructionPackageTarget.ConditionContentsElements.Any(y => y.ConditionCode == x.ConditionCode)))
                        {
                            constructionPackageTarget.ConditionContentsElements.Add(condition);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// テーブルを結合する
        /// </summary>
        /// <param name="priceTableDocumentElement">一つ目のテーブル</param>
        /// <param name="beforeData">一つ目より前のテーブル</param>
        /// <returns>条件を採用すればTrue</returns>
        private bool MergePriceTable(LorrimexKendoPriceTableDocumentEntity priceTableDocumentElement, List<LorrimexKendoPriceTableDocumentEntity> beforeData)
        {
            // Candidates are the other tables with the same title number code, name and code,
            // ordered by page. tempcountpage starts at this table's page and goes up by one after
            // each merge. A candidate on page tempcountpage + 1 has its rows and conditions
            // appended to this table; a candidate on the page before this table ends the walk.
            var targets = beforeData.Where(x => x != priceTableDocumentElement && x.TitleContentsElement != null &&
            x.TitleContentsElement.TitleNumberCode == priceTableDocumentElement.TitleContentsElement.TitleNumberCode &&
            x.TitleContentsElement.TitleName == priceTableDocumentElement.TitleContentsElement.TitleName &&
            x.TitleContentsElement.TitleCode == priceTableDocumentElement.TitleContentsElement.TitleCode)
                .OrderBy(x => x.TitleContentsElement.Page);
            var tempcountpage = priceTableDocumentElement.TitleContentsElement.Page;

            bool flage = false;
            bool flagb = false;
            if (targets.Any())
            {
                // タイトルが同じ場合は続きとみなして統合する
                foreach (var target in targets)
                {
                    // Example: same-titled tables on pages 3, 4 and 5. For page 3, candidates 4
                    // and 5 each match the next page and are merged, so the method returns true.
                    // For page 4, candidate 3 is on the previous page and sets flagb, so the
                    // method returns false and page 4 is skipped as a continuation.
                    if (tempcountpage + 1 == target.TitleContentsElement.Page)
                    {
                        priceTableDocumentElement.GridContentsElements.AddRange(target.GridContentsElements);
                        priceTableDocumentElement.ConditionContentsElements.AddRange(target.ConditionContentsElements);
                        flage = true;
                    }
                    else
                    {
                        // A non-adjacent candidate is passed over without advancing the page
                        // counter.
                        if (flage)
                        {
                            // タイトルにページを飛ばしたものは除外
                            continue;
                        }

                        if (target.TitleContentsElement.Page != priceTableDocumentElement.TitleContentsElement.Page - 1)
                        {
                            continue;
                        }

                        // 最初の見つかったタイトルまでページが離れてなければ削除
                        flagb = true;
                        break;
                    }

                    tempcountpage++;
                }
            }

            // Returns true when there were no candidates or at least one merge happened. It
            // returns false only when a candidate on the previous page existed and none was merged.
            if (!flage && !flagb)
            {
                return true;
            }

            if (flage)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 施工パッケージを結合する
        /// </summary>
        /// <param name="constructionPackageDocumentElement">一つ目の施工パッケージ</param>
        /// <param name="beforeData">一つ目より前の施工パッケージ</param>
        /// <returns>条件を採用すればTrue</returns>
        private bool MergeConstructionPackage(LorrimexKendoPriceTableConstructionPackageDocumentEntity constructionPackageDocumentElement, List<LorrimexKendoPriceTableConstructionPackageDocumentEntity> beforeData)
        {
            // Uses the same candidate search, merge walk and return rule as MergePriceTable,
            // applied to construction packages only.
            var targets = beforeData.Where(x => x != constructionPackageDocumentElement && x.TitleContentsElement != null &&
            x.TitleContentsElement.TitleNumberCode == constructionPackageDocumentElement.TitleContentsElement.TitleNumberCode &&
            x.TitleContentsElement.TitleName == constructionPackageDocumentElement.TitleContentsElement.TitleName &&
            x.TitleContentsElement.TitleCode == constructionPackageDocumentElement.TitleContentsElement.TitleCode)
                .OrderBy(x => x.TitleContentsElement.Page);
            var tempcountpage = constructionPackageDocumentElement.TitleContentsElement.Page;

            bool flage = false;
            bool flagb = false;
            if (targets.Any())
            {
                // タイトルが同じ場合は続きとみなして統合する
                foreach (var target in targets)
                {
                    if (tempcountpage + 1 == target.TitleContentsElement.Page)
                    {
                        constructionPackageDocumentElement.GridContentsElements.AddRange(target.GridContentsElements);
                        constructionPackageDocumentElement.ConditionContentsElements.AddRange(target.ConditionContentsElements);
                        flage = true;
                    }
                    else
                    {
                        if (flage)
                        {
                            // タイトルにページを飛ばしたものは除外
                            continue;
                        }

                        if (target.TitleContentsElement.Page != constructionPackageDocumentElement.TitleContentsElement.Page - 1)
                        {
                            continue;
                        }

                        // 最初の見つかったタイトルまでページが離れてなければ削除
                        flagb = true;
                        break;
                    }

                    tempcountpage++;
                }
            }

            if (!flage && !flagb)
            {
                return true;
            }

            if (flage)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// 合計の金額を取りだす
        /// </summary>
        /// <param name="priceTableDetailEntities">代価表の行要素</param>
        /// <returns>取得した合計、取得できなければブランク</returns>
        private ApproximateDoubleElemnt GetTotalPrice(List<LorrimexKendoPriceTableDetailEntity> priceTableDetailEntities)
        {
            // Starts blank. It becomes non-blank only when the last row with an empty name and a
            // standard containing 合計 has a price that parses. Example: a price of "12000" gives
            // 12000; an unparsable price leaves the result blank.
            var result = new ApproximateDoubleElemnt
            {
                IsBlank = true, // デフォルトはブランク
                IsApproximate = false
            };

            if (priceTableDetailEntities != null)
            {
                // After merging, the last 合計 row is the one from the latest page of the joined
                // table.
                var temp = priceTableDetailEntities.LastOrDefault(x => string.IsNullOrEmpty(x.DetailName) && x.DetailStandard.Contains("合計"));
                if (temp != null)
                {
                    if (!string.IsNullOrEmpty(temp.DetailPriceLower))
                    {
                        if (double.TryParse(temp.DetailPriceLower, out double doubleValue))
                        {
                            result.IsBlank = false;
                            result.Value = doubleValue;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 標準単価の単価を取りだす
        /// </summary>
        /// <param name="priceTableDetailEntities">代価表の行要素</param>
        /// <returns>取得した標準単価、ブランクなら0.0</returns>
        private double GetUnitPrice(List<LorrimexKendoPriceTableDetailEntity> priceTableDetailEntities)
        {
            double result = 0.0;

            if (priceTableDetailEntities != null)
            {
                // Only the very last row is checked, and only when both its name and its standard
                // are empty; a last row with a name gives 0. A price that fails to parse also
                // gives 0, because TryParse sets result to 0 on failure.
                var temp = priceTableDetailEntities.LastOrDefault();
                if (temp != null)
                {
                    if (string.IsNullOrEmpty(temp.DetailName) && string.IsNullOrEmpty(temp.DetailStandard))
                    {
                        if (!string.IsNullOrEmpty(temp.DetailPriceLower))
                        {
                            double.TryParse(temp.DetailPriceLower, out result);
                            return result;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 標準単価の単価を取りだす
        /// </summary>
        /// <param name="priceTableConstructionPackageDetailEntities">施工パッケージの行要素</param>
        /// <returns>取得した標準単価、ブランクなら0.0</returns>
        private double GetUnitPrice(List<LorrimexKendoPriceTableConstructionPackageDetailEntity> priceTableConstructionPackageDetailEntities)
        {
            double result = 0.0;

            if (priceTableConstructionPackageDetailEntities != null)
            {
                // Applies the same last-row rule as the price-table overload, but reads the area
                // unit price instead of DetailPriceLower.
                var temp = priceTableConstructionPackageDetailEntities.LastOrDefault();
                if (temp != null)
                {
                    if (string.IsNullOrEmpty(temp.DetailName) && string.IsNullOrEmpty(temp.DetailStandard))
                    {
                        if (!string.IsNullOrEmpty(temp.DetailAreaUnitPriceLower))
                        {
                            double.TryParse(temp.DetailAreaUnitPriceLower, out result);
                            return result;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// 経費集計区分によって、紐付ける種目の経費集計区分を取得する
        /// </summary>
        /// <param name="expenseKindAggregateMark">経費集計区分</param>
        /// <returns>補完する区分</returns>
        private string GetAttachKanrikuInformations(string expenseKindAggregateMark)
        {
            // Matches the whole mark exactly and case-sensitively; each listed mark maps to 管理区:
            // followed by the same mark, so K2 becomes 管理区:K2. Any other value, including empty,
            // null or a padded mark such as " 1", returns empty, which the caller treats as no
            // entry.
            switch (expenseKindAggregateMark)
            {
                case "1":
                    return "管理区:1";

                case "2":
                    return "管理区:2";

                case "5":
                    return "管理区:5";

                case "7":
                    return "管理区:7";

                case "8":
                    return "管理区:8";

                case "9":
                    return "管理区:9";

                case "T":
                    return "管理区:T";

                case "K1":
                    return "管理区:K1";

                case "K2":
                    return "管理区:K2";

                case "K3":
                    return "管理区:K3";

                case "K4":
                    return "管理区:K4";

                case "H":
                    return "管理区:H";

                case "U":
                    return "管理区:U";

                default:
                    return string.Empty;
            }
        }
    }
}
