/*
 * Builds breakdown entries from the grid rows a reader has already extracted, doing all its work
 * in the constructor and exposing the results through two read-only properties. Rows are first
 * filtered and, when any are flagged IsSekoukasyobetu, narrowed to those. A shared utility then
 * marks which rows fall in the overhead zone, and GetKyoutsukasetsuhiKeiGroupLineNumbers picks the
 * heading rows and children inside that zone that are to be kept. Each surviving row gets a line
 * kind, three parsed amounts and a list of work type names. It is added to the list, and
 * SuccessConvertPoint is bumped once per entry.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Converter;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Converter
{
    /// <summary>
    /// 横浜市建築局の水道局の内訳書の複雑な方を明細書へ変換します。
    /// </summary>
    class MimenixDobokuItakuSuidoDefaultUchiwakeConverter
    {
        /// <summary>
        /// 変換設定情報を取得します。
        /// </summary>
        private MimenixDobokuItakuSuidoConverterConf ConverterConf { get; } = new MimenixDobokuItakuSuidoConverterConf();

        /// <summary>
        /// 指定のツリー文章位置情報から指定の前データを変換します。
        /// </summary>
        /// <param name="originalPath">元となるファイルのパス</param>
        /// <param name="beforeData">前データ</param>
        internal MimenixDobokuItakuSuidoDefaultUchiwakeConverter(string originalPath,AHPDFXMLMimenixDobokuItakuSuidoReader beforeData)
        {
            // With no grid pages the constructor exits at once, so UchiwakeElementDatas stays null
            // and SuccessConvertPoint stays 0; callers must allow for a null result.
            if (beforeData.HonitakuhiGridPages is null) return;
            // Entries are collected here in row order and published only once the loop ends.
            var datas = new List<UchiwakeEntity>();
            // Rows with an empty name or flagged IsGappei never become entries. The query is
            // deferred, so every later use of this variable, including the next-row lookups,
            // re-runs the filter.
            var honitakuhiGridPages = beforeData.HonitakuhiGridPages.Where(n => !string.IsNullOrEmpty(n.Name) && !n.IsGappei);
            // The narrowing is all or nothing: one IsSekoukasyobetu row anywhere is enough to drop
            // every row without that flag.
            if (honitakuhiGridPages.Any(x => x.IsSekoukasyobetu))
            {
                //施工箇所別がある場合は施工箇所別のみで立て
                honitakuhiGridPages = honitakuhiGridPages.Where(x => x.IsSekoukasyobetu);
            }
            //経費ゾーン判定した結果を取得
            var keihiZoneTotalLineNumbers = MimenixDobokuConverterUtility.GetKeihiZoneTotalLineNumbers(honitakuhiGridPages, ConverterConf.KeihiZoneWords);

            //共通仮設費計のグループの行番号を取得
            var KyoutsukasetsuhiKeiGroupLineNumbers = this.GetKyoutsukasetsuhiKeiGroupLineNumbers(honitakuhiGridPages.Where(x => keihiZoneTotalLineNumbers.Any(y => y == x.TotalLineNumber)));


            // Rows are visited in the order the reader supplies them, and entries are appended in
            // that same order.
            foreach (var treeDocument in honitakuhiGridPages)
            {

                #region  工種名
                // Holds the work type names attached to the entry. The current row contributes
                // them when it is top level, and the nearest earlier top-level row does otherwise.
                var koushumeis = new List<string>();
                // A level-0 row supplies its own name, followed by its summary when that is not
                // empty.
                if (treeDocument.Level == 0)
                {
                    koushumeis.Add(treeDocument.Name.ReplacePrivizoFormatStringEx());
                    if (!string.IsNullOrEmpty(treeDocument.Summary))
                    {
                        koushumeis.Add(treeDocument.Summary.ReplacePrivizoFormatStringEx());
                    }
                }
                else
                {
                    // Candidates are the level-0 rows that come before this row. A deeper row with
                    // no level-0 row before it gets no work type names.
                    var candidates = honitakuhiGridPages.Where(x => x.Level == 0 && x.TotalLineNumber < treeDocument.TotalLineNumber);
                    var gaisanSummaryRow = candidates.FirstOrDefault(x => x.TotalLineNumber == candidates.Max(g => g.TotalLineNumber));
                    if (gaisanSummaryRow != null)
                    {
                        koushumeis.Add(gaisanSummaryRow.Name.ReplacePrivizoFormatStringEx());
                    }
                    if (gaisanSummaryRow != null && !string.IsNullOrEmpty(gaisanSummaryRow.Summary))
                    {
                        koushumeis.Add(gaisanSummaryRow.Summary.ReplacePrivizoFormatStringEx());
                    }
                }


                #endregion
                // Rows inside the overhead zone follow this branch, and all other rows go to the
                // else branch below.
                if (keihiZoneTotalLineNumbers.Any(x => x == treeDocument.TotalLineNumber))
                {
                    // A zone row becomes an entry only when its line number is in the group from
                    // GetKyoutsukasetsuhiKeiGroupLineNumbers. Any other zone row is dropped
                    // without an entry or a point.
                    if (KyoutsukasetsuhiKeiGroupLineNumbers.Any(n => n == treeDocument.TotalLineNumber))
                    {
                        var koushumei = treeDocument.Name;
                        // A row whose name contains the configured word has its whole name
                        // replaced with the configured stack area name, and that replaced name is
                        // what the entry and the memo test then use.
                        if (koushumei.Contains(ConverterConf.KyoutsukasetsuhiKei.ReplacePrivizoFormatStringEx()))
                        {
                            koushumei = ConverterConf.KyoutsukasetsuhiKei_StackAreaName;
                        }
                        LineInformationEntity lineInformation;
                        // A row is a memo candidate only when its name matches MemogyoWord and its
                        // unit, quantity and unit price are all empty. The price column is not
                        // checked.
                        if (Regex.IsMatch(koushumei,ConverterConf.MemogyoWord) && string.IsNullOrEmpty(treeDocument.QuantityUnit) && string.IsNullOrEmpty(treeDocument.Quantity) && string.IsNullOrEmpty(treeDocument.UnitPrice))
                        {

                            //文字行|工事単価内訳工種行|
                            var nextDocument = honitakuhiGridPages.FirstOrDefault(x => x.TotalLineNumber == treeDocument.TotalLineNumber + 1) ;
                            if ((nextDocument ==null) || (nextDocument.Level == treeDocument.Level))
                            {
                                //工事単価内訳工種行
                                lineInformation = new LineInformationEntity(LineInformationType.KoujitankaUchiwakeKoushu, default, default);
                            }
                            else
                            {
                                //文字行|文字行
                                lineInformation = new LineInformationEntity(LineInformationType.Normal, default, default);
                            }
                        }
                        else
                        {
                            //工事単価内訳工種行|工事単価内訳工種行
                            lineInformation = new LineInformationEntity(LineInformationType.Normal, default, default);
                        }

                        // Quantity, unit price and price are each parsed the same way into an
                        // element that records a value plus the IsApproximate and IsBlank flags.
                        ApproximateDoubleElemnt quantity = new ApproximateDoubleElemnt();
                        if (!string.IsNullOrEmpty(treeDocument.Quantity))
                        {
                            // When the cell matches GaisanWord, only the matched substring is
                            // parsed, after VBReplaceNarrow, and the value is marked approximate.
                            if (Regex.IsMatch(treeDocument.Quantity, ConverterConf.GaisanWord))
                            {
                                if (double.TryParse(Regex.Match(treeDocument.Quantity, ConverterConf.GaisanWord).Value.VBReplaceNarrow(),out double gaisanvalue))
                                {
                                    quantity.IsApproximate = true;
                                    quantity.Value = gaisanvalue;

                                }
                                else
                                {
                                    // An approximate match that still does not parse keeps the
                                    // approximate flag and takes 0, so a zero here does not mean
                                    // the cell was empty.
                                    quantity.IsApproximate = true;
                                    quantity.Value = 0d;
                                }
                            }
                            else
                            {
                                // Plain cells are parsed whole with double.TryParse under the
                                // current culture, which accepts thousands separators. For
                                // example, "1,234.5" becomes 1234.5 when the separator is a comma.
                                if (double.TryParse(treeDocument.Quantity.VBReplaceNarrow(), out double normalValue))
                                {
                                    quantity.Value = normalValue;
                                }
                                else
                                {
                                    // Unparseable plain text turns silently into 0 with neither
                                    // flag set, so it cannot be told apart from a real zero.
                                    quantity.Value = 0d;
                                }
                            }
                        }
                        else
                        {
                            // An empty cell sets only IsBlank and leaves Value at whatever the new
                            // element starts with.
                            quantity.IsBlank = true;
                        }
                        // Unit price follows the same three cases as quantity: approximate, plain
                        // or blank.
                        ApproximateDoubleElemnt unitPrice = new ApproximateDoubleElemnt();
                        if (!string.IsNullOrEmpty(treeDocument.UnitPrice))
                        {
                            if (Regex.IsMatch(treeDocument.UnitPrice, ConverterConf.GaisanWord))
                            {
                                if (double.TryParse(Regex.Match(treeDocument.UnitPrice, ConverterConf.GaisanWord).Value.VBReplaceNarrow(), out double gaisanvalue))
                                {
                                    unitPrice.IsApproximate = true;
                                    unitPrice.Value = gaisanvalue;

                                }
                                else
                                {
                                    unitPrice.IsApproximate = true;
                                    unitPrice.Value = 0d;
                                }
                            }
                            else
                            {
                                if (double.TryParse(treeDocument.UnitPrice.VBReplaceNarrow(), out double normalValue))
                                {
                                    unitPrice.Value = normalValue;
                                }
                                else
                                {
                                    unitPrice.Value = 0d;
                                }
                            }
                        }
                        else
                        {
                            unitPrice.IsBlank = true;
                        }
                        // Price, the amount column, is parsed the same way as well.
                        ApproximateDoubleElemnt price = new ApproximateDoubleElemnt();
                        if (!string.IsNullOrEmpty(treeDocument.Price))
                        {
                            if (Regex.IsMatch(treeDocument.Price, ConverterConf.GaisanWord))
                            {
                                if (double.TryParse(Regex.Match(treeDocument.Price, ConverterConf.GaisanWord).Value.VBReplaceNarrow(), out double gaisanvalue))
                                {
                                    price.IsApproximate = true;
                                    price.Value = gaisanvalue;

                                }
                                else
                                {
                                    price.IsApproximate = true;
                                    price.Value = 0d;
                                }
                            }
                            else
                            {
                                if (double.TryParse(treeDocument.Price.VBReplaceNarrow(), out double normalValue))
                                {
                                    price.Value = normalValue;
                                }
                                else
                                {
                                    price.Value = 0d;
                                }
                            }
                        }
                        else
                        {
                            price.IsBlank = true;
                        }
                        // Zone entries are placed one level shallower than the source row, using
                        // Level-1, and carry the possibly replaced name. The summary is passed
                        // only for rows at level 2 or deeper, and the level test uses the row's
                        // own level, not the shifted one.
                        datas.Add(new UchiwakeEntity(originalPath,treeDocument.Page,treeDocument.TotalLineNumber,treeDocument.PageLineNumber,lineInformation,treeDocument.Level-1,-1,new AttachConfirmHoseiInformation(),Enumerable.Empty<AttachKanrikuInformationEntity>(), koushumei.ReplacePrivizoFormatStringEx(), string.Empty,default,default,null, treeDocument.QuantityUnit.ReplacePrivizoFormatStringEx(), quantity, unitPrice, price, treeDocument.Level is 0 or 1 ? string.Empty: treeDocument.Summary.ReplacePrivizoFormatStringEx(), koushumeis));
                        // The counter rises only when an entry is actually added, so at the end it
                        // equals the number of entries.
                        ++this.SuccessConvertPoint;
                    }
                }
                else
                {
                    // Outside the zone every row becomes an entry, and its line kind is chosen by
                    // the same memo rule used in the zone branch.
                    LineInformationEntity lineInformation;
                    // Here the memo test uses the row's name unchanged, since the name replacement
                    // only happens in the zone branch.
                    if (Regex.IsMatch(treeDocument.Name, ConverterConf.MemogyoWord) && string.IsNullOrEmpty(treeDocument.QuantityUnit) && string.IsNullOrEmpty(treeDocument.Quantity) && string.IsNullOrEmpty(treeDocument.UnitPrice))
                    {

                        //文字行|工事単価内訳工種行|
                        var nextDocument = honitakuhiGridPages.FirstOrDefault(x => x.TotalLineNumber == treeDocument.TotalLineNumber + 1);
                        // The missing-or-same-level rule is the same as in the zone branch, and
                        // the lookup again covers only the filtered rows.
                        if ((nextDocument == null) || (nextDocument.Level == treeDocument.Level))
                        {
                            //工事単価内訳工種行
                            lineInformation = new LineInformationEntity(LineInformationType.KoujitankaUchiwakeKoushu, default, default);
                        }
                        else
                        {
                            //文字行|文字行
                            lineInformation = new LineInformationEntity(LineInformationType.Normal, default, default);
                        }
                    }
                    else
                    {
                        //工事単価内訳工種行|工事単価内訳工種行
                        lineInformation = new LineInformationEntity(LineInformationType.Normal, default, default);
                    }
                    // The amounts are parsed exactly as in the zone branch, with blank,
                    // approximate-but-unparseable and plain-but-unparseable cells each handled in
                    // their own way.
                    ApproximateDoubleElemnt quantity = new ApproximateDoubleElemnt();
                    if (!string.IsNullOrEmpty(treeDocument.Quantity))
                    {
                        if (Regex.IsMatch(treeDocument.Quantity, ConverterConf.GaisanWord))
                        {
                            if (double.TryParse(Regex.Match(treeDocument.Quantity, ConverterConf.GaisanWord).Value.VBReplaceNarrow(), out double gaisanvalue))
                            {
                                quantity.IsApproximate = true;
                                quantity.Value = gaisanvalue;

                            }
                            else
                            {
                                quantity.IsApproximate = true;
                                quantity.Value = 0d;
                            }
                        }
                        else
                        {
                            if (double.TryParse(treeDocument.Quantity.VBReplaceNarrow(), out double normalValue))
                            {
                                quantity.Value = normalValue;
                            }
                            else
                            {
                                quantity.Value = 0d;
                            }
                        }
                    }
                    else
                    {
                        quantity.IsBlank = true;
                    }
                    ApproximateDoubleElemnt unitPrice = new ApproximateDoubleElemnt();
                    if (!string.IsNullOrEmpty(treeDocument.UnitPrice))
                    {
                        if (Regex.IsMatch(treeDocument.UnitPrice, ConverterConf.GaisanWord))
                        {
                            if (double.TryParse(Regex.Match(treeDocument.UnitPrice, ConverterConf.GaisanWord).Value.VBReplaceNarrow(), out double gaisanvalue))
                            {
                                unitPrice.IsApproximate = true;
                                unitPrice.Value = gaisanvalue;

                            }
                            else
                            {
                                unitPrice.IsApproximate = true;
                                unitPrice.Value = 0d;
                            }
                        }
                        else
                        {
                            if (double.TryParse(treeDocument.UnitPrice.VBReplaceNarrow(), out double normalValue))
                            {
                                unitPrice.Value = normalValue;
                            }
                            else
                            {
                                unitPrice.Value = 0d;
                            }
                        }
                    }
                    else
                    {
                        unitPrice.IsBlank = true;
                    }
                    ApproximateDoubleElemnt price = new ApproximateDoubleElemnt();
                    if (!string.IsNullOrEmpty(treeDocument.Price))
                    {
                        if (Regex.IsMatch(treeDocument.Price, ConverterConf.GaisanWord))
                        {
                            if (double.TryParse(Regex.Match(treeDocument.Price, ConverterConf.GaisanWord).Value.VBReplaceNarrow(), out double gaisanvalue))
                            {
                                price.IsApproximate = true;
                                price.Value = gaisanvalue;

                            }
                            else
                            {
                                price.IsApproximate = true;
                                price.Value = 0d;
                            }
                        }
                        else
                        {
                            if (double.TryParse(treeDocument.Price.VBReplaceNarrow(), out double normalValue))
                            {
                                price.Value = normalValue;
                            }
                            else
                            {
                                price.Value = 0d;
                            }
                        }
                    }
                    else
                    {
                        price.IsBlank = true;
                    }
                    // Non-zone entries keep the row's own level and name. As before, summaries are
                    // dropped for levels 0 and 1.
                    datas.Add(new UchiwakeEntity(originalPath,treeDocument.Page,treeDocument.TotalLineNumber,treeDocument.PageLineNumber,lineInformation,treeDocument.Level,-1,new AttachConfirmHoseiInformation(),Enumerable.Empty<AttachKanrikuInformationEntity>(), treeDocument.Name.ReplacePrivizoFormatStringEx(), string.Empty,default,default,null, treeDocument.QuantityUnit.ReplacePrivizoFormatStringEx(), quantity, unitPrice, price, treeDocument.Level is 0 or 1 ? string.Empty: treeDocument.Summary.ReplacePrivizoFormatStringEx(), koushumeis));
                    ++this.SuccessConvertPoint;
                    
                }
            }





            // The entry list is published only after every row has been processed. Before this
            // point the property is null.
            this.UchiwakeElementDatas = datas;
        }
        /// <summary>
        /// 共通仮設費計の兄弟要素の行番号を取得します。
        /// </summary>
        /// <param name="treeDocumentElements">経費ゾーンのツリー文章位置情報要素</param>
        /// <returns>共通仮設費計とその兄弟要素の行番号</returns>
        IEnumerable<int> GetKyoutsukasetsuhiKeiGroupLineNumbers(IEnumerable<MimenixDobokuTreeDocumentEntity> treeDocumentElements)
        {
            // Line numbers are collected from every heading group. Groups that end up with no
            // children that survive the skip words add nothing at all, not even their heading.
            List<int> lineNumbers = new List<int>();
            // This method receives only the zone rows, so headings and children outside the zone
            // are never considered.
            if (treeDocumentElements.Any(n => n.Name.Contains(this.ConverterConf.KyoutsukasetsuhiKei.ReplacePrivizoFormatStringEx())))
            {
                var KyoutsukasetsuhiKeiLines = treeDocumentElements.Where(n => n.Name.Contains(this.ConverterConf.KyoutsukasetsuhiKei.ReplacePrivizoFormatStringEx()));
                // Each heading's group runs from the row after it up to, but not including, the
                // next heading. Because groups do not overlap, no line number is added twice.
                foreach (var KyoutsukasetsuhiKeiLine in KyoutsukasetsuhiKeiLines)
                {
                    var nextKyoutsukasetsuhiKeiLines = KyoutsukasetsuhiKeiLines.Where(x => x.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber);
                    IEnumerable<MimenixDobokuTreeDocumentEntity> brotherLines;
                    // When a later heading exists, the group is cut off at the nearest one, which
                    // is the minimum line number among the later headings.
                    if (nextKyoutsukasetsuhiKeiLines is not null && nextKyoutsukasetsuhiKeiLines.Any())
                    {
                        var nextKyoutsukasetsuhiTotalLineNumber = nextKyoutsukasetsuhiKeiLines.Min(x => x.TotalLineNumber);
                        brotherLines = treeDocumentElements.Where(n => n.Level > KyoutsukasetsuhiKeiLine.Level && n.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber && n.TotalLineNumber < nextKyoutsukasetsuhiTotalLineNumber);
                    }
                    else
                    {
                        // For the last heading, every deeper zone row after it counts as a child.
                        brotherLines = treeDocumentElements.Where(n => n.Level > KyoutsukasetsuhiKeiLine.Level && n.TotalLineNumber > KyoutsukasetsuhiKeiLine.TotalLineNumber);
                    }
                    if (brotherLines is not null && brotherLines.Any())
                    {
                        // A child is discarded when its name contains any of the configured
                        // SkipWord entries, each formatted the same way as the row names.
                        var evenderBrotherLines = brotherLines.Where(x => !this.ConverterConf.SkipWord.Select(m => m.ReplacePrivizoFormatStringEx()).Any(n => x.Name.Contains(n)));
                        
                        if (evenderBrotherLines is not null && evenderBrotherLines.Any())
                        {
                            // The heading is kept only when at least one child survives. It is
                            // added before its children, although callers only test whether a
                            // number is in the list.
                            lineNumbers.Add(KyoutsukasetsuhiKeiLine.TotalLineNumber);
                            lineNumbers.AddRange(evenderBrotherLines.Select(n => n.TotalLineNumber));
                        }

                    }
                }
            }

            // The result is empty when no heading exists or when no heading has a child left after
            // the skip words.
            return lineNumbers;
        }

        /// <summary>
        /// Counts the entries that were added, since it is raised once for each entry in both
        /// branches.
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// Holds the converted entries in row order once the constructor finishes, or null when the
        /// reader had no grid pages.
        /// </summary>
        public IEnumerable<UchiwakeEntity> UchiwakeElementDatas { get; private set; }
    }
}
