/*
 * Turns the tables found on each page of the PDF-derived XML into four kinds of records: price
 * tables, individual unit prices, expense-kind aggregates and data lists. The constructor walks
 * the pages and keeps only tables left of conf.MainGridLPosition. It hands each page to four Read
 * methods, which test the text band just above each table for their own title word and append
 * records to shared lists. Counters passed by ref number records across all pages, while per-table
 * indices restart. A data-list row at a table's last row can be merged with the first row of the
 * following table, on this page or the next.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities;
using Privizo.Common.Format;
using XMLParserLibrary.Parsers.Common;
using System.Text;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Reader
{
    /// <summary>
    /// 価格表形式、個別単価書き、経費区分別集計、データリストのリーダー
    /// </summary>
    internal class RentarixDobokuPriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListReader
    {

        /// <summary>
        /// 価格表形式（コンストラクタ）
        /// </summary>
        /// <param name="priceTablePages"></param>
        /// <param name="conf"></param>
        internal RentarixDobokuPriceTableOrIndividualUnitPriceOrExpenseKindAggregateOrDataListReader(IEnumerable<XElement> priceTablePages, RentarixDobokuReaderConf conf)
        {
            // The four result lists collect records from every page; they are only published to
            // the properties after the page loop has finished.
            List<RentarixDobokuPriceTableEntity> resultPriceTables = new List<RentarixDobokuPriceTableEntity>();
            List<RentarixDobokuIndividualUnitPriceGridEntity> resultIndividualUnitPrices = new List<RentarixDobokuIndividualUnitPriceGridEntity>();
            List<IxrolinExpenseKindAggregateGridEntity> resultExpenseKindAggregates = new List<IxrolinExpenseKindAggregateGridEntity>();
            List<RentarixDobokuDataList> resultDataLists = new List<RentarixDobokuDataList>();
            // Running numbers that persist across pages: each Read method receives one by ref and
            // increments it, so numbering carries on where the previous page stopped. The
            // price-table counter grows once per table; the other three grow once per emitted row.
            int priceTablesTotalLineNumber = 0;
            int individualUnitPricesTotalLineNumber = 0;
            int expenseKindAggregatesTotalLineNumber = 0;
            int dataListsTotalLineNumber = 0;

            // Pages are handled in the order the sequence yields them. The running counters depend
            // on that order, and ReadDataLists looks ahead within this same sequence for the page
            // that follows.
            foreach (var priceTablePage in priceTablePages)
            {
                //ページ数の取得
                int page = AHPDFXMLReaderCore.GetXElementPage(priceTablePage);

                //ページ内の表要素をリスト
                var grids = priceTablePage.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"))
                    .Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) < conf.MainGridLPosition);

                //表を価格表形式、個別単価書き、経費区分別集計表、データリストを判別してリストに
                ReadPriceTables(conf, resultPriceTables, page, ref priceTablesTotalLineNumber, priceTablePage, grids);
                // Each reader tests every table independently against its own title word, so a
                // table whose title band holds more than one title word is read by each matching
                // method. grids is a deferred Where query, so each of the four methods evaluates
                // it again, including its double.Parse calls.
                ReadIndividualUnitPrices(conf, resultIndividualUnitPrices, page, ref individualUnitPricesTotalLineNumber, priceTablePage, grids);
                ReadExpenseKindAggregates(conf, resultExpenseKindAggregates, page, ref expenseKindAggregatesTotalLineNumber, priceTablePage, grids);
                // ReadDataLists is the only reader given the whole page sequence, because a
                // data-list row at the bottom of the last table on a page can continue on the next
                // page.
                ReadDataLists(conf, resultDataLists, page, ref dataListsTotalLineNumber, priceTablePage, priceTablePages, grids);
            }

            //読み込み結果をメンバに代入
            PriceTables = resultPriceTables;
            // From here on the lists are only exposed as IEnumerable; nothing in this class adds
            // to them after the constructor returns.
            IndividualUnitPrices = resultIndividualUnitPrices;
            ExpenseKindAggregates = resultExpenseKindAggregates;
            DataLists = resultDataLists;
        }

        /// <summary>
        /// 価格表形式もリストに代入
        /// </summary>
        /// <param name="conf"></param>
        /// <param name="resultPriceTables"></param>
        /// <param name="grids"></param>
        private void ReadPriceTables(RentarixDobokuReaderConf conf, List<RentarixDobokuPriceTableEntity> resultPriceTables, int page, ref int priceTablesTotalLineNumber, XElement pageXElement, IEnumerable<XElement> gridXElements)
        {
            // index counts price tables on this page only, because it is reset on every call,
            // while priceTablesTotalLineNumber keeps counting across pages. Both grow once per
            // price table, not once per detail row.
            int index = 0;

            // For every candidate table the title band is read: the text from
            // conf.TitleWordDistance above the table's top down to its top, between its left and
            // right edges. For example, a table with t = 200 and a distance of 30 is tested
            // against the text lying between 170 and 200, so the table's title counts.
            foreach (var gridXElement in gridXElements)
            {
                //表の座標にあるページ内の文字列取得（表タイトルの文字も含む）
                string gridRun = PrivizoFormating.ReplacePrivizoFormatStringEx(
                    AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(
                    pageXElement,
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value),
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) - conf.TitleWordDistance,
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value),
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));

                //価格表形式であるか
                if (gridRun.Contains(conf.PriceTableTitleWord))
                {
                    //タイトルを読み込むタイミングで増加させる
                    priceTablesTotalLineNumber++;
                    // The taisyou code below is the first match of
                    // conf.KeihitaisyouryouikiWordRegexPattern in the title band; when nothing
                    // matches, Match.Value is an empty string, so the field is never null.
                    index++;

                    //適用経費工事区分・摘要コード
                    string title_keihi_taisyou_cd = gridRun.Any() ? Regex.Match(gridRun, conf.KeihitaisyouryouikiWordRegexPattern).Value : string.Empty;

                    // The top-left cell is the one whose l and t attributes equal the table's as
                    // strings, so the same number written differently (100 and 100.0) does not
                    // match. First() throws InvalidOperationException when no such cell exists,
                    // which ends the whole constructor.
                    var topTitle = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value).First();

                    //経費工事区分
                    string title_keihi_kouji_kbn = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(topTitle));

                    //価格表形式名
                    var title_keiki_name = AHPDFXMLReaderGridCore.RightCellMove(topTitle, gridXElement);
                    // The header is read left to right: the top-left cell, the cell to its right,
                    // then the one after that. Each RightCellMove starts from the cell found just
                    // before, so the three values depend on the header columns staying in this
                    // order.
                    string title_keiki_name_str = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(title_keiki_name));

                    //標準使用
                    string title_situyou_str = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridCore.RightCellMove(title_keiki_name, gridXElement)));

                    // The auxiliary header is searched among all tables on the page, not only the
                    // filtered candidates: it is the table whose bottom string-equals this table's
                    // top, that is, the one sitting directly on it. First() throws if no such
                    // table exists.
                    var subgrid = pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value).First();

                    // Only the left-column cells of that upper table are scanned; each is treated
                    // as a label whose value sits in the next cell to the right.
                    var title_b_list = subgrid.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == subgrid.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value).ToList();

                    //単価使用日
                    string title_use_date_str = string.Empty;

                    //単価適用日
                    string title_apply_date_str = string.Empty;

                    //労務費調整係数
                    string title_ro_hi_cyousei_keisuu_str = string.Empty;

                    // A label found twice overwrites the earlier value; a label never found leaves
                    // its field as an empty string.
                    foreach (var title_b in title_b_list)
                    {
                        string title_b_text = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(title_b));

                        var title_b_next = AHPDFXMLReaderGridCore.RightCellMove(title_b, subgrid);

                        // Labels are tested with Contains in this order, so a label containing
                        // both the used-date word and one of the other words is taken as the used
                        // date.
                        if (title_b_text.Contains(conf.TitleUnitPriceUsedDateWord))
                        {
                            title_use_date_str = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(title_b_next));
                        }
                        else if (title_b_text.Contains(conf.TitleYardstickApplicationDateWord))
                        {
                            title_apply_date_str = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(title_b_next));
                        }
                        else if (title_b_text.Contains(conf.TitleLaborAdjustmentCoefficientWord))
                        {
                            title_ro_hi_cyousei_keisuu_str = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(title_b_next));
                        }
                    }

                    // The title record carries both the running table number and the page-local
                    // index, so a table can be located across the document or within its page.
                    var title_line = new RentarixDobokuPriceTableTitleEntity(page, priceTablesTotalLineNumber, index, title_keihi_kouji_kbn, title_keiki_name_str, title_situyou_str, title_use_date_str, title_apply_date_str, title_ro_hi_cyousei_keisuu_str);

                    //明細行はタイトルの下から取る
                    var titleColumnLeftCell = AHPDFXMLReaderGridCore.BottomCellMove(topTitle, gridXElement);
                    // Detail rows are the left-column cells, after horizontal merging, whose top
                    // is at or below the bottom of the cell under the title. This skips the title
                    // row and the single row beneath it. For example, with the title row from 100
                    // to 120 and the next row from 120 to 140, only cells with t ≥ 140 are taken.
                    var details = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                        .Select(x => AHPDFXMLReaderGridCore.HorizontalCombiningCell(x, gridXElement))
                        .Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                         && double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) >= double.Parse(titleColumnLeftCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value));

                    //明細行のリスト
                    var priceTableGridContents = new List<RentarixDobokuGridContentsEntity>();

                    //明細情報取得
                    int detailIndex = 0;
                    // detailIndex restarts for each table and numbers its detail rows from 1.
                    foreach (var detail in details)
                    {
                        detailIndex++;
                        string gridContentsPriceTableData = string.Empty;
                        string gridContentsPriceTableNote = string.Empty;

                        // The row's first cell is split into text groups. Exactly two groups give
                        // data and note. One group gives data only. With three or more, only the
                        // first group is kept and the note stays empty. With none, both are empty.
                        var titleStr = AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(detail).ToArray();
                        if (titleStr.Count() == 2)
                        {
                            // The ?? string.Empty fallback keeps these two fields from ever being
                            // null when the formatting call returns null.
                            gridContentsPriceTableData = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, titleStr[0].Select(x => x.Value))) ?? string.Empty;
                            gridContentsPriceTableNote = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, titleStr[1].Select(x => x.Value))) ?? string.Empty;
                        }
                        else
                        {
                            gridContentsPriceTableData = titleStr.Count() > 0 ? PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, titleStr.First().Select(x => x.Value))) : string.Empty;
                        }

                        // The first step right uses RightCellMoveSkipBound and the six later steps
                        // use RightCellMove. Each step starts from the cell found by the one
                        // before, so the seven values are read strictly by column position; an
                        // extra or missing column shifts every later field.
                        var m_choshin = AHPDFXMLReaderGridCore.RightCellMoveSkipBound(detail, gridXElement);
                        string meisaiM_Choshin = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(m_choshin));
                        var mei_Content = AHPDFXMLReaderGridCore.RightCellMove(m_choshin, gridXElement);
                        string meisaiContentStr = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(mei_Content));
                        var mei_Bukka = AHPDFXMLReaderGridCore.RightCellMove(mei_Content, gridXElement);
                        string meisaiExchangeAmountStr = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(mei_Bukka));
                        var mei_Zoseiritu = AHPDFXMLReaderGridCore.RightCellMove(mei_Bukka, gridXElement);
                        string meisaiInternalTaxRatioStr = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(mei_Zoseiritu));
                        var mei_Tankari_Gaku = AHPDFXMLReaderGridCore.RightCellMove(mei_Zoseiritu, gridXElement);
                        string meisaiOneUnitAmountStr = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(mei_Tankari_Gaku));
                        var mei_Keisu = AHPDFXMLReaderGridCore.RightCellMove(mei_Tankari_Gaku, gridXElement);
                        string meisaiCoefficientStr = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(mei_Keisu));

                        //右端の列セルをすべて取り出し
                        var mei_relatedPriceContents = AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(AHPDFXMLReaderGridCore.RightCellMove(mei_Keisu, gridXElement)).Select(x => PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, x.Select(y => y.Value))));

                        // mei_relatedPriceContents is an unmaterialised Select, so formatting the
                        // right-hand column's groups runs each time the sequence is enumerated,
                        // not at this point.
                        priceTableGridContents.Add(new RentarixDobokuGridContentsEntity(
                            page,
                            detailIndex,
                            gridContentsPriceTableData,
                            gridContentsPriceTableNote,
                            meisaiM_Choshin,
                            meisaiContentStr,
                            meisaiExchangeAmountStr,
                            meisaiInternalTaxRatioStr,
                            meisaiOneUnitAmountStr,
                            meisaiCoefficientStr,
                            mei_relatedPriceContents));
                    }

                    // One entity per price table: the taisyou code from the title band, the header
                    // record and all of its detail rows, in document order.
                    resultPriceTables.Add(new RentarixDobokuPriceTableEntity(title_keihi_taisyou_cd, title_line, priceTableGridContents));
                }
            }
        }

        /// <summary>
        /// 個別単価書きもリストに代入
        /// </summary>
        /// <param name="conf"></param>
        /// <param name="resultIndividualUnitPrices"></param>
        /// <param name="grids"></param>
        private void ReadIndividualUnitPrices(RentarixDobokuReaderConf conf, List<RentarixDobokuIndividualUnitPriceGridEntity> resultIndividualUnitPrices, int page, ref int individualUnitPricesTotalLineNumber, XElement pageXElement, IEnumerable<XElement> gridXElements)
        {
            // The title band is built exactly as in ReadPriceTables, from conf.TitleWordDistance
            // above the table's top down to the top.
            foreach (var gridXElement in gridXElements)
            {
                var gridRunFunc = PrivizoFormating.ReplacePrivizoFormatStringEx(
                    AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(
                    pageXElement,
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value),
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) - conf.TitleWordDistance,
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value),
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));

                // Only tables whose band contains conf.IndividualUnitPricesTitleWord are read. A
                // matching table must have a top-left cell whose l and t equal the table's as
                // strings, or First throws.
                if (gridRunFunc.Contains(conf.IndividualUnitPricesTitleWord))
                {
                    //個別単価書きはタイトル下が総数である
                    var constructionNameTitleCell = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).First(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value);
                    // titleCells are the cells whose top equals the top-left cell's bottom, that
                    // is, the header row directly under it. The query is deferred, so it runs
                    // again for every detail row.
                    var titleCells = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == constructionNameTitleCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value);

                    // Detail rows are the left-column cells at or below the bottom of the first
                    // header cell, so both the top row and the header row are left out.
                    // titleCells.First() is evaluated inside the lambda, once for each tested
                    // cell.
                    var details = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                        .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                                 && double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) >= double.Parse(titleCells.First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value));

                    //表の行数をカウント
                    int index = 0;
                    // index numbers the rows of this table from 1 and restarts per table. The
                    // running counter grows per row here, unlike the per-table count kept for
                    // price tables.
                    foreach (var detail in details)
                    {
                        var detailElement = detail;
                        string individual_cd = string.Empty;
                        string individual_nm = string.Empty;
                        string individual_kikaku = string.Empty;
                        string individual_sinnkou_tani = string.Empty;
                        string individual_tanka = string.Empty;
                        string individual_year = string.Empty;
                        string individual_month = string.Empty;
                        IEnumerable<string> individual_bikou = Enumerable.Empty<string>();

                        index++;
                        individualUnitPricesTotalLineNumber = individualUnitPricesTotalLineNumber + 1;

                        int g_index = index;

                        // Header and row cells are walked in step: after each header cell,
                        // detailElement moves one cell right. This only lines up when the header
                        // cells are enumerated left to right and both rows share the same column
                        // layout; one extra or merged header cell shifts every later field.
                        foreach (var titleCell in titleCells)
                        {
                            string title = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(titleCell));

                            // An empty header cell still moves detailElement on below, so blank
                            // header cells keep the columns aligned.
                            if (!string.IsNullOrEmpty(title))
                            {
                                // The tests run in a fixed order and the first match wins. The
                                // configured words go through the same formatting as the header
                                // text, so both sides are compared in the same form.
                                if (title.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceCodeWord)))
                                {
                                    individual_cd = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailElement)) ?? string.Empty;
                                }
                                else if (title.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceNameWord)))
                                {
                                    individual_nm = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailElement)) ?? string.Empty;
                                }
                                else if (title.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceStandardNameWord)))
                                {
                                    individual_kikaku = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailElement)) ?? string.Empty;
                                }
                                else if (title == PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceQuantityUnitWord))
                                {
                                    // The quantity-unit header is compared with ==, not Contains,
                                    // so only a header exactly equal to the configured word
                                    // matches; every other field accepts its word anywhere in the
                                    // header.
                                    individual_sinnkou_tani = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailElement)) ?? string.Empty;
                                }
                                else if (title.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceUnitPriceWord)))
                                {
                                    individual_tanka = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailElement)) ?? string.Empty;
                                }
                                else if (title.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceYearWord)))
                                {
                                    individual_year = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailElement)) ?? string.Empty;
                                }
                                else if (title.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceMonthWord)))
                                {
                                    individual_month = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detailElement)) ?? string.Empty;
                                }
                                else if (title.Contains(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.IndividualUnitPriceSummariesWord)))
                                {
                                    // The summary column is kept as a sequence of strings from
                                    // GetCellRun_AreaSplit, called with 3, rather than being
                                    // joined into one string like the other fields.
                                    individual_bikou = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(detailElement, 3);
                                }
                            }

                            detailElement = AHPDFXMLReaderGridCore.RightCellMove(detailElement, gridXElement);
                        }


                        // The entity receives the running row number across pages and g_index, the
                        // row's position within this table.
                        resultIndividualUnitPrices.Add(new RentarixDobokuIndividualUnitPriceGridEntity(
                            page,
                            individualUnitPricesTotalLineNumber,
                            g_index,
                            individual_cd,
                            individual_nm,
                            individual_kikaku,
                            individual_sinnkou_tani,
                            individual_tanka,
                            individual_year,
                            individual_month,
                            individual_bikou));
                    }
                }
            }
        }

        /// <summary>
        /// 経費区分別集計もリストに代入
        /// </summary>
        /// <param name="conf"></param>
        /// <param name="resultExpenseKindAggregates"></param>
        /// <param name="page"></param>
        /// <param name="expenseKindAggregatesTotalLineNumber"></param>
        /// <param name="pageXElement"></param>
        /// <param name="gridXElements"></param>
        private void ReadExpenseKindAggregates(RentarixDobokuReaderConf conf, List<IxrolinExpenseKindAggregateGridEntity> resultExpenseKindAggregates, int page, ref int expenseKindAggregatesTotalLineNumber, XElement pageXElement, IEnumerable<XElement> gridXElements)
        {
            // Levels are measured over the left-column cells of every candidate table on the page,
            // not only the aggregate tables, so a row's level can depend on other tables present.
            // LevelInformation receives 0.01 alongside those cells.
            LevelInformation levelInformation = new LevelInformation(
                gridXElements.SelectMany(x =>
                    x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                        .Where(y => y.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)),
                0.01);

            foreach (var gridXElement in gridXElements)
            {
                var gridRunFunc = PrivizoFormating.ReplacePrivizoFormatStringEx(
                    AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(
                    pageXElement,
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value),
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) - conf.TitleWordDistance,
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value),
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));

                // Only tables whose title band contains conf.ExpenseKindAggregatesTitleWord are
                // read.
                if (gridRunFunc.Contains(conf.ExpenseKindAggregatesTitleWord))
                {
                    // Every left-column cell after horizontal merging becomes a row, including the
                    // table's top-left cell; no heading row is skipped here. ToList fixes the set
                    // before the loop.
                    var details = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                                        .Select(x => AHPDFXMLReaderGridCore.HorizontalCombiningCell(x, gridXElement))
                                        .Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)
                                        .ToList();

                    var index = 0;
                    // index restarts for every table, while the running counter grows for every
                    // row on every page.
                    foreach (var detail in details)
                    {
                        index++;
                        expenseKindAggregatesTotalLineNumber = expenseKindAggregatesTotalLineNumber + 1;

                        // The level comes from the page-wide LevelInformation; titleStr is the
                        // merged left cell's text.
                        int level = levelInformation.GetLevel(detail);
                        string titleStr = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(detail));

                        string titleKeiki = string.Empty;
                        string title = string.Empty;

                        // When bound-first is present and equal to "true", the two right-hand
                        // values stay empty. Otherwise they come from the next two cells to the
                        // right. A missing attribute is treated like any value other than "true".
                        if (detail.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first")) == null || detail.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first")).Value != "true")
                        {
                            var titleKeikiKind = AHPDFXMLReaderGridCore.RightCellMove(detail, gridXElement);
                            title = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(titleKeikiKind));
                            titleKeiki = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridCore.RightCellMove(titleKeikiKind, gridXElement)));
                        }

                        // One record per left-column cell, carrying its page, running number,
                        // index in the table and level.
                        resultExpenseKindAggregates.Add(new IxrolinExpenseKindAggregateGridEntity(
                            page,
                            expenseKindAggregatesTotalLineNumber,
                            index,
                            level,
                            titleStr,
                            title,
                            titleKeiki));
                    }
                }
            }
        }

        /// <summary>
        /// データリストもリストに代入
        /// </summary>
        /// <param name="conf"></param>
        /// <param name="resultDataLists"></param>
        /// <param name="gridXElements"></param>
        private void ReadDataLists(RentarixDobokuReaderConf conf, List<RentarixDobokuDataList> resultDataLists, int page, ref int dataListsTotalLineNumber, XElement pageXElement, IEnumerable<XElement> pageXElements, IEnumerable<XElement> gridXElements)
        {
            // Each candidate table is tested against conf.DataListsTitleWord in the same title
            // band the other readers use.
            foreach (var gridXElement in gridXElements)
            {
                //表の座標にあるページ内の文字列取得（表タイトルの文字も含む）
                string gridRun = PrivizoFormating.ReplacePrivizoFormatStringEx(
                    AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(
                    pageXElement,
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value),
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) - conf.TitleWordDistance,
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value),
                    double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));

                //データリストであるか
                if (gridRun.Contains(conf.DataListsTitleWord))
                {
                    // The taisyou code is the first regex match in the title band, or an empty
                    // string when there is none.
                    string title_keihi_taisyou_cd = gridRun.Any() ? Regex.Match(gridRun, conf.KeihitaisyouryouikiWordRegexPattern).Value : string.Empty;

                    // Unlike the price-table reader, this compares t as numbers, so 100 and 100.0
                    // match; l is still compared as a string. First throws if no top-left cell is
                    // found.
                    var topTitle = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) == double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)).First();

                    var title_keiki = AHPDFXMLReaderGridCore.RightCellMove(topTitle, gridXElement);
                    // title_keiki_str is the text of the cell directly right of the top-left cell.
                    string title_keiki_str = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(title_keiki));
                    string title_keiki_code = string.Empty;
                    string title_keiki_name = string.Empty;

                    // The cell after that is split into text groups. Two groups give code and
                    // name, one group gives the code only, and none or three or more leave both
                    // empty.
                    var titleStrArea = AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(AHPDFXMLReaderGridCore.RightCellMove(title_keiki, gridXElement)).ToArray();
                    if (titleStrArea.Any() && titleStrArea.Count() == 2)
                    {
                        title_keiki_code = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, titleStrArea[0].Select(x => x.Value)));
                        title_keiki_name = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, titleStrArea[1].Select(x => x.Value)));
                    }
                    else if (titleStrArea.Any() && titleStrArea.Count() == 1)
                    {
                        title_keiki_code = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, titleStrArea[0].Select(x => x.Value)));
                    }

                    //タイトルの2行（列タイトル）
                    var columnTitleCell = AHPDFXMLReaderGridCore.HorizontalCombiningCell(AHPDFXMLReaderGridCore.BottomCellMove(topTitle, gridXElement), gridXElement);
                    // The row under the title, merged horizontally, holds the column headings.
                    // GetCellXElement_AreaSplit with 1 splits it into groups that are searched by
                    // text below. Each First throws if its heading word is missing, which ends the
                    // whole reader.
                    var columnTitleXElements = AHPDFXMLReaderGridCore.GetCellXElement_AreaSplit(columnTitleCell, 1);

                    //数量単位の列
                    var quantityUnitColumnXElements = columnTitleXElements.First(x => PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, x.Select(y => y.Value))).Contains(conf.ColumnTitleQuantityUnitWord));

                    //単価の列
                    var unitPriceColumnXElements = columnTitleXElements.First(x => PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, x.Select(y => y.Value))).Contains(conf.ColumnTitleUnitPriceWord));

                    //数量単位位置取得――――――――――――――
                    double quantityUnit_l = quantityUnitColumnXElements.Min(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)) - 20;
                    // The quantity band reaches from 20 left of the quantity-unit heading's
                    // leftmost run to 20 right of its rightmost run. The unit-price band reaches
                    // from 20 left to 50 right of its heading. For example, a heading from 300 to
                    // 340 gives 280 to 360, and a unit-price heading from 400 to 450 gives 380 to
                    // 500.
                    double quantityUnit_r = quantityUnitColumnXElements.Max(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value)) + 20;


                    //単価の位置取得  ――――――――――――――
                    var unitPrice_l = unitPriceColumnXElements.Min(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)) - 20;
                    // These four bounds divide every quantity line into fields. Runs ending left
                    // of quantityUnit_l are the sub code or name. Runs inside the quantity band
                    // are the quantity, runs between quantityUnit_r and unitPrice_l the quantity
                    // unit, runs inside the unit-price band the unit price, and runs starting
                    // right of unitPrice_r its unit. With the bounds above, a run from 365 to 375
                    // is a quantity unit, while a run from 350 to 370 straddles 360 and falls into
                    // no field.
                    var unitPrice_r = unitPriceColumnXElements.Max(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value)) + 50;

                    //表題以外のセルを明細行のリストにセット
                    var details = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                                              .Select(x => AHPDFXMLReaderGridCore.HorizontalCombiningCell(x, gridXElement))
                                              .Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                                                       && x != topTitle
                                                       && x != columnTitleCell)
                                              .ToList();

                    // details holds the remaining left-column cells; topTitle and columnTitleCell
                    // are left out with !=, which for XElement compares references. lineIndex
                    // numbers this table's emitted rows from 1.
                    int lineIndex = 0;
                    foreach (var detail in details)
                    {
                        //空はスキップ
                        if (string.IsNullOrEmpty(PrivizoFormating.ReplacePrivizoFormatStringEx(detail.Value)) || string.IsNullOrWhiteSpace(PrivizoFormating.ReplacePrivizoFormatStringEx(detail.Value)))
                        {
                            // A row whose formatted text is empty or only whitespace produces no
                            // record and takes no number.
                            continue;
                        }

                        //先頭行の名称がスタート条件の位置より右にあるときは前の表の続きとしてスキップ
                        if (double.Parse(detail.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) == details.Min(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)))
                        {
                            // Only the topmost row is tested, by comparing its t with the smallest
                            // t among all details, recomputed on every pass. If its leftmost
                            // non-blank run starts more than conf.StartNamePositionDistance right
                            // of the table's left edge, the row is the tail of a row already
                            // merged from the previous table. For example, with the table at l =
                            // 50 and a distance of 10, a first run at 70 is skipped and one at 55
                            // is kept.
                            if (detail.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where(x => !string.IsNullOrEmpty(x.Value) && !string.IsNullOrWhiteSpace(x.Value)).Min(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)) > double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) + conf.StartNamePositionDistance)
                            {
                                continue;
                            }
                        }

                        // Both counters are advanced only after the skip checks, so skipped rows
                        // leave no gaps in the numbering.
                        dataListsTotalLineNumber = dataListsTotalLineNumber + 1;
                        lineIndex++;


                        // The merging branch runs only for the row whose bottom string-equals the
                        // table's bottom and only when IsConnectsNextTable agrees. The && means
                        // the lookahead is only evaluated for that last row.
                        if (detail.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value && IsConnectsNextTable(conf, page, pageXElement, pageXElements, gridXElement))
                        {
                            // The row's text groups: group 0 holds the name and level, group 1 the
                            // quantity line, and every later group either appendix text or
                            // individual unit price lines.
                            var detailAreas = AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(detail).ToArray();
                            // lastLineIndex ends as the index of the last group handled; it later
                            // decides how the first line of the following table is read.
                            int lastLineIndex = 0;
                            string constructionName = string.Empty;
                            int level = 0;
                            string subCode = string.Empty;
                            string subName = string.Empty;
                            string quantity = string.Empty;
                            string quantityUnit = string.Empty;
                            string unitPrice = string.Empty;
                            string unitPriceUnit = string.Empty;
                            // isStart, the sundry fields, the appendix list and the
                            // individual-price fields are declared outside the group loop. The
                            // continuation loop below therefore resumes the same state, so a
                            // three-line individual price begun before the break is completed by
                            // the lines after it.
                            bool isStart = false;
                            List<(string priceTable, string priceTableConst, string priceTableNote)> table_appendices = new List<(string priceTable, string priceTableConst, string priceTableNote)>();//摘要欄
                            string sundryExpenseCode = string.Empty;
                            string sundryExpense = string.Empty;
                            int individual_index = 0;
                            string individual_cd = string.Empty;
                            string individual_kikaku = string.Empty;
                            string individual_tanka = string.Empty;
                            string individual_nm = string.Empty;
                            List<(string individual_cd, string individual_kikaku, string indTanka, string individual_nm)> individual_unitPrices = new List<(string individual_cd, string individual_kikaku, string indTanka, string individual_nm)>();

                            for (int i = 0; i < detailAreas.Count(); i++)
                            {
                                if (i == 0)
                                {
                                    //名称と階層
                                    string constructionNameStr = PrivizoFormating.ReplacePrivizoFormatString(string.Join(string.Empty, detailAreas[i].Select(x => x.Value)));
                                    constructionName = constructionNameStr.Replace(conf.LevelWord, string.Empty);
                                    // The name is the group text with every LevelWord removed, and
                                    // the level is the number of characters removed. With a
                                    // one-character LevelWord appearing twice, a text of length 6
                                    // becomes length 4 and the level is 2; a two-character
                                    // LevelWord would add 2 per occurrence.
                                    level = !string.IsNullOrEmpty(constructionNameStr) ? constructionNameStr.Length - constructionName.Length : 0;
                                }
                                else if (i == 1)
                                {
                                    // Group 1 is cut into the four quantity fields by the column
                                    // bands. Runs ending left of quantityUnit_l give the sub code
                                    // or name, as for ordinary rows.
                                    var detailArea = detailAreas[i];

                                    var subText = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, detailArea.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < quantityUnit_l).Select(x => x.Value)));
                                    if (IsSubCode(subText))
                                    {
                                        subCode = subText;
                                    }
                                    else
                                    {
                                        subName = subText;
                                    }

                                    //数量
                                    quantity = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, detailArea.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > quantityUnit_l).Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < quantityUnit_r).Select(x => x.Value)));

                                    //数量単位
                                    quantityUnit = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, detailArea.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > quantityUnit_r).Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < unitPrice_l).Select(x => x.Value)));

                                    //単価
                                    unitPrice = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, detailArea.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > unitPrice_l).Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < unitPrice_r).Select(x => x.Value)));

                                    //単価の単位
                                    unitPriceUnit = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, detailArea.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > unitPrice_r).Select(x => x.Value)));
                                }
                                else
                                {
                                    var detailArea = detailAreas[i];

                                    if (!isStart)
                                    {
                                        // isStart latches: once any group starts left of
                                        // conf.StartConditions_l it stays true for the rest of the
                                        // row and for the continuation. Groups before that point
                                        // are appendix or sundry text; groups from that point on
                                        // are individual unit price lines.
                                        isStart = (detailArea.Min(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)) < conf.StartConditions_l);
                                    }

                                    var detailAreaStr = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, detailArea.Select(x => x.Value)));

                                    if (!isStart)
                                    {
                                        // Before the start, a group whose first three characters
                                        // equal conf.SundryExpenseWord is sundry-expense text.
                                        // With SundryExpenseTargetWord in it, it becomes
                                        // sundryExpense, otherwise sundryExpenseCode, and a later
                                        // match overwrites an earlier one. Groups shorter than
                                        // three characters never take this path.
                                        if (detailAreaStr.Length >= 3 && detailAreaStr.Substring(0, 3) == conf.SundryExpenseWord)
                                        {
                                            if (detailAreaStr.Contains(conf.SundryExpenseTargetWord))
                                            {
                                                sundryExpense = detailAreaStr;
                                            }
                                            else
                                            {
                                                sundryExpenseCode = detailAreaStr;
                                            }
                                        }
                                        else
                                        {
                                            // Any other group is split by SideGrouping with 1.5.
                                            // The first part becomes priceTable, the second
                                            // priceTableConst, and all further parts are joined
                                            // into priceTableNote. With four parts A, B, C and D
                                            // the tuple is (A, B, CD); with one part the last two
                                            // are empty.
                                            var array2DArea = AHPDFXMLReaderCore.SideGrouping(detailArea, 1.5).ToArray();
                                            var top = array2DArea.Count() > 0 ? PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, array2DArea[0].Select(x => x.Value))) : string.Empty;
                                            var bottom = array2DArea.Count() > 1 ? PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, array2DArea[1].Select(x => x.Value))) : string.Empty;

                                            var overTextArea = new StringBuilder();
                                            if (array2DArea.Count() > 2)
                                            {
                                                for (int j = 2; j < array2DArea.Count(); j++)
                                                {
                                                    overTextArea.Append(PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, array2DArea[j].Select(x => x.Value))));
                                                }
                                            }
                                            table_appendices.Add((top, bottom, overTextArea.ToString()));
                                        }
                                    }
                                    else
                                    {
                                        // The heading line of the individual price block is
                                        // skipped without being counted. In this for loop the
                                        // continue also bypasses the lastLineIndex update at the
                                        // end of the body.
                                        if (detailAreaStr == conf.DataListIndividualUnitPricesTitleWord)
                                        {
                                            continue;
                                        }

                                        // After the start, lines come in threes. The first gives
                                        // the code (runs ending left of quantityUnit_l) and the
                                        // name (runs starting right of it), the second the spec
                                        // and the third the price. Only the third line adds a
                                        // tuple and resets the counter, so a trailing block of one
                                        // or two lines is never added. For example, five lines
                                        // after the heading give one tuple and leave two lines
                                        // unused.
                                        individual_index++;
                                        switch (individual_index)
                                        {
                                            case 1:
                                                individual_cd = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, detailArea.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < quantityUnit_l).Select(x => x.Value)));
                                                individual_nm = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, detailArea.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > quantityUnit_l).Select(x => x.Value)));
                                                break;
                                            case 2:
                                                individual_kikaku = detailAreaStr;
                                                break;
                                            case 3:
                                                individual_tanka = detailAreaStr;
                                                individual_unitPrices.Add((individual_cd, individual_kikaku, individual_tanka, individual_nm));
                                                individual_index = 0;
                                                individual_cd = string.Empty;
                                                individual_kikaku = string.Empty;
                                                individual_tanka = string.Empty;
                                                individual_nm = string.Empty;
                                                break;
                                        }
                                    }
                                }

                                // lastLineIndex holds the index of the last group not skipped;
                                // when the row has only its name group, or no groups, it stays 0.
                                lastLineIndex = i;
                            }

                            //右列の内容
                            var relatedContents = AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(AHPDFXMLReaderGridCore.RightCellMoveSkipBound(detail, gridXElement)).ToArray().Select(x => PrivizoFormating.ReplacePrivizoFormatString(string.Join(string.Empty, x.Select(y => y.Value)))).ToList();

                            // relatedContents, just above, is a List so the right column of the
                            // continued line can be appended to it later. pages_after holds every
                            // table on this page, not only the candidates, and is used to find the
                            // table that follows.
                            var pages_after = pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));

                            XElement nextGrid = null;

                            XElement nextPage_first_line = null;

                            //終端にあるときは次のページから
                            if (pages_after.Max(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value)) == double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value))
                            {
                                // This table is the lowest on the page, since its bottom equals
                                // the largest bottom, so the continuation is the first table of
                                // the first later page in pageXElements order. IsConnectsNextTable
                                // has already found these with the same predicates, so the First
                                // calls here have something to return.
                                var next_page = pageXElements.First(x => AHPDFXMLReaderCore.GetXElementPage(x) > page);
                                nextGrid = next_page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).First();

                                //次のページの工事名タイトル
                                var nextPageConstructionNameTitleCell = nextGrid.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).FirstOrDefault(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == nextGrid.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) == double.Parse(nextGrid.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value));
                                var nextPageColumnTitleCell = AHPDFXMLReaderGridCore.HorizontalCombiningCell(AHPDFXMLReaderGridCore.BottomCellMove(nextPageConstructionNameTitleCell, nextGrid), nextGrid);

                                // The first line is the first left-column cell of that table,
                                // after merging, that is neither its title cell nor its
                                // column-title cell.
                                nextPage_first_line = nextGrid.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Select(x => AHPDFXMLReaderGridCore.HorizontalCombiningCell(x, nextGrid)).Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == nextGrid.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && x != nextPageConstructionNameTitleCell && x != nextPageColumnTitleCell).FirstOrDefault();
                            }
                            //ページ内で下に続く表があるときはその表の一行目から
                            else
                            {
                                // Otherwise the continuation is the first table, in document
                                // order, whose top lies below this table's bottom.
                                nextGrid = pages_after.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) > double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value)).First();

                                //次の表の工事名タイトル
                                var nextConstructionNameTitleCell = nextGrid.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).FirstOrDefault(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == nextGrid.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) == double.Parse(nextGrid.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value));
                                var nextColumnTitleCell = AHPDFXMLReaderGridCore.HorizontalCombiningCell(AHPDFXMLReaderGridCore.BottomCellMove(nextConstructionNameTitleCell, nextGrid), nextGrid);

                                nextPage_first_line = nextGrid.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Select(x => AHPDFXMLReaderGridCore.HorizontalCombiningCell(x, nextGrid)).Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == nextGrid.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && x != nextConstructionNameTitleCell && x != nextColumnTitleCell).FirstOrDefault();
                            }

                            // A missing or blank first line gives an empty array, so no groups are
                            // merged, though the right column next to that line is still read
                            // after the loop.
                            var nextPage_first_line_Str_before = (nextPage_first_line != null && !string.IsNullOrEmpty(nextPage_first_line.Value) && !string.IsNullOrWhiteSpace(nextPage_first_line.Value)) ? AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(nextPage_first_line).ToArray() : Enumerable.Empty<IEnumerable<XElement>>().ToArray();

                            for (int i = 0; i < nextPage_first_line_Str_before.Count(); i++)
                            {
                                var nextPage_first_line_Str_data = nextPage_first_line_Str_before[i];

                                // lastLineIndex + i is 0 only for the first continuation group
                                // when the row on this page stopped at its name group; that group
                                // is then read as the quantity line. For example, with one group
                                // on this page, group 0 of the next table gives the sub code or
                                // name and the quantity fields, and its later groups follow the
                                // appendix rules. With three groups here, every continuation group
                                // follows those rules.
                                if (lastLineIndex + i == 0)
                                {
                                    var data_text = nextPage_first_line_Str_data.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < quantityUnit_l);

                                    var quantityTitleText = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, data_text.Select(x => x.Value)));

                                    // The text left of the quantity band becomes subCode when
                                    // IsSubCode accepts it, otherwise subName.
                                    if (IsSubCode(quantityTitleText))
                                    {
                                        subCode = quantityTitleText;
                                    }
                                    else
                                    {
                                        subName = quantityTitleText;
                                    }

                                    // These fields are still empty at this point, because a row
                                    // that stopped at group 0 never reached the group-1 branch
                                    // above.
                                    quantity = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nextPage_first_line_Str_data.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > quantityUnit_l).Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < quantityUnit_r).Select(x => x.Value)));

                                    quantityUnit = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nextPage_first_line_Str_data.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > quantityUnit_r).Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < unitPrice_l).Select(x => x.Value)));

                                    unitPrice = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nextPage_first_line_Str_data.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > unitPrice_l).Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < unitPrice_r).Select(x => x.Value)));

                                    unitPriceUnit = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nextPage_first_line_Str_data.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > unitPrice_r).Select(x => x.Value)));
                                }
                                else
                                {
                                    // Later groups are handled exactly like groups 2 and up above,
                                    // sharing isStart, the sundry fields, the appendix list and
                                    // the three-line counter.
                                    if (!isStart)
                                    {
                                        isStart = (nextPage_first_line_Str_data.Min(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)) < conf.StartConditions_l);
                                    }

                                    var nextPage_first_line_Str = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nextPage_first_line_Str_data.Select(x => x.Value)));

                                    if (!isStart)
                                    {
                                        if (nextPage_first_line_Str.Length >= 3 && nextPage_first_line_Str.Substring(0, 3) == conf.SundryExpenseWord)
                                        {
                                            if (nextPage_first_line_Str.Contains(conf.SundryExpenseTargetWord))
                                            {
                                                sundryExpense = nextPage_first_line_Str;
                                            }
                                            else
                                            {
                                                sundryExpenseCode = nextPage_first_line_Str;
                                            }
                                        }
                                        else
                                        {
                                            var array2DArea = AHPDFXMLReaderCore.SideGrouping(nextPage_first_line_Str_data, 1.5).ToArray();
                                            var top = array2DArea.Count() > 0 ? PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, array2DArea[0].Select(x => x.Value))) : string.Empty;
                                            var bottom = array2DArea.Count() > 1 ? PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, array2DArea[1].Select(x => x.Value))) : string.Empty;

                                            var overTextArea = new StringBuilder();
                                            if (array2DArea.Count() > 2)
                                            {
                                                for (int j = 2; j < array2DArea.Count(); j++)
                                                {
                                                    overTextArea.Append(PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, array2DArea[j].Select(x => x.Value))));
                                                }
                                            }
                                            table_appendices.Add((top, bottom, overTextArea.ToString()));
                                        }
                                    }
                                    else
                                    {
                                        if (nextPage_first_line_Str == conf.DataListIndividualUnitPricesTitleWord)
                                        {
                                            // Here the continue only moves on to the next group;
                                            // lastLineIndex is not read after this loop.
                                            continue;
                                        }

                                        individual_index++;
                                        switch (individual_index)
                                        {
                                            case 1:
                                                individual_cd = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nextPage_first_line_Str_data.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < quantityUnit_l).Select(x => x.Value)));
                                                individual_nm = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nextPage_first_line_Str_data.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > quantityUnit_l).Select(x => x.Value)));
                                                break;
                                            case 2:
                                                individual_kikaku = nextPage_first_line_Str;
                                                break;
                                            case 3:
                                                individual_tanka = nextPage_first_line_Str;
                                                individual_unitPrices.Add((individual_cd, individual_kikaku, individual_tanka, individual_nm));
                                                individual_index = 0;
                                                individual_cd = string.Empty;
                                                individual_kikaku = string.Empty;
                                                individual_tanka = string.Empty;
                                                individual_nm = string.Empty;
                                                break;
                                        }
                                    }
                                }
                            }

                            //続きの行の右列の内容
                            var nextPage_first_line_After = AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(AHPDFXMLReaderGridCore.RightCellMoveSkipBound(nextPage_first_line, nextGrid)).ToArray();

                            //最終行分
                            relatedContents.AddRange(nextPage_first_line_After.Select(x => PrivizoFormating.ReplacePrivizoFormatString(string.Join(string.Empty, x.Select(y => y.Value)))).ToList());

                            //resultDataListsに行追加
                            resultDataLists.Add(new RentarixDobokuDataList(page, dataListsTotalLineNumber, lineIndex, title_keihi_taisyou_cd, title_keiki_str, title_keiki_code, title_keiki_name, level, constructionName, subCode, subName, quantity, quantityUnit, unitPrice, unitPriceUnit, table_appendices, sundryExpenseCode, sundryExpense, individual_unitPrices, relatedContents));
                        }
                        else
                        {
                            // Ordinary rows: groups are taken only when the cell has non-blank
                            // text; otherwise the array is empty and every field below comes out
                            // empty.
                            var nn_s = (!string.IsNullOrEmpty(detail.Value) && !string.IsNullOrWhiteSpace(detail.Value)) ? AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(detail).ToArray() : Enumerable.Empty<IEnumerable<XElement>>().ToArray();

                            var mei = (nn_s.Count() > 0) ? PrivizoFormating.ReplacePrivizoFormatString(string.Join(string.Empty, nn_s[0].Select(x => x.Value))) : string.Empty;
                            string name = mei.Replace(conf.LevelWord, string.Empty);
                            // The level is worked out as in the merging branch: the number of
                            // characters dropped when LevelWord is removed.
                            int level = !string.IsNullOrEmpty(mei) ? mei.Length - name.Length : 0;

                            // Group 1, when present, is the quantity line. Without it an empty
                            // sequence is used, so the sub code or name and all four quantity
                            // fields come out empty.
                            var nn_s2 = (nn_s.Count() > 1) ? nn_s[1] : Enumerable.Empty<XElement>();

                            string meisai_re = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nn_s2.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < quantityUnit_l).Select(x => x.Value)));

                            string price_check_mei_condition_cd = string.Empty;
                            string price_check_mei_condition_nm = string.Empty;

                            // Exactly one of code and name gets the text left of the quantity
                            // band, depending on IsSubCode; when that text is empty both stay
                            // empty.
                            if (IsSubCode(meisai_re))
                            {
                                price_check_mei_condition_cd = meisai_re;
                            }
                            else
                            {
                                price_check_mei_condition_nm = meisai_re;
                            }

                            //数量
                            string quantity = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nn_s2.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > quantityUnit_l).Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < quantityUnit_r).Select(x => x.Value)));

                            //数量単位
                            string quantityUnit = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nn_s2.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > quantityUnit_r).Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < unitPrice_l).Select(x => x.Value)));

                            //単価
                            string unitPrice = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nn_s2.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > unitPrice_l).Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < unitPrice_r).Select(x => x.Value)));

                            //単価の単位
                            string unitPriceUnit = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, nn_s2.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > unitPrice_r).Select(x => x.Value)));

                            // From group 2 on, the same start latch, sundry-expense test,
                            // SideGrouping split and three-line individual price cycle apply as in
                            // the merging branch, with tehuda holding the sundry code.
                            bool startFlag = false;
                            List<(string priceTable, string priceTableConst, string priceTableNote)> tekiyou_rowmei_str = new List<(string priceTable, string priceTableConst, string priceTableNote)>();
                            string tehuda = string.Empty;
                            string sundryExpense = string.Empty;
                            int individual_index = 0;
                            string ind_cd = string.Empty;
                            string kikaku = string.Empty;
                            string tanka = string.Empty;
                            string ind_nm = string.Empty;
                            List<(string individual_cd, string individual_kikaku, string indTanka, string individual_nm)> individual_unitPrices = new List<(string individual_cd, string individual_kikaku, string indTanka, string individual_nm)>();

                            foreach (var NN_S_2 in nn_s.Skip(2))
                            {
                                if (!startFlag)
                                {
                                    startFlag = (NN_S_2.Min(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)) < conf.StartConditions_l);
                                }

                                var nn_s2_top = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, NN_S_2.Select(x => x.Value)));

                                if (!startFlag)
                                {
                                    if (nn_s2_top.Length >= 3 && nn_s2_top.Substring(0, 3) == conf.SundryExpenseWord)
                                    {
                                        if (nn_s2_top.Contains(conf.SundryExpenseTargetWord))
                                        {
                                            sundryExpense = nn_s2_top;
                                        }
                                        else
                                        {
                                            tehuda = nn_s2_top;
                                        }
                                    }
                                    else
                                    {
                                        var array2DArea = AHPDFXMLReaderCore.SideGrouping(NN_S_2, 1.5).ToArray();
                                        var top = array2DArea.Count() > 0 ? PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, array2DArea[0].Select(x => x.Value))) : string.Empty;
                                        var bottom = array2DArea.Count() > 1 ? PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, array2DArea[1].Select(x => x.Value))) : string.Empty;

                                        var overTextArea = new StringBuilder();
                                        if (array2DArea.Count() > 2)
                                        {
                                            for (int i = 2; i < array2DArea.Count(); i++)
                                            {
                                                overTextArea.Append(PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, array2DArea[i].Select(x => x.Value))));
                                            }
                                        }
                                        tekiyou_rowmei_str.Add((top, bottom, overTextArea.ToString()));
                                    }
                                }
                                else
                                {
                                    if (nn_s2_top == conf.DataListIndividualUnitPricesTitleWord)
                                    {
                                        continue;
                                    }

                                    individual_index++;
                                    switch (individual_index)
                                    {
                                        case 1:
                                            ind_cd = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, NN_S_2.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) < quantityUnit_l).Select(x => x.Value)));
                                            ind_nm = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, NN_S_2.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > quantityUnit_l).Select(x => x.Value)));
                                            break;
                                        case 2:
                                            kikaku = nn_s2_top;
                                            break;
                                        case 3:
                                            tanka = nn_s2_top;
                                            individual_unitPrices.Add((ind_cd, kikaku, tanka, ind_nm));
                                            individual_index = 0;
                                            ind_cd = string.Empty;
                                            kikaku = string.Empty;
                                            tanka = string.Empty;
                                            ind_nm = string.Empty;
                                            break;
                                    }
                                }
                            }

                            // nn_3_s is an unmaterialised Select over the right column's groups.
                            // Unlike the merging branch it is not made into a List, because
                            // nothing is appended to it.
                            var nn_3_s = AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(AHPDFXMLReaderGridCore.RightCellMoveSkipBound(detail, gridXElement)).ToArray().Select(x => PrivizoFormating.ReplacePrivizoFormatString(string.Join(string.Empty, x.Select(y => y.Value))));

                            // Each ordinary row yields one record with the table's title fields,
                            // the row's level, name, sub code or name, quantity fields,
                            // appendices, sundry fields, individual prices and right column.
                            resultDataLists.Add(new RentarixDobokuDataList(page, dataListsTotalLineNumber, lineIndex, title_keihi_taisyou_cd, title_keiki_str, title_keiki_code, title_keiki_name, level, name, price_check_mei_condition_cd, price_check_mei_condition_nm,
                                quantity,//数量
                                quantityUnit,//数量単位
                                unitPrice,//単価
                                unitPriceUnit,//単価の単位
                                tekiyou_rowmei_str,
                                tehuda,
                                sundryExpense,
                                individual_unitPrices,
                                nn_3_s));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether the last row of targetGird continues in the following table. The lowest
        /// table on the page looks at the first table of the next page; any other table looks at
        /// the first table below it on the same page. It returns false when a needed table, title
        /// cell, column-title cell or first line is missing.
        /// </summary>
        private bool IsConnectsNextTable(RentarixDobokuReaderConf conf, int page, XElement pageXElement, IEnumerable<XElement> pageXElements, XElement targetGird)
        {
            var pages_after = pageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));

            if (pages_after.Max(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value)) == double.Parse(targetGird.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value))
            {
                // FirstOrDefault together with ?. makes the last page, or a next page with no
                // tables, return false instead of throwing.
                var nextPage = pageXElements.FirstOrDefault(x => AHPDFXMLReaderCore.GetXElementPage(x) > page);
                var nextPageGridXElement = nextPage?.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).FirstOrDefault();

                if (null == nextPageGridXElement)
                {
                    return false;
                }

                var nextPageConstructionNameTitleCell = nextPageGridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).FirstOrDefault(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == nextPageGridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) == double.Parse(nextPageGridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value));

                if (null == nextPageConstructionNameTitleCell)
                {
                    return false;
                }

                var nextPageColumnTitleCell = AHPDFXMLReaderGridCore.HorizontalCombiningCell(AHPDFXMLReaderGridCore.BottomCellMove(nextPageConstructionNameTitleCell, nextPageGridXElement), nextPageGridXElement);

                if (null == nextPageColumnTitleCell)
                {
                    return false;
                }

                // The first line is picked with the same rule ReadDataLists uses: the first merged
                // left-column cell that is neither the title cell nor the column-title cell.
                var nextPage_first_line = nextPageGridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Select(x => AHPDFXMLReaderGridCore.HorizontalCombiningCell(x, nextPageGridXElement)).Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == nextPageGridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && x != nextPageConstructionNameTitleCell && x != nextPageColumnTitleCell).FirstOrDefault();

                if (null == nextPage_first_line)
                {
                    return false;
                }

                //ページ終点にあるテーブルの第一行目が空かどうか（分割できるか）
                if (!string.IsNullOrEmpty(PrivizoFormating.ReplacePrivizoFormatStringEx(nextPage_first_line.Value)) && !string.IsNullOrWhiteSpace(PrivizoFormating.ReplacePrivizoFormatStringEx(nextPage_first_line.Value)))
                {
                    //ページ終点にあるテーブルの第一行目の始点がスタート条件である
                    if (!(nextPage_first_line.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where(x => !string.IsNullOrEmpty(x.Value) && !string.IsNullOrWhiteSpace(x.Value)).Min(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)) > double.Parse(nextPageGridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) + conf.StartNamePositionDistance))
                    {
                        // Not indented: the first line starts a new row of its own, so there is no
                        // continuation.
                        return false;
                    }

                    // Indented more than conf.StartNamePositionDistance: this is the same test
                    // ReadDataLists uses to skip that line when it reads the next table, so the
                    // merged text is not emitted a second time.
                    return true;
                }

                // A blank first line also counts as connected; ReadDataLists then merges no groups
                // but still appends the right column next to that line.
                return true;
            }
            //ページ内で下に続く表があるときはその表の一行目を見る
            else
            {
                // Same checks for the next table on this page: the first table, in document order,
                // whose top lies below targetGird's bottom.
                var nextGrid = pages_after.FirstOrDefault(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) > double.Parse(targetGird.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value));

                if (null == nextGrid)
                {
                    return false;
                }

                var nextConstructionNameTitleCell = nextGrid.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).FirstOrDefault(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == nextGrid.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) == double.Parse(nextGrid.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value));

                if (null == nextConstructionNameTitleCell)
                {
                    return false;
                }

                var nextColumnTitleCell = AHPDFXMLReaderGridCore.HorizontalCombiningCell(AHPDFXMLReaderGridCore.BottomCellMove(nextConstructionNameTitleCell, nextGrid), nextGrid);

                if (null == nextColumnTitleCell)
                {
                    return false;
                }

                var nextGrid_first_line = nextGrid.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Select(x => AHPDFXMLReaderGridCore.HorizontalCombiningCell(x, nextGrid)).Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == nextGrid.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && x != nextConstructionNameTitleCell && x != nextColumnTitleCell).FirstOrDefault();

                if (null == nextGrid_first_line)
                {
                    return false;
                }

                //ページ終点にあるテーブルの第一行目が空かどうか（分割できるか）
                if (!string.IsNullOrEmpty(PrivizoFormating.ReplacePrivizoFormatStringEx(nextGrid_first_line.Value)) && !string.IsNullOrWhiteSpace(PrivizoFormating.ReplacePrivizoFormatStringEx(nextGrid_first_line.Value)))
                {
                    //ページ終点にあるテーブルの第一行目の始点がスタート条件である
                    if (!(nextGrid_first_line.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where(x => !string.IsNullOrEmpty(x.Value) && !string.IsNullOrWhiteSpace(x.Value)).Min(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)) > double.Parse(nextGrid.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) + conf.StartNamePositionDistance))
                    {
                        // Not indented on the same page either: the next table starts with a new
                        // row, so nothing is merged.
                        return false;
                    }

                    // Indented: the line belongs to targetGird's last row and is skipped when its
                    // own table is read.
                    return true;
                }

                // As on the page-end path, a blank first line counts as connected.
                return true;
            }
        }

        /// <summary>
        /// Accepts text of six or more characters that starts with a full-width opening
        /// parenthesis, followed by four characters for which char.IsNumber is true and a
        /// full-width closing parenthesis. For example "（1234）A" passes, while "(1234)A" with ASCII
        /// parentheses and "（123）" fail. char.IsNumber also accepts full-width digits.
        /// </summary>
        private bool IsSubCode(string original)
        {
            //6文字未満は対象外
            if (string.IsNullOrEmpty(original) || original.Length < 6)
            {
                // Null, empty and texts shorter than six characters are rejected before any
                // indexing, so original[5] is always in range below.
                return false;
            }
            //（＋数字4桁＋）である
            if (original[0] == '（' && char.IsNumber(original[1]) && char.IsNumber(original[2]) && char.IsNumber(original[3]) && char.IsNumber(original[4]) && original[5] == '）')
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// PriceTables and DataLists are get-only, and IndividualUnitPrices and
        /// ExpenseKindAggregates have private setters. All four are assigned only in the
        /// constructor, from the lists built there.
        /// </summary>
        internal IEnumerable<RentarixDobokuPriceTableEntity> PriceTables { get; }
        internal IEnumerable<RentarixDobokuIndividualUnitPriceGridEntity> IndividualUnitPrices { get; private set; }
        internal IEnumerable<IxrolinExpenseKindAggregateGridEntity> ExpenseKindAggregates { get; private set; }
        internal IEnumerable<RentarixDobokuDataList> DataLists { get; }
    }
}
