/*
 * Builds all output in the constructor. Every grid row with a non-empty name becomes one
 * TourokutankaEntity, in input order. For each row, the price text is parsed and the code is split
 * at the first match of the link pattern. The row's summaries go to
 * MimenixDobokuConverterUtility.GetSummaryInformations, whose tuple supplies the kanriku list and
 * the two trailing constructor arguments. The finished list and the success count are then read
 * through properties that only this class can set.
 */
using Newtonsoft.Json;
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter
{
    internal class MimenixDobokuDefaultTourokutankaConverter : IDefaultDataConverter
    {
        /// <summary>
        /// Holds every pattern and mark passed to the regex match and to the summary utility below.
        /// </summary>
        MimenixDobokuConverterConf ConverterConf { get; } = new MimenixDobokuConverterConf();

        internal MimenixDobokuDefaultTourokutankaConverter(string originalPath, MimenixDobokuIndividualUnitPriceGridDocumentEntity[] individualUnitPriceGridDocuments)
        {
            var tourokutankaDatas = new List<TourokutankaEntity>();

            if (individualUnitPriceGridDocuments != null)
            {
                // Rows with a null or empty Name are skipped entirely, so they produce no entity
                // and do not raise SuccessConvertPoint.
                foreach (var rowEntity in individualUnitPriceGridDocuments.Where(x => !string.IsNullOrEmpty(x.Name)))
                {
                    var unitPrice = new ApproximateDoubleElemnt();

                    var unitPriceDouble = default(double);

                    // Only empty or null text sets IsBlank. Non-empty text that fails to parse is
                    // stored as 0.0, so a garbled price cannot be told apart from a real zero.
                    if (!string.IsNullOrEmpty(rowEntity.UnitPrice))
                    {
                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(rowEntity.UnitPrice), out unitPriceDouble))
                        {
                            unitPrice.Value = unitPriceDouble;
                        }
                        else
                        {
                            unitPrice.Value = 0.0;
                        }
                    }
                    else
                    {
                        unitPrice.IsBlank = true;
                    }

                    var match = Regex.Match(rowEntity.Code, ConverterConf.LinkCodeWordRegexPattern);

                    var workCode = string.Empty;
                    var kikakuCode = string.Empty;

                    // Index is 0 both when nothing matches and when the match starts the string,
                    // so either way the whole code becomes the work code. Otherwise one character
                    // at the match is dropped: if the pattern matched "-" in "A123-45", work is
                    // "A123" and kikaku "45".
                    if (match.Index > 0)
                    {
                        workCode = rowEntity.Code.Substring(0, match.Index);
                        kikakuCode = rowEntity.Code.Substring(match.Index + 1);
                    }
                    else
                    {
                        workCode = rowEntity.Code;
                    }

                    var kanrikus = new List<AttachKanrikuInformationEntity>();

                    //単価補正
                    var hoseiInfo = MimenixDobokuConverterUtility.GetSummaryInformations(
                        rowEntity.Summaries,
                        ConverterConf.SyozappiSyuukeiMark,
                        ConverterConf.SyozappiSyuukeiSplitMark,
                        ConverterConf.SummaryKanrikuRegexPattern,
                        ConverterConf.SummaryCodeWordRegexPattern,
                        ConverterConf.JapaneseRegexPattern,
                        ConverterConf.SummaryTankaHosei,
                        ConverterConf.SyozappiRituMark,
                        ConverterConf.SyozappiRituUnitMark,
                        ConverterConf.TankaHoseiDivisionMark
                        );

                    if (hoseiInfo.Item2.Any())
                    {
                        kanrikus.AddRange(hoseiInfo.Item2);
                        kanrikus = kanrikus.Distinct().ToList();
                    }

                    // Item5 and Item6 of the tuple pass into the entity unchanged.
                    var attachInforamtions = hoseiInfo.Item5;

                    tourokutankaDatas.Add(
                        new TourokutankaEntity(
                            originalPath,
                            rowEntity.Page,
                            rowEntity.TotalLineNumber,
                            rowEntity.PageLineNumber,
                            workCode,
                            kikakuCode,
                            rowEntity.Name,
                            rowEntity.Standard,
                            rowEntity.QuantityUnit,
                            unitPrice,
                            string.Empty,
                            kanrikus,
                            attachInforamtions,
                            hoseiInfo.Item6,
                            false
                        )
                    );

                    // Counts each row that became an entity.
                    SuccessConvertPoint++;
                }
            }

            // Assigned even when the input array is null, which leaves an empty list rather than
            // null.
            TourokutankaDatas = tourokutankaDatas;
        }

        public int SuccessConvertPoint { get; private set; }
        public IEnumerable<TourokutankaEntity> TourokutankaDatas { get; private set; }
    }
}
