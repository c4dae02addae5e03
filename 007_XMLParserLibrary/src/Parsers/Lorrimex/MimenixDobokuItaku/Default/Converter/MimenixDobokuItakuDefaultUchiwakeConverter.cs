/*
 * Builds breakdown lines (UchiwakeEntity) from the reader's direct-cost rows and common-cost rows,
 * in that order. Direct-cost rows are taken whenever they are named, except the zone-word row.
 * Common-cost rows are kept only if GetKyoutsukasetsuhiKeiGroupLineNumbers places them in a
 * grouped common-cost block. Each kept row is checked for memo status, and its quantity, unit
 * price and price go through the same approximate/blank/parse rules. One running number is shared
 * by both passes. If either page list is null, nothing is built at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Privizo.Common.Format;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Entities.StaticInstances;
using XMLParserLibrary.Interfaces;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Converter
{

    /// <summary>
    /// 横浜土木委託-開札書内訳コンバーター
    /// </summary>
    class MimenixDobokuItakuDefaultUchiwakeConverter : IDefaultDataConverter
    {
        private MimenixDobokuItakuConverterConf ConverterConf { get; } = new MimenixDobokuItakuConverterConf();

        /// <summary>
        /// The constructor does the whole conversion. Results are read afterwards from
        /// UchiwakeElementDatas and SuccessConvertPoint.
        /// </summary>
        internal MimenixDobokuItakuDefaultUchiwakeConverter(string originalPath, AHPDFXMLMimenixDobokuItakuReader beforeData)
        {
            if (beforeData.ChokusetuGridPages == null || beforeData.ShokeihiGridPages == null)
            {
                // Returning here leaves UchiwakeElementDatas null, not empty, and
                // SuccessConvertPoint at 0, so callers must cope with a null result.
                return;
            }

            var uchiwakeDatas = new List<UchiwakeEntity>();
            // The counter carries on across both loops and is stored on each entity in place of
            // the source line number. For example, three direct-cost lines get 1 to 3, and the
            // first common-cost line gets 4.
            int number = 1;
            // This is a deferred LINQ query. It is re-filtered on every enumeration, including
            // each FirstOrDefault lookup for the next line.
            var chokusetuGridDocuments =
                beforeData.ChokusetuGridPages.Where(n => !String.IsNullOrEmpty(n.Name));
            foreach (var chokusetu in chokusetuGridDocuments)
            {
                // ガイドライン項目の場合
                if (PrivizoFormating.ReplacePrivizoFormatStringEx(chokusetu.Name) == ConverterConf.ChokusetuKeihiZoneWord)
                {
                    continue;
                }
                // The row level is passed on as the line type. It also decides the default
                // quantity and the memo test below.
                var LineType = chokusetu.Level;

                LineInformationEntity lineInformation;
                // 摘要がメモ行なら行情報をメモ行にする

                if (Regex.IsMatch(chokusetu.Name, ConverterConf.MemogyoWord)
                       && String.IsNullOrEmpty(chokusetu.QuantityUnit) && String.IsNullOrEmpty(chokusetu.Quantity) && String.IsNullOrEmpty(chokusetu.UnitPrice))
                {
                    var nextLine = chokusetuGridDocuments.FirstOrDefault(x => x.TotalLineNumber == chokusetu.TotalLineNumber + 1);

                    // 次が存在しなかった場合、もしくは次の行がメモ行の場合のみ、メモ行の情報にする（メモ行は同じグループID属性に2行存在することはできないため。）
                    if (nextLine == null || nextLine.Level == chokusetu.Level)
                    {
                        lineInformation = new LineInformationEntity(LineInformationType.Memogyo);
                    }
                    else
                    {
                        // memo行での英語とか場合
                        lineInformation = new LineInformationEntity(LineInformationType.Default);
                    }
                }
                else
                {
                    lineInformation = new LineInformationEntity(LineInformationType.Default);
                }

                // 数量の取得
                var quantitiyApprox = new ApproximateDoubleElemnt();
                if (!String.IsNullOrEmpty(chokusetu.Quantity))
                {
                    // 概算処理ロジック(概算の場合は概算処理を行い)
                    if (Regex.IsMatch(chokusetu.Quantity, ConverterConf.GaisanWord))
                    {
                        var quantityMatch = double.TryParse(PrivizoFormating.VBReplaceNarrow(
                            Regex.Match(chokusetu.Quantity, ConverterConf.GaisanWord).Value), out double quantityValue);

                        // 概算の場合は概算Doubleフィールドを埋める
                        if (quantityMatch)
                        {
                            quantitiyApprox.IsApproximate = true;
                            quantitiyApprox.Value = quantityValue;
                        }
                        else
                        {
                            // An approximate marker whose matched text does not parse is still
                            // recorded as approximate, with value 0.
                            quantitiyApprox.IsApproximate = true;
                            quantitiyApprox.Value = 0;
                        }
                    }
                    else
                    {
                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(chokusetu.Quantity), out double quantityValue))
                        {
                            quantitiyApprox.Value = quantityValue;
                        }
                        else
                        {
                            // Non-approximate text that fails to parse becomes 0 and is not marked
                            // blank. Only an empty cell counts as blank.
                            quantitiyApprox.Value = 0;
                        }
                    }
                }
                else if (LineType == 0)
                {
                    // 本質行の数量記載がない場合は1を
                    quantitiyApprox.Value = 1d;
                }
                else
                {
                    // Rows below level 0 with no quantity are flagged blank, and Value is left at
                    // its default.
                    quantitiyApprox.IsBlank = true;
                }

                // 単価の取得
                var unitPriceApprox = new ApproximateDoubleElemnt();
                // Unit price follows the same three-way rule as quantity, but with no level-0
                // default: an empty cell is always blank.
                if (!String.IsNullOrEmpty(chokusetu.UnitPrice))
                {
                    // 概算処理ロジック(概算の場合は概算処理を行い)
                    if (Regex.IsMatch(chokusetu.UnitPrice, ConverterConf.GaisanWord))
                    {
                        var unitPriceMatch = double.TryParse(PrivizoFormating.VBReplaceNarrow(
                            Regex.Match(chokusetu.UnitPrice, ConverterConf.GaisanWord).Value), out double unitPriceValue);
                        // 概算の場合は概算単価Doubleフィールドを埋める
                        if (unitPriceMatch)
                        {
                            unitPriceApprox.IsApproximate = true;
                            unitPriceApprox.Value = unitPriceValue;
                        }
                        else
                        {
                            unitPriceApprox.IsApproximate = true;
                            unitPriceApprox.Value = 0;
                        }

                    }
                    else
                    {
                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(chokusetu.UnitPrice), out double unitPriceValue))
                        {
                            unitPriceApprox.Value = unitPriceValue;
                        }
                        else
                        {
                            unitPriceApprox.Value = 0;
                        }
                    }
                }
                else
                {
                    unitPriceApprox.IsBlank = true;
                }

                // 金額の取得
                var moneyApprox = new ApproximateDoubleElemnt();

                // Price uses the same rule: matched approximate text, plain parse with 0 on
                // failure, or blank when empty.
                if (!String.IsNullOrEmpty(chokusetu.Price))
                {
                    // 概算処理ロジック(概算の場合は概算処理を行い)
                    if (Regex.IsMatch(chokusetu.Price, ConverterConf.GaisanWord))
                    {
                        var priceMatch = double.TryParse(PrivizoFormating.VBReplaceNarrow(
                            Regex.Match(chokusetu.Price, ConverterConf.GaisanWord).Value), out double priceValue);

                        if (priceMatch)
                        {
                            moneyApprox.IsApproximate = true;
                            moneyApprox.Value = priceValue;
                        }
                        else
                        {
                            moneyApprox.IsApproximate = true;
                            moneyApprox.Value = 0;
                        }
                    }
                    else
                    {
                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(chokusetu.Price), out double priceValue))
                        {
                            moneyApprox.Value = priceValue;
                        }
                        else
                        {
                            moneyApprox.Value = 0;
                        }
                    }
                }
                else
                {
                    moneyApprox.IsBlank = true;
                }
                
                // Name, unit and summary are normalised with ReplacePrivizoFormatStringEx before
                // storing. number++ stores the current value and then advances it for the next
                // line.
                uchiwakeDatas.Add(new UchiwakeEntity(originalPath, chokusetu.Page, number++, chokusetu.PageLineNumber, lineInformation, LineType, -1, new AttachConfirmHoseiInformation(),
                    Enumerable.Empty<AttachKanrikuInformationEntity>(), PrivizoFormating.ReplacePrivizoFormatStringEx(chokusetu.Name),
                    string.Empty, null, null, null, PrivizoFormating.ReplacePrivizoFormatStringEx(chokusetu.QuantityUnit), quantitiyApprox,
                    unitPriceApprox, moneyApprox, PrivizoFormating.ReplacePrivizoFormatStringEx(chokusetu.Summary), Enumerable.Empty<string>()));

                SuccessConvertPoint++;
            }

            // Another deferred query, this time over named common-cost rows. It is enumerated both
            // by the grouping method and by the loop below.
            var shiyoukeihiGridDocuments =
                beforeData.ShokeihiGridPages.Where(n => !String.IsNullOrEmpty(n.Name));
            // Group membership is computed once, before the loop. The result is a list of
            // TotalLineNumber values that the loop tests each row against.
            IEnumerable<int> kyoutsukasetsuhiLineNumers = GetKyoutsukasetsuhiKeiGroupLineNumbers(shiyoukeihiGridDocuments, ConverterConf);

            foreach (var shokeihi in shiyoukeihiGridDocuments)
            {
                // ガイドライン項目の場合
                if (shokeihi.Name.Contains(ConverterConf.SyokeihiKeihiZoneWord) 
                  || !kyoutsukasetsuhiLineNumers.Any(x => x == shokeihi.TotalLineNumber))
                {
                    continue;
                }
                
                // Level is copied as the line type, as in the direct-cost loop.
                var LineType = shokeihi.Level;

                LineInformationEntity lineInformation;
                // 摘要がメモ行なら行情報をメモ行にする

                if (Regex.IsMatch(shokeihi.Name, ConverterConf.MemogyoWord)
                        && String.IsNullOrEmpty(shokeihi.QuantityUnit) && String.IsNullOrEmpty(shokeihi.Quantity) && String.IsNullOrEmpty(shokeihi.UnitPrice))
                {
                    // The neighbour is looked up among all named common-cost rows, not just
                    // grouped ones. So a following row outside the group still decides the memo
                    // result.
                    var nextLine = shiyoukeihiGridDocuments.FirstOrDefault(x => x.TotalLineNumber == shokeihi.TotalLineNumber + 1);

                    // 次が存在しなかった場合、もしくは次の行がメモ行の場合のみ、メモ行の情報にする（メモ行は同じグループID属性に2行存在することはできないため。）
                    if (nextLine == null || nextLine.Level == shokeihi.Level)
                    {
                        lineInformation = new LineInformationEntity(LineInformationType.Memogyo);
                    }
                    else
                    {
                        // memo行での英語とか場合
                        lineInformation = new LineInformationEntity(LineInformationType.Default);
                    }
                }
                else
                {
                    lineInformation = new LineInformationEntity(LineInformationType.Default);
                }

                // 数量の取得
                var quantitiyApprox = new ApproximateDoubleElemnt();
                // Empty quantities here are always blank, whatever the level.
                if (!String.IsNullOrEmpty(shokeihi.Quantity))
                {
                    // 概算処理ロジック(概算の場合は概算処理を行い)
                    if (Regex.IsMatch(shokeihi.Quantity, ConverterConf.GaisanWord))
                    {
                        // Approximate quantities are handled exactly as in the direct-cost loop:
                        // only the matched text is parsed, and a failure gives an approximate 0.
                        var quantityMatch = double.TryParse(PrivizoFormating.VBReplaceNarrow(
                            Regex.Match(shokeihi.Quantity, ConverterConf.GaisanWord).Value), out double quantityValue);

                        // 概算の場合は概算Doubleフィールドを埋める
                        if (quantityMatch)
                        {
                            quantitiyApprox.IsApproximate = true;
                            quantitiyApprox.Value = quantityValue;
                        }
                        else
                        {
                            quantitiyApprox.IsApproximate = true;
                            quantitiyApprox.Value = 0;
                        }
                    }
                    else
                    {
                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(shokeihi.Quantity), out double quantityValue))
                        {
                            quantitiyApprox.Value = quantityValue;
                        }
                        else
                        {
                            quantitiyApprox.Value = 0;
                        }
                    }
                }
                else
                {
                    quantitiyApprox.IsBlank = true;
                }

                // 単価の取得
                var unitPriceApprox = new ApproximateDoubleElemnt();
                // Unit price follows the same rule as in the direct-cost loop.
                if (!String.IsNullOrEmpty(shokeihi.UnitPrice))
                {
                    // 概算処理ロジック(概算の場合は概算処理を行い)
                    if (Regex.IsMatch(shokeihi.UnitPrice, ConverterConf.GaisanWord))
                    {
                        var unitPriceMatch = double.TryParse(PrivizoFormating.VBReplaceNarrow(
                            Regex.Match(shokeihi.UnitPrice, ConverterConf.GaisanWord).Value), out double unitPriceValue);
                        // 概算の場合は概算単価Doubleフィールドを埋める
                        if (unitPriceMatch)
                        {
                            unitPriceApprox.IsApproximate = true;
                            unitPriceApprox.Value = unitPriceValue;
                        }
                        else
                        {
                            unitPriceApprox.IsApproximate = true;
                            unitPriceApprox.Value = 0;
                        }

                    }
                    else
                    {
                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(shokeihi.UnitPrice), out double unitPriceValue))
                        {
                            unitPriceApprox.Value = unitPriceValue;
                        }
                        else
                        {
                            unitPriceApprox.Value = 0;
                        }
                    }
                }
                else
                {
                    unitPriceApprox.IsBlank = true;
                }

                // 金額の取得
                var moneyApprox = new ApproximateDoubleElemnt();

                // Price follows the same rule as in the direct-cost loop.
                if (!String.IsNullOrEmpty(shokeihi.Price))
                {
                    // 概算処理ロジック(概算の場合は概算処理を行い)
                    if (Regex.IsMatch(shokeihi.Price, ConverterConf.GaisanWord))
                    {
                        var priceMatch = double.TryParse(PrivizoFormating.VBReplaceNarrow(
                            Regex.Match(shokeihi.Price, ConverterConf.GaisanWord).Value), out double priceValue);

                        if (priceMatch)
                        {
                            moneyApprox.IsApproximate = true;
                            moneyApprox.Value = priceValue;
                        }
                        else
                        {
                            moneyApprox.IsApproximate = true;
                            moneyApprox.Value = 0;
                        }
                    }
                    else
                    {
                        if (double.TryParse(PrivizoFormating.VBReplaceNarrow(shokeihi.Price), out double priceValue))
                        {
                            moneyApprox.Value = priceValue;
                        }
                        else
                        {
                            moneyApprox.Value = 0;
                        }
                    }
                }
                else
                {
                    moneyApprox.IsBlank = true;
                }

                // Same entity shape as the direct-cost lines, with the shared counter continuing
                // from where that loop stopped.
                uchiwakeDatas.Add(new UchiwakeEntity(originalPath, shokeihi.Page, number++, shokeihi.PageLineNumber, lineInformation, LineType, -1, new AttachConfirmHoseiInformation(),
                    Enumerable.Empty<AttachKanrikuInformationEntity>(), PrivizoFormating.ReplacePrivizoFormatStringEx(shokeihi.Name),
                    string.Empty, null, null, null, PrivizoFormating.ReplacePrivizoFormatStringEx(shokeihi.QuantityUnit), quantitiyApprox,
                    unitPriceApprox, moneyApprox, PrivizoFormating.ReplacePrivizoFormatStringEx(shokeihi.Summary), Enumerable.Empty<string>()));

                SuccessConvertPoint++;
            }
            // Reached only when both page lists were non-null, so it is then always a list,
            // possibly empty.
            UchiwakeElementDatas = uchiwakeDatas;
        }

        private IEnumerable<int> GetKyoutsukasetsuhiKeiGroupLineNumbers(IEnumerable<MimenixDobokuTreeDocumentEntity> treeDocumentElements, MimenixDobokuItakuConverterConf converterConf)
        {
            var lineNumbers = new List<int>();

            // With no header row, the method returns an empty list.
            if (treeDocumentElements.Any(n => n.Name.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(converterConf.KyoutsukasetsuhiKei))))
            {
                var kshurukuhiKeis = treeDocumentElements.Where(n => n.Name.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(converterConf.KyoutsukasetsuhiKei)));

                foreach (var KyoutsukasetsuhiKeiLine in kshurukuhiKeis)
                {
                    // Headers further down the document. The nearest one bounds the current group.
                    var matchLineNumbers = kshurukuhiKeis.Where(x => x.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber);

                    IEnumerable<MimenixDobokuTreeDocumentEntity> sameGroupElements;
                    if (matchLineNumbers != null && matchLineNumbers.Any())
                    {
                        // Min picks the next header below the current one, so the group cannot
                        // reach past it.
                        var nextKyoutsukasetsuhiTotalLineNumber = matchLineNumbers.Min(x => x.TotalLineNumber);
                        sameGroupElements = treeDocumentElements.Where(n => n.Level > KyoutsukasetsuhiKeiLine.Level && n.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber
                            && n.TotalLineNumber < nextKyoutsukasetsuhiTotalLineNumber);

                    } else
                    {
                        // The last header has no upper bound, so every deeper row after it, up to
                        // the end of the rows, belongs to its group.
                        sameGroupElements = treeDocumentElements.Where(n => n.Level > KyoutsukasetsuhiKeiLine.Level && n.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber);
                    }
                    if (sameGroupElements != null && sameGroupElements.Any())
                    {
                        // Each skip word is normalised, then tested with Contains against the raw
                        // row name. A row is dropped if any skip word appears in it.
                        var filteredElements = sameGroupElements.Where(x => !converterConf.SkipWord.Select(m => PrivizoFormating.ReplacePrivizoFormatStringEx(m)).Any(n => x.Name.Contains(n)));
                        if (filteredElements != null && filteredElements.Any())
                        {
                            // The header is added only when at least one member survives the
                            // filter. A header whose group is empty or all skip rows is left out
                            // together with its rows.
                            lineNumbers.Add(KyoutsukasetsuhiKeiLine.TotalLineNumber);
                            lineNumbers.AddRange(filteredElements.Select(n => n.TotalLineNumber));
                        }
                    }
                }
            }
            return lineNumbers;
        }

        /// <summary>
        /// Counts lines added across both loops.
        /// </summary>
        public int SuccessConvertPoint { get; private set; } = 0;

        /// <summary>
        /// Stays null when the constructor returns early because a page list is null.
        /// </summary>
        public IEnumerable<UchiwakeEntity> UchiwakeElementDatas { get; private set; }
    }
}
