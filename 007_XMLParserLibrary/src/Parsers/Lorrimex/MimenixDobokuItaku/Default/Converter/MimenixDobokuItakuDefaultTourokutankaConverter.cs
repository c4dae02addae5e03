/*
 * Builds registered unit-price records from the individual unit-price grid rows, all inside the
 * constructor. Rows with an empty name are skipped. For each remaining row, the unit price becomes
 * an approximate, blank or plain number. The code is split into a code and a link code. The notes
 * are handed to MimenixDobokuConverterUtility.GetSummaryInformations, which returns kanriku
 * information, code menus and unit-price adjustment information for the entity. The finished list
 * is exposed through TourokutankaDatas, and SuccessConvertPoint counts the rows turned into
 * entities.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Agents;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Entities.StaticInstances;
using XMLParserLibrary.Extension.DataJoin;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Default.Reader;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Converter
{
    class MimenixDobokuItakuDefaultTourokutankaConverter : IDefaultDataConverter
    {
        private MimenixDobokuItakuConverterConf ConverterConf { get; } = new MimenixDobokuItakuConverterConf();

        /// <summary>
        /// All conversion happens here. A null array still leaves TourokutankaDatas as an empty
        /// list and SuccessConvertPoint at zero.
        /// </summary>
        internal MimenixDobokuItakuDefaultTourokutankaConverter(string originalPath, MimenixDobokuIndividualUnitPriceGridDocumentEntity[] individualUnitPriceGridDocuments)
        {
            List <TourokutankaEntity> tankaDatas = new List<TourokutankaEntity>();
            if (individualUnitPriceGridDocuments != null)
            {
                foreach (var individualUnitPriceGridDocument in individualUnitPriceGridDocuments.Where(x => !string.IsNullOrEmpty(x.Name)))
                {
                    var unitPrice = new ApproximateDoubleElemnt();
                    double unitPriceDouble = 0;
                    if (!string.IsNullOrEmpty(individualUnitPriceGridDocument.UnitPrice))
                    {
                        // When the price contains a match for GaisanWord, only the matched text is
                        // normalised and parsed, not the whole cell. A match that fails to parse
                        // is still flagged approximate, with value 0.
                        if (Regex.IsMatch(individualUnitPriceGridDocument.UnitPrice, this.ConverterConf.GaisanWord))
                        {
                            if (double.TryParse(PrivizoFormating.VBReplaceNarrow(Regex.Match(individualUnitPriceGridDocument.UnitPrice, this.ConverterConf.GaisanWord).Value), out unitPriceDouble))
                            {
                                unitPrice.IsApproximate = true;
                                unitPrice.Value = unitPriceDouble;
                            }
                            else
                            {
                                unitPrice.IsApproximate = true;
                                unitPrice.Value = 0;
                            }
                        }
                        else if (double.TryParse(PrivizoFormating.VBReplaceNarrow(individualUnitPriceGridDocument.UnitPrice), out unitPriceDouble))
                        {
                            unitPrice.Value = unitPriceDouble;
                        }
                        else
                        {
                            unitPrice.Value = 0;
                        }
                    } else
                    {
                        unitPrice.IsBlank = true;
                    }
                    // A failed match also reports Index 0, so both "no match" and "match at the
                    // very start" keep the whole code and leave linkCode empty.
                    Match linkCodeMatch = Regex.Match(individualUnitPriceGridDocument.Code, ConverterConf.LinkCodeWordRegexPattern);
                    string code = string.Empty;
                    string linkCode = string.Empty;

                    if (linkCodeMatch.Index > 0)
                    {
                        code = individualUnitPriceGridDocument.Code.Substring(0, linkCodeMatch.Index);
                        // Index+1 drops exactly one character at the match position. For example,
                        // code "A12X34" with the match starting at index 3 gives code "A12" and
                        // linkCode "34".
                        linkCode = individualUnitPriceGridDocument.Code.Substring(linkCodeMatch.Index+1);
                    }
                    else
                    {
                        code = individualUnitPriceGridDocument.Code;
                    }
                    List<AttachKanrikuInformationEntity> kanrikuInformations = new List<AttachKanrikuInformationEntity>();
                    var resultSummary = MimenixDobokuConverterUtility.GetSummaryInformations(individualUnitPriceGridDocument.Summaries, ConverterConf.SyozappiSyuukeiMark, ConverterConf.SyozappiSyuukeiSplitMark, ConverterConf.SummaryKanrikuRegexPattern,
                        ConverterConf.SummaryCodeWordRegexPattern, ConverterConf.JapaneseRegexPattern, ConverterConf.SummaryTankaHosei, ConverterConf.SyozappiRituMark, ConverterConf.SyozappiRituUnitMark,ConverterConf.TankaHoseiDivisionMark);

                    // Copies the kanriku entries into a new list, so the entity does not hold the
                    // list the utility returned.
                    if(resultSummary.attachKanrikuInformations.Any())
                    {
                        kanrikuInformations.AddRange(resultSummary.attachKanrikuInformations);
                    }
                    var codeMenus = resultSummary.codeMenus;

                    tankaDatas.Add(new TourokutankaEntity(originalPath, individualUnitPriceGridDocument.Page, individualUnitPriceGridDocument.TotalLineNumber, individualUnitPriceGridDocument.PageLineNumber
                        , code, linkCode, individualUnitPriceGridDocument.Name, individualUnitPriceGridDocument.Standard, individualUnitPriceGridDocument.QuantityUnit, unitPrice
                        , string.Empty, kanrikuInformations, codeMenus, resultSummary.attachTankaHoseiInformationEntity, false));
                    // Incremented once per entity added, so it equals the number of named rows
                    // converted.
                    SuccessConvertPoint++;
                }
            }
            TourokutankaDatas = tankaDatas;
        }
        public int SuccessConvertPoint { get; private set; }

        public IEnumerable<TourokutankaEntity> TourokutankaDatas { get; private set; }
    }
}
