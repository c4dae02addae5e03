/*
 * Builds breakdown line items (UchiwakeEntity) from the direct-cost grid and the overhead grid of
 * a reader, all within the constructor. Direct-cost rows are all converted except the configured
 * zone row. Overhead rows are first narrowed by GetKyoutsukasetsuhiKeiGroupLineNumbers to the
 * marker lines and the deeper rows below them, leaving out skip words. Both passes use the same
 * memo-line rule and the same approximate, blank or plain parsing of quantity, unit price and
 * amount, and they share a single running id, so direct items are numbered first and overhead
 * items follow. UchiwakeElementDatas is set only when both grids are present.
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
    /// AH_横浜市土木系工事の構造図、摘要要素エンティティへの変換クラス.
    /// </summary>
    internal class MimenixDobokuItakuDefaultUchiwakeConverter : IDefaultDataConverter
    {
        /// <summary>
        /// 成功した変換エンティティ数を取得する.
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// Holds the zone words, memo and approximate patterns, marker word and skip words; a fresh
        /// instance is created for each converter.
        /// </summary>
        private MimenixDobokuItakuConverterConf ConverterConf { get; } = new MimenixDobokuItakuConverterConf();

        /// <summary>
        /// 内訳明細書緑ファイル情報からの仮設直接工事の内訳要素取得コンストラクタ,
        /// </summary>
        internal MimenixDobokuItakuDefaultUchiwakeConverter(
            string originalPath, 
            AHPDFXMLMimenixDobokuItakuReader beforeData)
        {
            // Returning here leaves UchiwakeElementDatas null and SuccessConvertPoint at 0, so
            // callers have to check for null before enumerating.
            if (beforeData.ChokusetuGridPages == null || beforeData.ShokeihiGridPages == null)
            {
                return;
            }
            
            var subjectItems = new List<UchiwakeEntity>();

            // One counter runs across both sections: with 40 converted direct rows, the first
            // overhead row gets id 41.
            int id = 1;

            #region 直接工事費内訳の解析 

            // This is a deferred query, so it is evaluated again each time it is used, including
            // in every next-line lookup below. Rows with a blank name are invisible to both the
            // loop and those lookups.
            var chokusetuElements = beforeData.ChokusetuGridPages
                .Where(n => !string.IsNullOrEmpty(n.Name));

            foreach (var chokusetu in chokusetuElements)
            {
                // The name is normalized and must equal the zone word exactly; a matching row is
                // skipped and not counted.
                if (Format.PrivizoFormating.ReplacePrivizoFormatStringEx(chokusetu.Name) == ConverterConf.ChokusetuKeihiZoneWord)
                {
                    continue;
                }

                var level = chokusetu.Level;

                var subjectName = chokusetu.Name;
                var subjectUnit = chokusetu.QuantityUnit;

                #region 行種類 

                LineInformationEntity lineInformation;
                // A row is a memo-line candidate only when its name matches the memo pattern and
                // its unit, quantity and unit price are all empty.
                if (Regex.IsMatch(chokusetu.Name, ConverterConf.MemogyoWord)
                    && string.IsNullOrEmpty(chokusetu.QuantityUnit)
                    && string.IsNullOrEmpty(chokusetu.Quantity)
                    && string.IsNullOrEmpty(chokusetu.UnitPrice))
                {
                    // The next row is found by TotalLineNumber plus one among the named rows only,
                    // so when the following row has a blank name it counts as missing.
                    var nextLineDefinition = chokusetuElements
                        .FirstOrDefault(x => x.TotalLineNumber == chokusetu.TotalLineNumber + 1);

                    // When no row follows, or the next row is at the same level, the candidate is
                    // a memo line. When the level changes, for example a level 1 row followed by a
                    // level 2 row, it is treated as an ordinary heading row.
                    if (nextLineDefinition == null || nextLineDefinition.Level == chokusetu.Level)
                    {
                        lineInformation = new LineInformationEntity(LineInformationType.Memogyo);
                    }
                    else
                    {
                        lineInformation = new LineInformationEntity(LineInformationType.Default);
                    }
                }
                else
                {
                    lineInformation = new LineInformationEntity(LineInformationType.Default);
                }

                #endregion

                #region 数量

                var subjectQuantity = new ApproximateDoubleElemnt();
                var subjectQuantityValue = 0.0;
                // Parsing follows the same rule as unit price and amount: a pattern match parses
                // only the matched text and sets the approximate flag, even if parsing fails with
                // 0; a plain cell that fails to parse becomes 0 with no flag; an empty cell is
                // flagged blank.
                if (!string.IsNullOrEmpty(chokusetu.Quantity))
                {
                    if (Regex.IsMatch(chokusetu.Quantity, ConverterConf.GaisanWord))
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(Regex.Match(
                                chokusetu.Quantity,
                                ConverterConf.GaisanWord).Value), out subjectQuantityValue))
                        {
                            subjectQuantity.IsApproximate = true;
                            subjectQuantity.Value = subjectQuantityValue;
                        }
                        else
                        {
                            subjectQuantity.IsApproximate = true;
                            subjectQuantity.Value = 0.0;
                        }
                    }
                    else
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(chokusetu.Quantity), out subjectQuantityValue))
                        {
                            subjectQuantity.Value = subjectQuantityValue;
                        }
                        else
                        {
                            subjectQuantity.Value = 0.0;
                        }
                    }
                }
                else
                {
                    // 数量自体が存在しない場合、かつすべての項目が見出し以下であれば1としておく
                    if (level == 0)
                    {
                        // A level 0 row with no quantity gets quantity 1; deeper rows without a
                        // quantity are flagged blank instead.
                        subjectQuantity.Value = 1;
                    }
                    else
                    {
                        subjectQuantity.IsBlank = true;
                    }
                }

                #endregion

                #region 単価

                var subjectUnitPrice = new ApproximateDoubleElemnt();
                var subjectUnitPriceValue = 0.0;
                // An empty unit price is flagged blank and its value is left at the element's
                // default.
                if (!string.IsNullOrEmpty(chokusetu.UnitPrice))
                {
                    if (Regex.IsMatch(chokusetu.UnitPrice, ConverterConf.GaisanWord))
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(Regex.Match(
                                chokusetu.UnitPrice,
                                ConverterConf.GaisanWord).Value), out subjectUnitPriceValue))
                        {
                            subjectUnitPrice.IsApproximate = true;
                            subjectUnitPrice.Value = subjectUnitPriceValue;
                        }
                        else
                        {
                            subjectUnitPrice.IsApproximate = true;
                            subjectUnitPrice.Value = 0.0;
                        }
                    }
                    else
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(chokusetu.UnitPrice), out subjectUnitPriceValue))
                        {
                            subjectUnitPrice.Value = subjectUnitPriceValue;
                        }
                        else
                        {
                            subjectUnitPrice.Value = 0.0;
                        }
                    }
                }
                else
                {
                    subjectUnitPrice.IsBlank = true;
                }
                #endregion

                #region 金額

                var subjectPrice = new ApproximateDoubleElemnt();
                var subjectPriceValue = 0.0;
                // The amount is read from its own cell and is never computed from quantity times
                // unit price.
                if (!string.IsNullOrEmpty(chokusetu.Price))
                {
                    if (Regex.IsMatch(chokusetu.Price, ConverterConf.GaisanWord))
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(Regex.Match(
                                chokusetu.Price,
                                ConverterConf.GaisanWord).Value), out subjectPriceValue))
                        {
                            subjectPrice.IsApproximate = true;
                            subjectPrice.Value = subjectPriceValue;
                        }
                        else
                        {
                            subjectPrice.IsApproximate = true;
                            subjectPrice.Value = 0.0;
                        }
                    }
                    else
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(chokusetu.Price), out subjectPriceValue))
                        {
                            subjectPrice.Value = subjectPriceValue;
                        }
                        else
                        {
                            subjectPrice.Value = 0.0;
                        }
                    }
                }
                else
                {
                    subjectPrice.IsBlank = true;
                }
                #endregion

                // 要素を追加
                subjectItems.Add(new UchiwakeEntity(
                    originalPath,
                    chokusetu.Page,
                    id++,
                    chokusetu.PageLineNumber,
                    lineInformation,
                    level,
                    -1,
                    new AttachConfirmHoseiInformation(),
                    Enumerable.Empty<AttachKanrikuInformationEntity>(),
                    Format.PrivizoFormating.ReplacePrivizoFormatStringEx(subjectName),
                    string.Empty,
                    null,
                    null,
                    null,
                    Format.PrivizoFormating.ReplacePrivizoFormatStringEx(subjectUnit),
                    subjectQuantity,
                    subjectUnitPrice,
                    subjectPrice,
                    Format.PrivizoFormating.ReplacePrivizoFormatStringEx(chokusetu.Summary),
                    Enumerable.Empty<string>()));

                // Only rows that were added are counted, so skipped zone rows do not raise the
                // count.
                this.SuccessConvertPoint++;
            }

            #endregion

            #region 諸経費内訳扱いのデータを解析

            // 諸経費内訳扱いのデータを抽出
            var shokeihiElements = beforeData.ShokeihiGridPages
                .Where(n => !string.IsNullOrEmpty(n.Name));

            // Computed once before the loop and returned as a list, so each membership test below
            // is a linear scan. Without a marker line the list is empty, and no overhead row is
            // converted.
            var copyToChokusetsuhiData = GetKyoutsukasetsuhiKeiGroupLineNumbers(shokeihiElements, ConverterConf);

            foreach (var shokeihi in shokeihiElements)
            {
                // 経費枠の対象文言を除外ける
                if (shokeihi.Name.Contains(ConverterConf.SyokeihiKeihiZoneWord))
                {
                    // This check is a substring test against the raw name, unlike the direct
                    // section's exact comparison after normalization.
                    continue;
                }

                //処理対象外データの除外
                if (!copyToChokusetsuhiData.Any(x => x == shokeihi.TotalLineNumber))
                {
                    // Rows outside the marker groups are skipped, so only marker lines and their
                    // surviving child rows become items.
                    continue;
                }

                var level = shokeihi.Level;

                var subjectName = shokeihi.Name;
                var subjectUnit = shokeihi.QuantityUnit;

                #region 行種類

                // 特例項目を処理
                LineInformationEntity lineInformation;
                // The next-line lookup searches all named overhead rows, not just the selected
                // ones, so the row that decides the memo type may itself be a row that is filtered
                // out.
                if (Regex.IsMatch(shokeihi.Name, ConverterConf.MemogyoWord)
                    && string.IsNullOrEmpty(shokeihi.QuantityUnit)
                    && string.IsNullOrEmpty(shokeihi.Quantity)
                    && string.IsNullOrEmpty(shokeihi.UnitPrice))
                {
                    // The lookup uses TotalLineNumber plus one, as in the direct section; a
                    // following row with a blank name counts as absent.
                    var nextLineDefinition = shokeihiElements
                        .FirstOrDefault(x => x.TotalLineNumber == shokeihi.TotalLineNumber + 1);

                    if (nextLineDefinition == null || nextLineDefinition.Level == shokeihi.Level)
                    {
                        lineInformation = new LineInformationEntity(LineInformationType.Memogyo);
                    }
                    else
                    {
                        lineInformation = new LineInformationEntity(LineInformationType.Default);
                    }
                }
                else
                {
                    lineInformation = new LineInformationEntity(LineInformationType.Default);
                }
                #endregion

                #region 数量

                var subjectQuantity = new ApproximateDoubleElemnt();
                var subjectQuantityValue = 0.0;
                if (!string.IsNullOrEmpty(shokeihi.Quantity))
                {
                    if (Regex.IsMatch(shokeihi.Quantity, ConverterConf.GaisanWord))
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(Regex.Match(
                                shokeihi.Quantity,
                                ConverterConf.GaisanWord).Value), out subjectQuantityValue))
                        {
                            subjectQuantity.IsApproximate = true;
                            subjectQuantity.Value = subjectQuantityValue;
                        }
                        else
                        {
                            subjectQuantity.IsApproximate = true;
                            subjectQuantity.Value = 0.0;
                        }
                    }
                    else
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(shokeihi.Quantity), out subjectQuantityValue))
                        {
                            subjectQuantity.Value = subjectQuantityValue;
                        }
                        else
                        {
                            subjectQuantity.Value = 0.0;
                        }
                    }
                }
                else
                {
                    // Unlike the direct section there is no level 0 default here: any missing
                    // overhead quantity is flagged blank.
                    subjectQuantity.IsBlank = true;
                }

                #endregion

                #region 単価

                var subjectUnitPrice = new ApproximateDoubleElemnt();
                var subjectUnitPriceValue = 0.0;
                if (!string.IsNullOrEmpty(shokeihi.UnitPrice))
                {
                    if (Regex.IsMatch(shokeihi.UnitPrice, ConverterConf.GaisanWord))
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(Regex.Match(
                                shokeihi.UnitPrice,
                                ConverterConf.GaisanWord).Value), out subjectUnitPriceValue))
                        {
                            subjectUnitPrice.IsApproximate = true;
                            subjectUnitPrice.Value = subjectUnitPriceValue;
                        }
                        else
                        {
                            subjectUnitPrice.IsApproximate = true;
                            subjectUnitPrice.Value = 0.0;
                        }
                    }
                    else
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(shokeihi.UnitPrice), out subjectUnitPriceValue))
                        {
                            subjectUnitPrice.Value = subjectUnitPriceValue;
                        }
                        else
                        {
                            subjectUnitPrice.Value = 0.0;
                        }
                    }
                }
                else
                {
                    subjectUnitPrice.IsBlank = true;
                }
                #endregion

                #region 金額

                var subjectPrice = new ApproximateDoubleElemnt();
                var subjectPriceValue = 0.0;
                // The amount is parsed independently of quantity and unit price under the same
                // approximate, blank or plain rule.
                if (!string.IsNullOrEmpty(shokeihi.Price))
                {
                    if (Regex.IsMatch(shokeihi.Price, ConverterConf.GaisanWord))
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(Regex.Match(
                                shokeihi.Price,
                                ConverterConf.GaisanWord).Value), out subjectPriceValue))
                        {
                            subjectPrice.IsApproximate = true;
                            subjectPrice.Value = subjectPriceValue;
                        }
                        else
                        {
                            subjectPrice.IsApproximate = true;
                            subjectPrice.Value = 0.0;
                        }
                    }
                    else
                    {
                        if (double.TryParse(
                            Format.PrivizoFormating.VBReplaceNarrow(shokeihi.Price), out subjectPriceValue))
                        {
                            subjectPrice.Value = subjectPriceValue;
                        }
                        else
                        {
                            subjectPrice.Value = 0.0;
                        }
                    }
                }
                else
                {
                    subjectPrice.IsBlank = true;
                }
                #endregion

                // 要素を追加
                subjectItems.Add(new UchiwakeEntity(
                    originalPath,
                    shokeihi.Page,
                    id++,
                    shokeihi.PageLineNumber,
                    lineInformation,
                    level,
                    -1,
                    new AttachConfirmHoseiInformation(),
                    Enumerable.Empty<AttachKanrikuInformationEntity>(),
                    Format.PrivizoFormating.ReplacePrivizoFormatStringEx(subjectName),
                    string.Empty,
                    null,
                    null,
                    null,
                    Format.PrivizoFormating.ReplacePrivizoFormatStringEx(subjectUnit),
                    subjectQuantity,
                    subjectUnitPrice,
                    subjectPrice,
                    Format.PrivizoFormating.ReplacePrivizoFormatStringEx(shokeihi.Summary),
                    Enumerable.Empty<string>()));

                // Counted after the add, so SuccessConvertPoint covers the rows of both sections.
                this.SuccessConvertPoint++;
            }
            #endregion

            // Direct items come first and overhead items after them, in source order within each
            // section.
            this.UchiwakeElementDatas = subjectItems;
        }

        /// <summary>
        /// 取得した内訳要素を取得する.
        /// </summary>
        public IEnumerable<UchiwakeEntity> UchiwakeElementDatas { get; private set; }

        /// <summary>
        /// 取得すべき、対象の行番号を取得する.
        /// </summary>
        /// <param name="treeDocumentElements">抽出対象のツリー要素.</param>
        /// <param name="converterConf">変換クラスで利用している変換設定.</param>
        IEnumerable<int> GetKyoutsukasetsuhiKeiGroupLineNumbers(IEnumerable<MimenixDobokuTreeDocumentEntity> treeDocumentElements, MimenixDobokuItakuConverterConf converterConf)
        {
            var resultTotalLineNumbers = new List<int>();
            // The raw row name is searched for the normalized marker word; the same test runs
            // again on the next line to select the marker rows.
            if (treeDocumentElements.Any(n => n.Name.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(converterConf.KyoutsukasetsuhiKei))))
            {
                // 共通仮設費%を含む項目を処理対象として判定
                var kyotsukashestsuhiLines = treeDocumentElements
                    .Where(n => n.Name.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(converterConf.KyoutsukasetsuhiKei)));
                // Each marker takes the rows up to the next marker, so groups never overlap and no
                // line number is added twice.
                foreach (var KyoutsukasetsuhiKeiLine in kyotsukashestsuhiLines)
                {
                    // 次の共通仮設費%までを取得
                    var nextKyoutsukasetsuhiCandidates = kyotsukashestsuhiLines
                        .Where(x => x.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber);

                    IEnumerable<MimenixDobokuTreeDocumentEntity> copyCandidates;
                    // The last marker has no upper bound, so every deeper row after it up to the
                    // end of the sheet falls into its group.
                    if (nextKyoutsukasetsuhiCandidates != null && nextKyoutsukasetsuhiCandidates.Any())
                    {
                        // 次の共通仮設費%がある場合、対象の範囲を設定
                        var nextKyoutsukasetsuhiTotalLineNumber = nextKyoutsukasetsuhiCandidates
                            .Min(x => x.TotalLineNumber);

                        // Only rows deeper than the marker are taken. A row at the marker's level
                        // or shallower inside the range is left out, but it does not end the
                        // range.
                        copyCandidates = treeDocumentElements
                            .Where(n => n.Level > KyoutsukasetsuhiKeiLine.Level
                                && n.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber
                                && n.TotalLineNumber < nextKyoutsukasetsuhiTotalLineNumber);
                    }
                    else
                    {
                        // 次の共通仮設費%がない場合、以後の直接工事費項目の子要素として利用可能とする
                        copyCandidates = treeDocumentElements
                            .Where(n => n.Level > KyoutsukasetsuhiKeiLine.Level
                                && n.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber);
                    }

                    // Rows whose raw name contains any normalized skip word are removed from the
                    // group.
                    if (copyCandidates != null && copyCandidates.Any())
                    {
                        // 対象が存在する場合、更にスキップワードを除去する
                        var copyResultCandidates = copyCandidates.Where(x => !converterConf.SkipWord
                            .Select(m => PrivizoFormating.ReplacePrivizoFormatStringEx(m)).Any(n => x.Name.Contains(n)));

                        if (copyResultCandidates != null && copyResultCandidates.Any())
                        {
                            // A marker line is kept only if at least one child survives the
                            // skip-word filter; otherwise neither the marker nor anything in its
                            // group is returned.
                            resultTotalLineNumbers.Add(KyoutsukasetsuhiKeiLine.TotalLineNumber);
                            resultTotalLineNumbers.AddRange(copyResultCandidates.Select(n => n.TotalLineNumber));
                        }
                    }
                }
            }
            return resultTotalLineNumbers;
        }
    }
}
