/*
 * Turns unit-price grid rows into TourokutankaEntity records, built once in the constructor and
 * exposed through TourokutankaDatas. Each row with a name has three values derived from it: its
 * unit-price cell becomes an ApproximateDoubleElemnt that is flagged approximate, blank or plain;
 * its code is split into a number part and a name part; and its summary lines go through
 * MimenixDobokuConverterUtility.GetSummaryInformations using the marks and patterns in
 * ConverterConf. SuccessConvertPoint counts the records added, so after construction it equals the
 * number of named rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Privizo.Common.Format;
using Format = Privizo.Common.Format;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Converter
{
    /// <summary>
    /// AH_横浜市土木系P工事用の登録単価エンティティへの変換クラス.
    /// </summary>
    internal class MimenixDobokuItakuDefaultTourokutankaConverter : IDefaultDataConverter
    {
        /// <summary>
        /// 成功した変換エンティティ数を取得する.
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// Supplies every regex pattern and mark used below; each converter creates its own
        /// instance, so no configuration state is shared between converters.
        /// </summary>
        private MimenixDobokuItakuConverterConf ConverterConf { get; } = new MimenixDobokuItakuConverterConf();

        /// <summary>
        /// 物件除却単価表ファイル情報からの登録単価ファイル情報取得コンストラクタ,
        /// </summary>
        /// <param name="individualUnitPriceGridDocuments">物件除却単価表情報の物件除却単価表グリッド情報.</param>
        internal MimenixDobokuItakuDefaultTourokutankaConverter(
            string originalPath, 
            MimenixDobokuIndividualUnitPriceGridDocumentEntity[] individualUnitPriceGridDocuments)
        {
            // Starts empty and is assigned to TourokutankaDatas at the end, so a null input array
            // gives an empty sequence rather than null.
            var buildingUnitPriceFileLineEntities = new List<TourokutankaEntity>();

            if (individualUnitPriceGridDocuments != null)
            {
                // Rows whose Name is null or empty are skipped entirely and are not counted in
                // SuccessConvertPoint.
                foreach (var buildingUnitPriceDocumentData in
                    individualUnitPriceGridDocuments.Where(x => !string.IsNullOrEmpty(x.Name)))
                {
                    #region 単価設定

                    // 単価が存在しない場合はブランクで評価する
                    // 単価に概算の文字が含まれていた場合には、概算の値として扱う
                    var converterUnitPrice = new ApproximateDoubleElemnt();
                    var unitPriceValue = 0.0;
                    if (!string.IsNullOrEmpty(buildingUnitPriceDocumentData.UnitPrice))
                    {
                        // When the pattern matches, only the matched substring is narrowed and
                        // parsed, not the whole cell, so the pattern's match must cover the number
                        // itself; a match that does not parse still gives an approximate value of
                        // 0.
                        if (Regex.IsMatch(buildingUnitPriceDocumentData.UnitPrice, ConverterConf.GaisanWord))
                        {
                            if (double.TryParse(
                                Format.PrivizoFormating.VBReplaceNarrow(Regex.Match(
                                    buildingUnitPriceDocumentData.UnitPrice,
                                    ConverterConf.GaisanWord).Value), out unitPriceValue))
                            {
                                converterUnitPrice.IsApproximate = true;
                                converterUnitPrice.Value = unitPriceValue;
                            }
                            else
                            {
                                converterUnitPrice.IsApproximate = true;
                                converterUnitPrice.Value = 0.0;
                            }
                        }
                        else
                        {
                            // An unparseable cell without the pattern becomes 0 with neither flag
                            // set, so it cannot be told apart from a real zero price.
                            if (double.TryParse(
                                Format.PrivizoFormating.VBReplaceNarrow(buildingUnitPriceDocumentData.UnitPrice), out unitPriceValue))
                            {
                                converterUnitPrice.Value = unitPriceValue;
                            }
                            else
                            {
                                converterUnitPrice.Value = 0.0;
                            }
                        }
                    }
                    else
                    {
                        // Only the blank flag is set; Value keeps whatever default
                        // ApproximateDoubleElemnt gives it.
                        converterUnitPrice.IsBlank = true;
                    }

                    #endregion



                    #region 累計名の統合

                    var kanrikuNumberStr = string.Empty;
                    var kanrikuName = string.Empty;
                    // Code must not be null, because Regex.Match throws on null input. No match
                    // and a match at position 0 both give Index 0, so in both cases the whole code
                    // is the number. For a match at index 3, the number is characters 0 to 2 and
                    // the name starts at index 4, because exactly one character at the match
                    // position is dropped.
                    var linkCodeMatch = Regex.Match(buildingUnitPriceDocumentData.Code, ConverterConf.LinkCodeWordRegexPattern);
                    if (linkCodeMatch.Index > 0)
                    {
                        kanrikuNumberStr = buildingUnitPriceDocumentData.Code.Substring(0, linkCodeMatch.Index);
                        kanrikuName = buildingUnitPriceDocumentData.Code.Substring(linkCodeMatch.Index + 1);
                    }
                    else
                    {
                        kanrikuNumberStr = buildingUnitPriceDocumentData.Code;
                    }

                    #endregion

                    var attachKanrikuInformationList = new List<AttachKanrikuInformationEntity>();

                    // Returns a tuple whose three parts, the attached kanriku entries, the control
                    // hosei entries and the tanka hosei information, are all taken from the row's
                    // summary lines using these configuration marks.
                    var analyzeSummaryResult = MimenixDobokuConverterUtility.GetSummaryInformations(
                        buildingUnitPriceDocumentData.Summaries,
                        ConverterConf.SyozappiSyuukeiMark,
                        ConverterConf.SyozappiSyuukeiSplitMark,
                        ConverterConf.SummaryKanrikuRegexPattern,
                        ConverterConf.SummaryCodeWordRegexPattern,
                        ConverterConf.JapaneseRegexPattern,
                        ConverterConf.SummaryTankaHosei,
                        ConverterConf.SyozappiRituMark,
                        ConverterConf.SyozappiRituUnitMark,
                        ConverterConf.TankaHoseiDivisionMark);

                    // When the summaries yield nothing, the list stays empty and is passed to the
                    // entity empty rather than null.
                    if (analyzeSummaryResult.kanrikuInformations.Any())
                    {
                        attachKanrikuInformationList.AddRange(analyzeSummaryResult.kanrikuInformations);
                        attachKanrikuInformationList = attachKanrikuInformationList.Distinct().ToList();
                    }

                    // 追加単価補正
                    var constrolHoseiList = analyzeSummaryResult.summaryLines;

                    // Path, page, total line number and page line number are passed through
                    // unchanged, so every record can be traced back to its source row.
                    buildingUnitPriceFileLineEntities.Add(new TourokutankaEntity(
                        originalPath,
                        buildingUnitPriceDocumentData.Page,
                        buildingUnitPriceDocumentData.TotalLineNumber,
                        buildingUnitPriceDocumentData.PageLineNumber,
                        kanrikuNumberStr,
                        kanrikuName,
                        buildingUnitPriceDocumentData.Name,
                        buildingUnitPriceDocumentData.Standard,
                        buildingUnitPriceDocumentData.QuantityUnit,
                        converterUnitPrice,
                        string.Empty,
                        attachKanrikuInformationList,
                        constrolHoseiList,
                        analyzeSummaryResult.attachTankaHoseiInformationEntity,
                        false));

                    // Incremented only after the entity has been added, so the count matches
                    // TourokutankaDatas.
                    SuccessConvertPoint++;
                }
            }

            this.TourokutankaDatas = buildingUnitPriceFileLineEntities;
        }

        /// <summary>
        /// 取得した登録単価データを取得する.
        /// </summary>
        public IEnumerable<TourokutankaEntity> TourokutankaDatas { get; private set; }
    }
}
