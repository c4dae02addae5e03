/*
 * Turns the tree elements read from a cost estimate document into UchiwakeEntity line items, all
 * inside the constructor, and exposes them along with a count of converted points. When no title
 * document is flagged IsTenzai, elements are grouped by KeihitaisyouryouikiNumber. Within each
 * group, only the lines before the first expense-area element are kept, plus expense lines whose
 * summary holds the stack word. Otherwise elements are walked in source order, expense-area
 * summaries are skipped, and price tables are inserted as level-1 rows under direct-cost headings,
 * all renumbered by a running sequence. The helper methods find the expense boundary, tie a price
 * table's page to an area number, and loosely compare an element name with a table title.
 */
using Privizo.Common.Format;
using Privizo.Elements;
using System;
using System.Collections.Generic;
using System.Linq;
using XMLParserLibrary.Elements;
using XMLParserLibrary.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Converter
{
    /// <summary>
    /// All conversion happens in the constructor, so UchiwakeDatas and SuccessConvertPoint are
    /// final as soon as it returns and are only read afterwards.
    /// </summary>
    internal class LorrimexKendoKigyotyoDefaultUchiwakeConverter
    {
        #region コンフィグ定義部
        /// <summary>
        /// Supplies every keyword the conversion matches against: expense-area name and summary
        /// words, KanzaihiWord, the direct-cost words, TitleStackKindWord1 and the summary prefix.
        /// A fresh instance is made per converter.
        /// </summary>
        private LorrimexKendoKigyotyoConverterConf ConverterConf { get; } = new LorrimexKendoKigyotyoConverterConf();
        #endregion

        #region プロパティ定義部
        /// <summary>
        /// 変換に成功したポイント数を表すフィールドです。
        /// </summary>
        public int SuccessConvertPoint { get; private set; }

        /// <summary>
        /// 変換された内訳項目
        /// </summary>
        public IEnumerable<UchiwakeEntity> UchiwakeDatas { get; private set; }
        #endregion

        #region コンストラクタ定義部
        /// <summary>
        /// <see cref="LorrimexKendoKigyotyoDefaultUchiwakeConverter" />のコンストラクタです。
        /// </summary>
        /// <param name="originalPath">元ファイルのパス</param>
        /// <param name="beforeData">変換前のデータ</param>
        internal LorrimexKendoKigyotyoDefaultUchiwakeConverter(string originalPath, AHPDFXMLLorrimexKendoKigyotyoReader beforeData)
        {
            //変換データの生成
            if (beforeData.TreeDocuments != null && beforeData.TreeDocuments.Any())
            {
                // Collects items in emission order and is assigned to UchiwakeDatas only at the
                // end, so UchiwakeDatas stays null when TreeDocuments is null or empty.
                List<UchiwakeEntity> generateUchiwakeDatas = new List<UchiwakeEntity>();
                // Deferred LINQ query that drops elements with no name. It is re-run over
                // TreeDocuments each time it is enumerated, and every parent, next-line and
                // duplicate lookup below searches this whole set rather than one group.
                var candidateDirectSpecifiedCosSegment = beforeData.TreeDocuments.Where(n => !string.IsNullOrEmpty(n.Name));

                // Chooses the mode: with no title documents, or none flagged IsTenzai, the grouped
                // path with an expense-area boundary runs; otherwise the flat path that attaches
                // price tables runs.
                if (beforeData.TitleDocuments == null || !beforeData.TitleDocuments.Any(x => x.IsTenzai))
                {
                    // Each group holds one KeihitaisyouryouikiNumber, which is also written to
                    // each item as its CobutsuKey, so the expense boundary and the KanzaihiWord
                    // flag are worked out separately per area.
                    foreach (var segmentParent in candidateDirectSpecifiedCosSegment.GroupBy(x => x.KeihitaisyouryouikiNumber))
                    {
                        // Smallest TotalLineNumber in this group that opens the expense area, or
                        // int.MaxValue for a group with no such element.
                        var first = this.GetFirstExpenseAreaTotalLineNumber(segmentParent);
                        // Reset per group, so the KanzaihiWord entry can be attached once in each
                        // area.
                        bool isFirstZairyouPrice = true;
                        // Sorted by line number so that the first KanzaihiWord element in reading
                        // order is the one that gets the entry.
                        foreach (var treeDocument in segmentParent.OrderBy(x => x.TotalLineNumber))
                        {
                            List<string> parents = new List<string>();
                            // A level-0 element is its own parent; the name goes through
                            // ReplacePrivizoFormatStringEx, the same formatting used later when
                            // names are compared.
                            if (treeDocument.Level == 0) { parents.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name)); }
                            else
                            {
                                //自分の一つ1つ前のレベル0のツリー文章要素を取得する。
                                var candidates = candidateDirectSpecifiedCosSegment.Where(x => x.Level == 0 && x.TotalLineNumber < treeDocument.TotalLineNumber);
                                var latestLevel0SegnmentParent = candidates.FirstOrDefault(x => x.TotalLineNumber == candidates.Max(g => g.TotalLineNumber));
                                if (latestLevel0SegnmentParent != null) { parents.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(latestLevel0SegnmentParent.Name)); }
                            }

                            // Lines above the boundary are ordinary breakdown items; lines at or
                            // below it fall to the expense-area branch.
                            if (treeDocument.TotalLineNumber < first)
                            {
                                // Looks up the element on the very next line in the whole filtered
                                // set; if that line had no name it was filtered out and this is
                                // null.
                                var nextTreeDocument = candidateDirectSpecifiedCosSegment.FirstOrDefault(x => x.TotalLineNumber == treeDocument.TotalLineNumber + 1);
                                // Keeps an element that heads children (the next line is deeper)
                                // or that carries a quantity or unit. Example: a level-1 line with
                                // no quantity or unit, followed by another level-1 line, is
                                // dropped and not counted.
                                bool isSegmentDataChildItem = (nextTreeDocument != null && nextTreeDocument.Level > treeDocument.Level) || (!string.IsNullOrEmpty(treeDocument.Quantity) || !string.IsNullOrEmpty(treeDocument.QuantityUnit));
                                if (isSegmentDataChildItem)
                                {
                                    // Quantity defaults to 1 when the text is empty or does not
                                    // parse after VBReplaceNarrow, so an item without a quantity
                                    // reads as one of its unit.
                                    var quantity = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(treeDocument.Quantity))
                                    {
                                        if (double.TryParse(treeDocument.Quantity.VBReplaceNarrow(), out var result)) { quantity.Value = result; }
                                        else { quantity.Value = 1; }
                                    }
                                    else { quantity.Value = 1; }

                                    // Unit price: empty text marks the value blank, while text
                                    // that does not parse becomes 0, so blank and unparsable stay
                                    // distinguishable.
                                    var tanka = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(treeDocument.UnitPrice))
                                    {
                                        if (double.TryParse(treeDocument.UnitPrice.VBReplaceNarrow(), out var result)) { tanka.Value = result; }
                                        else { tanka.Value = 0; }
                                    }
                                    else { tanka.IsBlank = true; }

                                    // Amount follows the same rule as unit price: blank when
                                    // empty, 0 when unparsable.
                                    var kingaku = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(treeDocument.Price))
                                    {
                                        if (double.TryParse(treeDocument.Price.VBReplaceNarrow(), out var result)) { kingaku.Value = result; }
                                        else { kingaku.Value = 0; }
                                    }
                                    else { kingaku.IsBlank = true; }

                                    var kanriKuList = new List<AttachKanrikuInformationEntity>();
                                    // Only the first element in this group whose raw Name contains
                                    // KanzaihiWord gets the AttachKanrikuInformationEntity; later
                                    // matches get an empty list.
                                    if(isFirstZairyouPrice && treeDocument.Name.Contains(ConverterConf.KanzaihiWord))
                                    {
                                        kanriKuList.Add(new AttachKanrikuInformationEntity(true, ConverterConf.KanzaihiWord));
                                        isFirstZairyouPrice= false;
                                    }
                                    // Quantity, Tanka and KyoteiseiatuFlg are left null and only
                                    // the display values are set. The unit falls back to the fixed
                                    // unit string when QuantityUnit is empty. TreeText and
                                    // StandardText use ReplacePrivizoFormatString, while the parents
                                    // and the summary use the Ex variant.
                                    generateUchiwakeDatas.Add(new UchiwakeEntity(originalPath,//OriginalPath
                                        treeDocument.Page,                      //Page
                                        treeDocument.TotalLineNumber,           //TotalLineNumber
                                        treeDocument.PageLineNumber,            //PageLineNumber
                                        new LineInformationEntity(),
                                        treeDocument.Level,                     //Level
                                        treeDocument.KeihitaisyouryouikiNumber, //CobutsuKey
                                        new AttachConfirmHoseiInformation(),                                                  //ConfirmHosei
                                        kanriKuList,    //KanrikuValues
                                        PrivizoFormating.ReplacePrivizoFormatString(treeDocument.Name),                                   //TreeText
                                        PrivizoFormating.ReplacePrivizoFormatString(treeDocument.StandardName),                           //StandardText
                                        null,                                   //Quantity
                                        null,                                   //Tanka
                                        null,                                   //KyoteiseiatuFlg    --指定しない
                                        string.IsNullOrEmpty(treeDocument.QuantityUnit) ? "式" : PrivizoFormating.ReplacePrivizoFormatString(treeDocument.QuantityUnit),   //QuantityUnit
                                        quantity,                               //DisplayQuantity
                                        tanka,                                  //DisplayTanka
                                        kingaku,                                //DisplayKingaku
                                        PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty,treeDocument.Summaries)),                 //SummaryText
                                        parents                                 //Parents
                                        ));
                                    // One point per emitted item; elements rejected by the child
                                    // test are not counted.
                                    this.SuccessConvertPoint++;
                                }
                            }
                            else
                            {
                                // Summaries are joined with no separator before formatting, so a
                                // word split across summary lines can still match.
                                var summaryText = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, treeDocument.Summaries));
                                // Only expense lines whose formatted summary contains
                                // ExpenseAreaSummariesStackWord are kept; every other line after
                                // the boundary is dropped and not counted.
                                if (!string.IsNullOrEmpty(summaryText) && !string.IsNullOrWhiteSpace(summaryText) && summaryText.Contains(ConverterConf.ExpenseAreaSummariesStackWord))
                                {
                                    // Parsed with the same defaults as items above the boundary:
                                    // quantity 1, and unit price and amount blank when empty and 0
                                    // when unparsable.
                                    var quantity = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(treeDocument.Quantity))
                                    {
                                        if (double.TryParse(treeDocument.Quantity.VBReplaceNarrow(), out var result)) { quantity.Value = result; }
                                        else { quantity.Value = 1; }
                                    }
                                    else { quantity.Value = 1; }

                                    var tanka = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(treeDocument.UnitPrice))
                                    {
                                        if (double.TryParse(treeDocument.UnitPrice.VBReplaceNarrow(), out var result)) { tanka.Value = result; }
                                        else { tanka.Value = 0; }
                                    }
                                    else { tanka.IsBlank = true; }

                                    var kingaku = new ApproximateDoubleElemnt();
                                    if (!string.IsNullOrEmpty(treeDocument.Price))
                                    {
                                        if (double.TryParse(treeDocument.Price.VBReplaceNarrow(), out var result)) { kingaku.Value = result; }
                                        else { kingaku.Value = 0; }
                                    }
                                    else { kingaku.IsBlank = true; }

                                    // Expense items are always written at level 0 whatever their
                                    // tree level, carry no kanriku entry, and keep their source
                                    // line number.
                                    generateUchiwakeDatas.Add(new UchiwakeEntity(originalPath,//OriginalPath
                                        treeDocument.Page,                      //Page
                                        treeDocument.TotalLineNumber,           //TotalLineNumber
                                        treeDocument.PageLineNumber,            //PageLineNumber
                                        new LineInformationEntity(),
                                        0,                                      //Level
                                        treeDocument.KeihitaisyouryouikiNumber, //CobutsuKey
                                        new AttachConfirmHoseiInformation(),                                                  //ConfirmHosei
                                        Enumerable.Empty<AttachKanrikuInformationEntity>(),    //KanrikuValues
                                        PrivizoFormating.ReplacePrivizoFormatString(treeDocument.Name),                                   //TreeText
                                        PrivizoFormating.ReplacePrivizoFormatString(treeDocument.StandardName),                           //StandardText
                                        null,                                   //Quantity
                                        null,                                   //Tanka
                                        null,                                   //KyoteiseiatuFlg    --指定しない
                                        string.IsNullOrEmpty(treeDocument.QuantityUnit) ? "式" : PrivizoFormating.ReplacePrivizoFormatString(treeDocument.QuantityUnit),   //QuantityUnit
                                        quantity,                               //DisplayQuantity
                                        tanka,                                  //DisplayTanka
                                        kingaku,                                //DisplayKingaku
                                        summaryText,                 //SummaryText
                                        parents                                 //Parents
                                        ));
                                    this.SuccessConvertPoint++;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Running number written as TotalLineNumber in this path, so headings and the
                    // price-table rows inserted after them get consecutive numbers from 0
                    // regardless of their source lines.
                    int seq = 0;
                    // A single flag for the whole document here, unlike the per-group flag in the
                    // grouped path.
                    bool isFirstZairyouPrice = true;
                    // Walks the elements in the order TreeDocuments yields them, with no grouping
                    // or sorting.
                    foreach (var treeDocument in candidateDirectSpecifiedCosSegment)
                    {
                        List<string> parents = new List<string>();
                        if (treeDocument.Level == 0) { parents.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name)); }
                        else
                        {
                            //自分の一つ1つ前のレベル0のツリー文章要素を取得する。
                            var candidates = candidateDirectSpecifiedCosSegment.Where(x => x.Level == 0 && x.TotalLineNumber < treeDocument.TotalLineNumber);
                            // Same nearest-preceding level-0 lookup as in the grouped path; a row
                            // without such an element gets no parent.
                            var latestLevel0SegnmentParent = candidates.FirstOrDefault(x => x.TotalLineNumber == candidates.Max(g => g.TotalLineNumber));
                            if (latestLevel0SegnmentParent != null) { parents.Add(PrivizoFormating.ReplacePrivizoFormatStringEx(latestLevel0SegnmentParent.Name)); }
                        }
                        var summaryText = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty,treeDocument.Summaries));
                        // Elements whose joined summary contains any ExpenseAreaSummariesWords
                        // entry are skipped outright; an empty summary always passes.
                        if(string.IsNullOrEmpty(summaryText) || !ConverterConf.ExpenseAreaSummariesWords.Any(y=>summaryText.Contains(y)))
                        {
                            // -1 means no area was matched. It is used both as the CobutsuKey and
                            // as the area the price tables must belong to.
                            int keihitaisyouryouiki = -1;

                            // The area number is only looked up when there is more than one title
                            // document; with exactly one, every item keeps -1.
                            if (beforeData.TitleDocuments != null && beforeData.TitleDocuments.Count() > 1)
                            {
                                //経費情報で見出し名と施工件名が一致する（どちらかの単語がどちらかにふくまれていることを被害者要素とパッチ要素でnullではなく、さらに空白でもない）経費情報の見出し名から始めの数字を抽出して、対象物量域を取得
                                var expeseEntity = beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.FirstOrDefault(x => !string.IsNullOrEmpty(x.ConstructionName) && !string.IsNullOrWhiteSpace(x.ConstructionName) && PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(x.DesignTitle)));
                                // The first expense item whose formatted design title appears in
                                // the formatted element name supplies the area, taken as the
                                // nullable number FromTheBeginningNumbers returns for that title;
                                // null falls back to -1.
                                if (expeseEntity != null) { keihitaisyouryouiki = PrivizoFormating.FromTheBeginningNumbers(expeseEntity.DesignTitle) ?? -1; }
                            }

                            // Same parsing defaults as in the grouped path: quantity 1, and unit
                            // price and amount blank when empty and 0 when unparsable.
                            var quantity = new ApproximateDoubleElemnt();
                            if (!string.IsNullOrEmpty(treeDocument.Quantity))
                            {
                                if (double.TryParse(treeDocument.Quantity.VBReplaceNarrow(), out var result)) { quantity.Value = result; }
                                else { quantity.Value = 1; }
                            }
                            else { quantity.Value = 1; }

                            var tanka = new ApproximateDoubleElemnt();
                            if (!string.IsNullOrEmpty(treeDocument.UnitPrice))
                            {
                                if (double.TryParse(treeDocument.UnitPrice.VBReplaceNarrow(), out var result)) { tanka.Value = result; }
                                else { tanka.Value = 0; }
                            }
                            else { tanka.IsBlank = true; }

                            var kingaku = new ApproximateDoubleElemnt();
                            if (!string.IsNullOrEmpty(treeDocument.Price))
                            {
                                if (double.TryParse(treeDocument.Price.VBReplaceNarrow(), out var result)) { kingaku.Value = result; }
                                else { kingaku.Value = 0; }
                            }
                            else { kingaku.IsBlank = true; }

                            // Price tables are only handled when tables and expense items both
                            // exist and the formatted name does not contain
                            // DirectProductionCostsWord. An element failing this test adds no item
                            // but is still counted at the end of the loop.
                            if (beforeData.PriceTables != null && beforeData.PriceTables.Any() && beforeData.ExpenseInformationByConstructionSites != null && beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.Any() && !PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name).Contains(this.ConverterConf.DirectProductionCostsWord))
                            {
                                //DirectSpecifiedCost状態の場合

                                //予定価格タイトルを一緒に描画する

                                //まずは要素のTitleから経費情報を除いた要素名の生成
                                var treeDocumentNameEx = PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocument.Name);
                                // Removes the design title of every expense item that has a
                                // construction name, so a heading prefixed with a site title can
                                // equal the bare direct-cost word or match a table title.
                                foreach (var removeConstructionName in beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.Where(x=>!string.IsNullOrEmpty(x.ConstructionName)))
                                {
                                    treeDocumentNameEx = treeDocumentNameEx.Replace(removeConstructionName.DesignTitle,string.Empty);
                                }

                                //直接工事費の場合はとりま追加のスルー

                                if (treeDocumentNameEx == ConverterConf.DirectConstructionPriceWord)
                                {
                                    // Reached only when the stripped name equals
                                    // DirectConstructionPriceWord exactly.
                                    List<AttachKanrikuInformationEntity> kanriKuList = new List<AttachKanrikuInformationEntity>();
                                    if (isFirstZairyouPrice && treeDocument.Name.Contains(ConverterConf.KanzaihiWord))
                                    {
                                        kanriKuList.Add(new AttachKanrikuInformationEntity(true, ConverterConf.KanzaihiWord));
                                        isFirstZairyouPrice = false;
                                    }
                                    // Emits the direct-cost heading at level 0 with the next
                                    // sequence number; the price tables that no other element
                                    // claims follow it as level-1 rows.
                                    generateUchiwakeDatas.Add(new UchiwakeEntity(originalPath,//OriginalPath
                                        treeDocument.Page,                      //Page
                                        seq++,                                  //TotalLineNumber
                                        treeDocument.PageLineNumber,            //PageLineNumber
                                        new LineInformationEntity(),
                                        0,                                      //Level
                                        keihitaisyouryouiki,                    //CobutsuKey
                                        new AttachConfirmHoseiInformation(),                                                  //ConfirmHosei
                                        kanriKuList,    //KanrikuValues
                                        PrivizoFormating.ReplacePrivizoFormatString(treeDocument.Name),                                   //TreeText
                                        PrivizoFormating.ReplacePrivizoFormatString(treeDocument.StandardName),                           //StandardText
                                        null,                                   //Quantity
                                        null,                                   //Tanka
                                        null,                        //KyoteiseiatuFlg    --指定しない
                                        string.IsNullOrEmpty(treeDocument.QuantityUnit) ? "式" : PrivizoFormating.ReplacePrivizoFormatString(treeDocument.QuantityUnit),   //QuantityUnit
                                        quantity,                               //DisplayQuantity
                                        tanka,                                  //DisplayTanka
                                        kingaku,                                //DisplayKingaku
                                        PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join("",treeDocument.Summaries)),                 //SummaryText
                                        parents                                 //Parents
                                        ));
                                    // Candidate tables must meet three conditions: the formatted
                                    // stack kind text contains TitleStackKindWord1, the title name
                                    // is not empty, and the table's page maps to this element's
                                    // area through PaseMatchConstructionCostsColumnTitlesAndTable.
                                    var chosenUchiwakeDatas = beforeData.PriceTables.Where(x => PrivizoFormating.ReplacePrivizoFormatStringEx(x.Title.TitleStackKindText).Contains(ConverterConf.TitleStackKindWord1) && !string.IsNullOrEmpty(x.Title.TitleName) && this.PaseMatchConstructionCostsColumnTitlesAndTable(beforeData, x.Title.Page,keihitaisyouryouiki));
                                    List<LorrimexKendoKigyotyoPriceTableEntity> chosenPriceTables = new List<LorrimexKendoKigyotyoPriceTableEntity>();
                                    foreach(var addCandidatePriceTable in chosenUchiwakeDatas)
                                    {
                                        // A table is listed under the direct-cost heading only
                                        // when no other element claims it, so tables that have
                                        // their own heading elsewhere are not listed twice.
                                        bool contain = false;
                                        foreach (var treeDocumentStock in candidateDirectSpecifiedCosSegment.Where(x=>x!=treeDocument))
                                        {
                                            var treeDocumentNameExX = PrivizoFormating.ReplacePrivizoFormatStringEx(treeDocumentStock.Name);
                                            foreach (var removeConstructionName in beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.Where(x => !string.IsNullOrEmpty(x.ConstructionName)))
                                            {
                                                treeDocumentNameExX = treeDocumentNameExX.Replace(removeConstructionName.DesignTitle, string.Empty);
                                            }

                                            contain |= PaseMatchString(treeDocumentNameExX, addCandidatePriceTable.Title.TitleName);
                                        }
                                        // Excludes the table when any element other than this
                                        // heading has a formatted name that matches the table
                                        // title under PaseMatchString.
                                        if(!contain && !candidateDirectSpecifiedCosSegment.Where(x => x != treeDocument).Any(x=> PaseMatchString(PrivizoFormating.ReplacePrivizoFormatStringEx(x.Name), addCandidatePriceTable.Title.TitleName)))
                                        {
                                            chosenPriceTables.Add(addCandidatePriceTable);
                                        }
                                    }
                                    foreach (var priceTable in chosenPriceTables)
                                    {
                                        // The table's number code is reduced to the nullable
                                        // number FromTheBeginningNumbers returns, or 0 when there
                                        // is none, then padded to four digits: 7 gives "0007", 123
                                        // gives "0123", and a five-digit number stays whole.
                                        var titleNumber = PrivizoFormating.FromTheBeginningNumbers(priceTable.Title.TitleNumberCode) ?? 0;
                                        var displayTreeDocument = titleNumber.ToString("0000");
                                        List<AttachKanrikuInformationEntity> kanriKuListEx = new List<AttachKanrikuInformationEntity>();
                                        if (isFirstZairyouPrice && treeDocument.Name.Contains(ConverterConf.KanzaihiWord))
                                        {
                                            kanriKuList.Add(new AttachKanrikuInformationEntity(true, ConverterConf.KanzaihiWord));
                                            isFirstZairyouPrice = false;
                                        }
                                        // Each table becomes a level-1 row under the heading with
                                        // quantity 1, unit price 0, amount 0, the fixed unit, an
                                        // empty StandardText, and a summary of
                                        // TreeDocumentSummaryPrefixWord followed by the padded
                                        // number. It shares the heading's page, area and parents.
                                        generateUchiwakeDatas.Add(new UchiwakeEntity(originalPath,//OriginalPath
                                            treeDocument.Page,                      //Page
                                            seq++,                                //TotalLineNumber
                                            treeDocument.PageLineNumber,            //PageLineNumber
                                            new LineInformationEntity(),
                                            1,                                      //Level
                                            keihitaisyouryouiki,                    //CobutsuKey
                                            new AttachConfirmHoseiInformation(),                                                  //ConfirmHosei
                                            kanriKuListEx,    //KanrikuValues
                                            PrivizoFormating.ReplacePrivizoFormatString(priceTable.Title.TitleName),                                   //TreeText
                                            string.Empty,                           //StandardText
                                            null,                                   //Quantity
                                            null,                                   //Tanka
                                            null,                        //KyoteiseiatuFlg    --指定しない
                                            "式",   //QuantityUnit
                                            new ApproximateDoubleElemnt(1,false,false),                                //DisplayQuantity
                                            new ApproximateDoubleElemnt(0,false,false),                                 //DisplayTanka
                                            new ApproximateDoubleElemnt(0,false,false),                                 //DisplayKingaku
                                            PrivizoFormating.ReplacePrivizoFormatStringEx(this.ConverterConf.TreeDocumentSummaryPrefixWord+displayTreeDocument),                 //SummaryText
                                            parents                                 //Parents
                                            ));
                                   }
                                    // The heading and all its table rows count as one point;
                                    // continue skips the increment at the end of the loop so the
                                    // heading is not counted twice.
                                    this.SuccessConvertPoint++;
                                    continue;
                                }
                                // For any other heading, the candidate tables are narrowed to
                                // those whose title matches this element's stripped name.
                                var chosenUchiwakeDatasEx = beforeData.PriceTables.Where(x =>PrivizoFormating.ReplacePrivizoFormatStringEx(x.Title.TitleStackKindText).Contains(ConverterConf.TitleStackKindWord1) && !string.IsNullOrEmpty(x.Title.TitleName) && this.PaseMatchConstructionCostsColumnTitlesAndTable(beforeData, x.Title.Page, keihitaisyouryouiki) && PaseMatchString(treeDocumentNameEx,x.Title.TitleName));

                                // The heading itself is emitted only when at least one table
                                // matches; otherwise no item appears for it, though it is still
                                // counted.
                                if (chosenUchiwakeDatasEx.Any())
                                {
                                    generateUchiwakeDatas.Add(new UchiwakeEntity(originalPath,//OriginalPath
                                            treeDocument.Page,                      //Page
                                            seq++,                                //TotalLineNumber
                                            treeDocument.PageLineNumber,            //PageLineNumber
                                            new LineInformationEntity(),
                                            0,                                      //Level
                                            keihitaisyouryouiki,                    //CobutsuKey
                                            new AttachConfirmHoseiInformation(),                                                  //ConfirmHosei
                                            Enumerable.Empty<AttachKanrikuInformationEntity>(),    //KanrikuValues
                                            PrivizoFormating.ReplacePrivizoFormatString(treeDocument.Name),                                   //TreeText
                                            PrivizoFormating.ReplacePrivizoFormatString(treeDocument.StandardName),                           //StandardText
                                            null,                                   //Quantity
                                            null,                                   //Tanka
                                            null,                        //KyoteiseiatuFlg    --指定しない
                                            string.IsNullOrEmpty(treeDocument.QuantityUnit) ? "式" : PrivizoFormating.ReplacePrivizoFormatString(treeDocument.QuantityUnit),   //QuantityUnit
                                            quantity,                               //DisplayQuantity
                                            tanka,                                  //DisplayTanka
                                            kingaku,                                //DisplayKingaku
                                            PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, treeDocument.Summaries)),                 //SummaryText
                                            parents                                 //Parents
                                            ));
                                }
                                // Child rows follow with the same fixed values as under the
                                // direct-cost heading; no kanriku entry is set on this path.
                                foreach (var priceTable in chosenUchiwakeDatasEx)
                                {
                                    var titleNumber = PrivizoFormating.FromTheBeginningNumbers(priceTable.Title.TitleNumberCode) ?? 0;
                                    var displayTreeDocument = titleNumber.ToString("0000");
                                    generateUchiwakeDatas.Add(new UchiwakeEntity(originalPath,//OriginalPath
                                        treeDocument.Page,                      //Page
                                        seq++,                                //TotalLineNumber
                                        treeDocument.PageLineNumber,            //PageLineNumber
                                        new LineInformationEntity(),
                                        1,                                      //Level
                                        keihitaisyouryouiki,                    //CobutsuKey
                                        new AttachConfirmHoseiInformation(),                                                  //ConfirmHosei
                                        Enumerable.Empty<AttachKanrikuInformationEntity>(),    //KanrikuValues
                                        PrivizoFormating.ReplacePrivizoFormatString(priceTable.Title.TitleName),                                   //TreeText
                                        string.Empty,                           //StandardText
                                        null,                                   //Quantity
                                        null,                                   //Tanka
                                        null,                        //KyoteiseiatuFlg    --指定しない
                                        "式",   //QuantityUnit
                                        new ApproximateDoubleElemnt(1, false, false),                                //DisplayQuantity
                                        new ApproximateDoubleElemnt(0, false, false),                                //DisplayTanka
                                        new ApproximateDoubleElemnt(0, false, false),                                //DisplayKingaku
                                        PrivizoFormating.ReplacePrivizoFormatStringEx(this.ConverterConf.TreeDocumentSummaryPrefixWord + displayTreeDocument),                 //SummaryText
                                        parents                                 //Parents
                                        ));
                                }
                            }
                            // Counted once for every element that passed the expense-area filter,
                            // whether or not an item was added.
                            this.SuccessConvertPoint++;
                        }
                    }
                }
                this.UchiwakeDatas = generateUchiwakeDatas;
            }


        }
        #endregion

        #region 補佐メソッド定義部
        /// <summary>
        /// Returns the line number that opens the expense area: the smallest TotalLineNumber among
        /// elements whose raw Name contains an ExpenseAreaNameWords entry, or whose formatted,
        /// joined summaries contain an ExpenseAreaSummariesWords entry.
        /// </summary>
        private int GetFirstExpenseAreaTotalLineNumber(IEnumerable<LorrimexKendoKigyotyoTreeDocumentEntity> readTreeDocumentElements)
        {
            // && binds tighter than ||, so the test reads as (name present and matching) or
            // (summaries present and matching). When nothing matches, int.MaxValue is returned, so
            // every element lies before the boundary.
            return readTreeDocumentElements.Where(x=>(!string.IsNullOrEmpty(x.Name) && ConverterConf.ExpenseAreaNameWords.Any(y=>x.Name.Contains(y)) || (!string.IsNullOrEmpty(string.Join(string.Empty, x.Summaries)) && ConverterConf.ExpenseAreaSummariesWords.Any(y => PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, x.Summaries)).Contains(y))))).Select(x => x.TotalLineNumber).DefaultIfEmpty(int.MaxValue).Min();
        }
        /// <summary>
        /// Decides whether the price table on the given page belongs to the area numbered
        /// keihitaisyouryouiki. It returns false when there are no title documents, none is flagged
        /// IsTenzai, or no expense item fits.
        /// </summary>
        private bool PaseMatchConstructionCostsColumnTitlesAndTable(AHPDFXMLLorrimexKendoKigyotyoReader beforeData, int page,int keihitaisyouryouiki)
        {
            if (beforeData?.TitleDocuments != null)
            {
                if (beforeData.TitleDocuments.Any(x => x.IsTenzai))
                {
                    // Uses the title document on the latest page before the table's page. Example:
                    // titles on pages 3, 8 and 15 with a table on page 12 select page 8. When no
                    // title precedes the page, there is none and no expense item fits.
                    var targetTitleDocument = beforeData.TitleDocuments.FirstOrDefault(x => x.Page == beforeData.TitleDocuments.Where(y => y.Page < page).Max(z => (int?)z.Page));
                    // Takes the first expense item whose formatted construction name appears in
                    // the formatted TitlePageConstructionName of that title document.
                    var chosenExpenseTitle = beforeData.ExpenseInformationByConstructionSites.ExpensesInformationByConstructionSiteItems.FirstOrDefault(x => targetTitleDocument != null && !string.IsNullOrEmpty(x.ConstructionName) && !string.IsNullOrWhiteSpace(x.ConstructionName) && PrivizoFormating.ReplacePrivizoFormatStringEx(targetTitleDocument.TitlePageConstructionName).Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(x.ConstructionName)));
                    if (chosenExpenseTitle != null)
                    {
                        // Compares the number from the item's design title, or -1 when there is
                        // none, with the requested area. An element with no matched area (-1)
                        // therefore also pairs with a design title that yields no number.
                        return (PrivizoFormating.FromTheBeginningNumbers(chosenExpenseTitle.DesignTitle) ?? -1) == keihitaisyouryouiki;
                    }
                }
            }

            return false;
        }
            
        /// <summary>
        /// Loose name match used to pair tree elements with price table titles. It returns true at
        /// the first of three tests that passes, and being internal static it needs no converter
        /// instance.
        /// </summary>
        internal static bool PaseMatchString(string treeDocumentName, string titleName)
        {
            // First test: the element name contains the formatted title after
            // RemoveOnlyTheNumbers.
            if (treeDocumentName.Contains(PrivizoFormating.RemoveOnlyTheNumbers(PrivizoFormating.ReplacePrivizoFormatStringEx(titleName))))
            {
                return true;
            }

            // Second test: the formatted title contains the whole element name.
            if(PrivizoFormating.ReplacePrivizoFormatStringEx(titleName).Contains(treeDocumentName))
            {
                return true;
            }

            // Third test: the text GetContentsInKakko returns for the formatted title is non-empty
            // and is found in the element name.
            if (!string.IsNullOrEmpty(PrivizoFormating.GetContentsInKakko(PrivizoFormating.ReplacePrivizoFormatStringEx(titleName))) && treeDocumentName.Contains(PrivizoFormating.GetContentsInKakko(PrivizoFormating.ReplacePrivizoFormatStringEx(titleName))))
            {
                return true;
            }
            return false;
        }
        #endregion

    }
}
