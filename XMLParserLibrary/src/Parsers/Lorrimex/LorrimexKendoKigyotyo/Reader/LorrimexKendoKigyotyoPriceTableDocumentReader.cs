/*
 * Turns a sequence of page elements, each tagged with a style number, into two lists: standard
 * unit price tables and construction-package tables. The constructor walks the pages in order. A
 * page with a table style starts a new table from its title block and grid rows. Any other page is
 * a continuation whose rows go onto the table started most recently. Title reading finds a
 * configured reference word and sorts the other runs by their l, t, r and b coordinates relative
 * to it. Row reading moves right from each first-column cell through a fixed sequence of columns,
 * with every threshold and marker word taken from the conf object.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;
using static XMLParserLibrary.Core.AHPDFXMLReaderCore;
using static XMLParserLibrary.Core.AHPDFXMLReaderGridCore;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader
{
    /// <summary>
    /// All parsing happens in the constructor; afterwards the instance only carries the two result
    /// sequences.
    /// </summary>
    internal class LorrimexKendoKigyotyoPriceTableDocumentReader
    {
        /// <summary>
        /// Pages must arrive in document order, because a continuation page attaches to whichever
        /// table was read last. Example: styles 4, 0, 11, 0 give one standard table holding the
        /// rows of pages one and two, and one package holding the rows of pages three and four.
        /// </summary>
        internal LorrimexKendoKigyotyoPriceTableDocumentReader(IEnumerable<(XElement priceTableDocumentPageXElement, int priceTableStyle)> priceTableDocumentXElements, LorrimexKendoKigyotyoReaderConf conf)
        {
            List<LorrimexKendoKigyotyoPriceTableEntity> priceTables = new List<LorrimexKendoKigyotyoPriceTableEntity>();
            List<LorrimexKendoKigyotyoPriceTableConstructionPackageEntity> priceTableConstructionPackages = new List<LorrimexKendoKigyotyoPriceTableConstructionPackageEntity>();
            // Holds the style of the last table-starting page. It stays null until the first such
            // page and decides which list a continuation page extends.
            int? appendPriceTablesStyle = null;

            foreach (var priceTableDocumentXElement in priceTableDocumentXElements)
            {
                // Styles 4, 5, 7 and 9 share one layout and one reader; style 11 has its own
                // reader below.
                if (new int[] { 4, 5, 7, 9 }.Contains(priceTableDocumentXElement.priceTableStyle))
                {
                    var priceTable = ReadStyleValueInt4Or5Or7Or9(priceTableDocumentXElement.priceTableDocumentPageXElement, conf);
                    priceTables.Add(priceTable);
                    appendPriceTablesStyle = priceTableDocumentXElement.priceTableStyle;
                }
                else if (priceTableDocumentXElement.priceTableStyle == 11)
                {
                    var priceTableConstructionPackage = ReadStyleValueInt11(priceTableDocumentXElement.priceTableDocumentPageXElement, conf);
                    priceTableConstructionPackages.Add(priceTableConstructionPackage);
                    appendPriceTablesStyle = priceTableDocumentXElement.priceTableStyle;
                }
                else if (!appendPriceTablesStyle.HasValue)
                {
                    // A continuation page that comes before any table-starting page has nothing to
                    // extend, so reading stops here with an exception.
                    throw new Exception();
                }
                else if(new int[] { 4, 5, 7, 9 }.Contains(appendPriceTablesStyle ?? 0))
                {
                    // Rows go onto the newest standard table via Last(). Their row numbers start
                    // again at 1, because ReadGrid keeps its counter per call.
                    var additionalPriceTables = ReadAddPriceTableDetails(priceTableDocumentXElement.priceTableDocumentPageXElement, conf);
                    priceTables.Last().GridContents.AddRange(additionalPriceTables);
                }
                else if ((appendPriceTablesStyle ?? 0) == 11)
                {
                   // Same as the standard case, but the rows go onto the newest
                   // construction-package table.
                   var additionalPriceTables = ReadAddPriceTableConstructionPackageDetails(priceTableDocumentXElement.priceTableDocumentPageXElement, conf);
                    priceTableConstructionPackages.Last().GridContents.AddRange(additionalPriceTables);
                }
                else
                {
                    throw new Exception();
                }
            }
            // Each list is filled once here and exposed through the IEnumerable properties at the
            // end of the class.
            this.PriceTables = priceTables;
            this.PriceTableConstructionPackages = priceTableConstructionPackages;
        }

        /// <summary>
        /// Only the first table element on the page is read. Its cells whose l attribute text
        /// equals the table's own l attribute text form the first column. The first of these that
        /// is taller than TitleSignSpace (b minus t) is the title block, and the rest are row
        /// heads. First throws when the page has no table or no such cell.
        /// </summary>
        private LorrimexKendoKigyotyoPriceTableEntity ReadStyleValueInt4Or5Or7Or9(XElement pageXElement, LorrimexKendoKigyotyoReaderConf conf)
        {

            int page = GetXElementPage(pageXElement);
            var gridXElement = pageXElement.Descendants(AHPDFXMLNamespace("table")).First();
            // The l values are compared as attribute strings, not as parsed numbers.
            var gridCells = gridXElement.Descendants(AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLNamespace("l")).Value);
            var titleXElement = gridCells.First(x => double.Parse(x.Attribute(AHPDFXMLNamespace("b")).Value) - double.Parse(x.Attribute(AHPDFXMLNamespace("t")).Value) > conf.TitleSignSpace);
            var title = ReadTitle(page, titleXElement, conf);
            // The title cell is excluded by element identity, so ReadGrid only sees the row-head
            // cells.
            var gridFirstCells = gridCells.Where(x => x != titleXElement);
            var grid = ReadGrid(page, gridXElement, gridFirstCells, conf);

            return new LorrimexKendoKigyotyoPriceTableEntity(title, grid);
        }
        /// <summary>
        /// Follows the same steps as ReadStyleValueInt4Or5Or7Or9 and differs only in the grid
        /// reader used for the rows.
        /// </summary>
        private LorrimexKendoKigyotyoPriceTableConstructionPackageEntity ReadStyleValueInt11(XElement pageXElement, LorrimexKendoKigyotyoReaderConf conf)
        {
            int page = GetXElementPage(pageXElement);
            var gridXElement = pageXElement.Descendants(AHPDFXMLNamespace("table")).First();
            var gridCells = gridXElement.Descendants(AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLNamespace("l")).Value);
            var titleXElement = gridCells.First(x => double.Parse(x.Attribute(AHPDFXMLNamespace("b")).Value) - double.Parse(x.Attribute(AHPDFXMLNamespace("t")).Value) > conf.TitleSignSpace);
            var title = ReadTitle(page, titleXElement, conf);
            var gridFirstCells = gridCells.Where(x => x != titleXElement);
            var grid = ReadConstructionPackageGrid(page, gridXElement, gridFirstCells, conf);

            return new LorrimexKendoKigyotyoPriceTableConstructionPackageEntity(title, grid);
        }

        /// <summary>
        /// Every title field is located relative to one reference run. That run is the first
        /// non-blank run in the first group whose joined, normalized text contains
        /// RelativeReferencePositionWord and whose first run's t exceeds
        /// RelativeReferencePositionWord_t. The title cell's runs are first split into groups by
        /// GetCellXElement_AreaSplit with 2. Groups whose first b is below the reference's t are
        /// ordered by l and flattened to form the row the name and codes come from.
        /// </summary>
        private LorrimexKendoKigyotyoPriceTableTitleEntity ReadTitle(int page, XElement titleXElement, LorrimexKendoKigyotyoReaderConf conf)
        {
            //cell内のグリッドを取得する。
            var titleCells = GetCellXElement_AreaSplit(titleXElement, 2);

            //基準文字列を見つける。
            var relativeReferencePositionXElement = titleCells
                .First(x => (string.Join(string.Empty, x.Select(g => g.Value)).ReplacePrivizoFormatString().Contains(conf.RelativeReferencePositionWord) && double.Parse(x.First().Attribute(AHPDFXMLNamespace("t")).Value) > conf.RelativeReferencePositionWord_t))
                .First(x => !string.IsNullOrEmpty(x.Value) && !string.IsNullOrWhiteSpace(x.Value));
            //タイトル右列目に存在する文字配列を左位置と上記で見つかった文字列の下側より小さいでソート
            var titleRow2Cells = titleCells
                .Where(x=> double.Parse(x.First().Attribute(AHPDFXMLNamespace("b")).Value) < double.Parse(relativeReferencePositionXElement.Attribute(AHPDFXMLNamespace("t")).Value))
                .OrderBy(x=>double.Parse(x.First().Attribute(AHPDFXMLNamespace("l")).Value))
                .SelectMany(x => x);
            
            //2行目かつ左列の文字配列を左から右順に結合
            var nameTextXml = titleRow2Cells.Where(x => double.Parse(x.Attribute(AHPDFXMLNamespace("r")).Value) < double.Parse(relativeReferencePositionXElement.Attribute(AHPDFXMLNamespace("l")).Value));
            // Runs ending left of the reference's l make up the name, with
            // TitleNumberCodeStartWord removed. Runs ending right of it are grouped by
            // SideGrouping(0.8). The first group is the stack-kind text, the last is the number
            // file key, and any groups in between are joined into the code. Groups A, B, C, D
            // yield A, B+C and D. A single group feeds both stack kind and key and leaves the code
            // empty, and no group at all makes First throw.
            var name = string.Join(string.Empty, nameTextXml.Select(x => x.Value)).ReplacePrivizoFormatString().Replace(conf.TitleNumberCodeStartWord,string.Empty);

            var nameAndStackKindTextAndCodeGroups = titleRow2Cells
                .Where(x => double.Parse(x.Attribute(AHPDFXMLNamespace("r")).Value) > double.Parse(relativeReferencePositionXElement.Attribute(AHPDFXMLNamespace("l")).Value))
                .SideGrouping(0.8)
                .ToArray();

            //集計段文字配列
            var stackKindTextArray = string.Join(string.Empty, nameAndStackKindTextAndCodeGroups.First().Select(x=>x.Value)).ReplacePrivizoFormatString();
            //コード配列
            var codeTextArray = string.Join(string.Empty, nameAndStackKindTextAndCodeGroups.Where(x => x != nameAndStackKindTextAndCodeGroups.First() && x != nameAndStackKindTextAndCodeGroups.Last()).SelectMany(x => x).Select(y => y.Value)).ReplacePrivizoFormatString();

            //歩掛り表集計地文字
            var numberFileKeyText = string.Join(string.Empty, nameAndStackKindTextAndCodeGroups.Last().Select(x=> x.Value)).ReplacePrivizoFormatString();
            //($番号の行の上10ポイント, 右側の項目から集計表作者の左の項目まで, ソートされた各文字行)
            var numberFileSummaryAreaXElements = titleCells
                .Where(x => double.Parse(x.First().Attribute(AHPDFXMLNamespace("l")).Value) > double.Parse(relativeReferencePositionXElement.Attribute(AHPDFXMLNamespace("r")).Value) && double.Parse(x.First().Attribute(AHPDFXMLNamespace("t")).Value) > double.Parse(relativeReferencePositionXElement.Attribute(AHPDFXMLNamespace("t")).Value) - 10 && double.Parse(x.First().Attribute(AHPDFXMLNamespace("b")).Value) < double.Parse(relativeReferencePositionXElement.Attribute(AHPDFXMLNamespace("b")).Value) + 10)
                .OrderBy(x => double.Parse(x.First().Attribute(AHPDFXMLNamespace("l")).Value))
                .SelectMany(x => x);
            //歩掛り表番号の配列文字 集計文字もここに入ってくる
            var numberFileKeyTextXElement = numberFileSummaryAreaXElements.First(x => x.Value.ReplacePrivizoFormatString().Contains(conf.RelativeReferencePositionWord2));
            // The search area holds groups that start right of the reference's r, whose first t is
            // greater than the reference's t minus 10 and whose first b is less than the
            // reference's b plus 10. With the reference at t 200 and b 210, that means t over 190
            // and b under 220. The first run there containing RelativeReferencePositionWord2 must
            // exist. Runs ending left of its l are joined into numberFileArray.
            var numberFileArray = string.Join(string.Empty, numberFileSummaryAreaXElements.Where(x =>double.Parse(x.Attribute(AHPDFXMLNamespace("r")).Value) < double.Parse(numberFileKeyTextXElement.Attribute(AHPDFXMLNamespace("l")).Value)).Select(x => x.Value)).ReplacePrivizoFormatString();
            //調査数量開始文字の右側の文字配列
            var surveyBitString = string.Empty;
            // Both survey values stay empty when no run contains SurveyQuantityStartWord.
            var surveyQuantityUnitString = string.Empty;
            // When the start word is found, the runs starting right of its r are joined and
            // normalized, and SeparateNumbersUnit splits that text into the number part and the
            // unit part.
            var surveyQuantityStartWordXElement = numberFileSummaryAreaXElements.FirstOrDefault(x => x.Value.ReplacePrivizoFormatString().Contains(conf.SurveyQuantityStartWord));
            if (surveyQuantityStartWordXElement != null)
            {
                (surveyBitString, surveyQuantityUnitString) = string.Join(string.Empty, numberFileSummaryAreaXElements.Where(x => double.Parse(x.Attribute(AHPDFXMLNamespace("l")).Value) > double.Parse(surveyQuantityStartWordXElement.Attribute(AHPDFXMLNamespace("r")).Value)).Select(x => x.Value)).ReplacePrivizoFormatString().SeparateNumbersUnit();
            }
            //基準文字列より上の行をすべての文字をソート
            var titleOuterFrameGridCells = titleCells
                .Where(x => double.Parse(x.First().Attribute(AHPDFXMLNamespace("t")).Value) > double.Parse(relativeReferencePositionXElement.Attribute(AHPDFXMLNamespace("b")).Value))
                .OrderBy(x => double.Parse(x.First().Attribute(AHPDFXMLNamespace("t")).Value))
                .ToArray();
            //歩掛り表外枠文字配列
            var outerFrameTextArray = string.Join(string.Empty, titleOuterFrameGridCells.SelectMany(x => x).Select(y => y.Value)).ReplacePrivizoFormatString();

            // The outer frame text comes from groups whose first t exceeds the reference's b,
            // joined in t order.
            return new LorrimexKendoKigyotyoPriceTableTitleEntity(page, name, stackKindTextArray, codeTextArray, numberFileKeyText, numberFileArray, surveyBitString,surveyQuantityUnitString, outerFrameTextArray);
        }

        /// <summary>
        /// A first-column cell whose text contains ColumnTitleSignRun is a column-heading row and
        /// yields no entity. Every other cell starts one data row, read by moving right through
        /// fixed columns from that cell.
        /// </summary>
        private List<LorrimexKendoKigyotyoGridContentsEntity> ReadGrid(int page, XElement gridXElement, IEnumerable<XElement> gridFirstCells, LorrimexKendoKigyotyoReaderConf conf)
        {
            List<LorrimexKendoKigyotyoGridContentsEntity> gridContents = new List<LorrimexKendoKigyotyoGridContentsEntity>();

            // Counts only data rows, starting at 1, so heading rows leave no gaps in the
            // numbering.
            int number = 0;
            foreach (var gridFirstCellXElement in gridFirstCells)
            {
                //列名行目判定
                if (!gridFirstCellXElement.Value.ReplacePrivizoFormatStringEx().Contains(conf.ColumnTitleSignRun))
                {
                    //1行目の歩掛り表番号取得
                    number++;
                    //表番号セルを取得
                    var numberCellXElements = GetCellXElement_AreaTGroup(gridFirstCellXElement).ToArray();
                    //表データ文字取得。
                    var dataName = string.Empty;
                    var codeAndParticularsText = string.Empty;
                    // The first run group of the number cell becomes the data name. All later
                    // groups are concatenated in order into the code and particulars text. With no
                    // groups, both stay empty.
                    for (int i = 0; i < numberCellXElements.Count(); i++)
                    {
                        var columsXElements = numberCellXElements[i];
                        if (i == 0)
                        {
                            dataName = string.Join(string.Empty, columsXElements.Select(x => x.Value)).ReplacePrivizoFormatString();
                        }
                        else
                        {
                            codeAndParticularsText += string.Join(string.Empty, columsXElements.Select(x => x.Value)).ReplacePrivizoFormatString();
                        }
                    }

                    // Each RightCellMove starts from the previous cell, so these steps must keep
                    // their order. Reordering them would shift every value into the wrong field.
                    var stockkindRow = RightCellMove(gridFirstCellXElement, gridXElement);

                    var stockkindText = stockkindRow.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                    var surveyConformsToStackKindRow = RightCellMove(stockkindRow, gridXElement);
                    var surveyConformsToStackKindText = surveyConformsToStackKindRow.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                    var annualWorkingTimeCorrectionTargetStatusRow = RightCellMove(surveyConformsToStackKindRow, gridXElement);
                    var annualWorkingTimeCorrectionTargetStatusText = annualWorkingTimeCorrectionTargetStatusRow.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                    var updatingCategoryRow = RightCellMove(annualWorkingTimeCorrectionTargetStatusRow, gridXElement);
                    var updatingCategoryText = updatingCategoryRow.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                    //一覧表行目
                    var summariesCell = RightCellMove(updatingCategoryRow, gridXElement);
                    //見積数種記録
                    var ignoreSummaryCellWordsXElements = summariesCell
                            .DescendantsAndSelf(AHPDFXMLNamespace("run"))
                            .Where(x => !string.IsNullOrEmpty(x.Value) 
                            && conf.IgnoreSummaryCellRelativeReferencePositionWords.Any(y=> x.Value.ReplacePrivizoFormatStringEx().Contains(y)) &&
                            GetRightRun(x,summariesCell) != null &&
                            GetRightRun(x, summariesCell).Value.ReplacePrivizoFormatStringEx().Contains(conf.IgnoreSummaryCellRelativeReferencePositionWord));

                    // The cut point is the smallest l among marker runs. A marker run contains one
                    // of IgnoreSummaryCellRelativeReferencePositionWords and has a right neighbour
                    // containing IgnoreSummaryCellRelativeReferencePositionWord. Without any
                    // marker run the cut point is null and nothing is trimmed.
                    double? ignoreSummaryCellWordsXElements_l = ignoreSummaryCellWordsXElements.Any() ? ignoreSummaryCellWordsXElements.Min(x => double.Parse(x.Attribute(AHPDFXMLNamespace("l")).Value)) : (double?)null;

                    // Each column group of the summaries cell is kept whole unless it holds a
                    // marker run and none of its runs has an r exactly equal to the cut point. In
                    // that case only runs starting left of the cut are kept. Example: cut 300,
                    // group runs at l 250 (r 280), l 300 (marker) and l 320 keep just the first
                    // run.
                    var summariesColumnGroups = GetCellXElement_AreaSplit(summariesCell, 1);
                    var summaryColumnGroup = new List<IEnumerable<XElement>>();
                    foreach (var itemGroup in summariesColumnGroups)
                    {
                        List<XElement> checkItems = new List<XElement>();
                        var isTrimmed = false;
                        if (ignoreSummaryCellWordsXElements_l != null)
                        {
                            if(itemGroup.Any(x=>ignoreSummaryCellWordsXElements.Contains(x)))
                            {
                                if(!itemGroup.Any(x =>double.Parse(x.Attribute(AHPDFXMLNamespace("r")).Value) == ignoreSummaryCellWordsXElements_l))
                                {
                                    checkItems.AddRange(itemGroup.Where(x => double.Parse(x.Attribute(AHPDFXMLNamespace("l")).Value) < ignoreSummaryCellWordsXElements_l));
                                    isTrimmed = true;
                                }
                            }
                        }

                        if (!isTrimmed)
                        {
                            checkItems.AddRange(itemGroup);
                        }
                        // string.Join over XElements joins their XML text, which is never empty
                        // for an element, so a group is dropped only when trimming left it with no
                        // runs.
                        if (!string.IsNullOrEmpty(string.Join(string.Empty, checkItems)))
                        {
                            summaryColumnGroup.Add(checkItems);
                        }
                    }
                    // The cut-off is the summaries cell's b minus TitleNumberAndCodeAreasHeight.
                    // With b 500 and height 12, groups whose first b is over 488 are joined into
                    // one adjustment unit price text, and groups at or below 488 each become one
                    // total value.
                    var summariesCell_b = double.Parse(summariesCell.Attribute(AHPDFXMLNamespace("b")).Value);
                    var mendAdjustmentUnitPriceXElement = summaryColumnGroup.Where(x => double.Parse(x.First().Attribute(AHPDFXMLNamespace("b")).Value) > summariesCell_b - conf.TitleNumberAndCodeAreasHeight);
                    var mendAdjustmentUnitPriceText = mendAdjustmentUnitPriceXElement.Any() == true ? string.Join(string.Empty, mendAdjustmentUnitPriceXElement.SelectMany(x => x.Select(y => y.Value))).ReplacePrivizoFormatString() : string.Empty;
                    var totalValue = summaryColumnGroup.Where(x => double.Parse(x.First().Attribute(AHPDFXMLNamespace("b")).Value) <= summariesCell_b - conf.TitleNumberAndCodeAreasHeight).Select(x => string.Join(string.Empty, x.Select(y => y.Value)).ReplacePrivizoFormatString());

                    // totalValue is still a deferred LINQ query over summaryColumnGroup when it is
                    // handed to the entity.
                    gridContents.Add(new LorrimexKendoKigyotyoGridContentsEntity(page, number, dataName, codeAndParticularsText, stockkindText, surveyConformsToStackKindText, annualWorkingTimeCorrectionTargetStatusText, updatingCategoryText, totalValue, mendAdjustmentUnitPriceText));
                }
            }
            return gridContents;
        }

        /// <summary>
        /// The first column is handled as in ReadGrid: heading rows are skipped and data rows are
        /// numbered from 1 per call. After that, the row has three single-value columns and then
        /// the summaries cell.
        /// </summary>
        private List<LorrimexKendoKigyotyoGridContentsConstructionPackageEntity> ReadConstructionPackageGrid(int page, XElement gridXElement, IEnumerable<XElement> gridFirstCells, LorrimexKendoKigyotyoReaderConf conf)
        {
            List<LorrimexKendoKigyotyoGridContentsConstructionPackageEntity> gridContents = new List<LorrimexKendoKigyotyoGridContentsConstructionPackageEntity>();

            int number = 0;
            foreach (var gridFirstCellXElement in gridFirstCells)
            {
                //列名行目判定
                if (!gridFirstCellXElement.Value.ReplacePrivizoFormatStringEx().Contains(conf.ColumnTitleSignRun))
                {
                    //1行目の歩掛り表番号取得
                    number++;
                    //表番号セルを取得
                    var numberCellXElements= GetCellXElement_AreaTGroup(gridFirstCellXElement).ToArray();
                    //表データ文字取得。
                    var dataName = string.Empty;
                    var codeAndParticularsText = string.Empty;
                    for (int i = 0; i < numberCellXElements.Count(); i++)
                    {
                        var columsXElements = numberCellXElements[i];
                        if (i == 0)
                        {
                            dataName = string.Join(string.Empty, columsXElements.Select(x => x.Value)).ReplacePrivizoFormatString();
                        }
                        else
                        {
                            codeAndParticularsText += string.Join(string.Empty, columsXElements.Select(x => x.Value)).ReplacePrivizoFormatString();
                        }
                    }

                    // As in ReadGrid, each RightCellMove continues from the previous cell, so the
                    // subject code, turnover and delete/new cells must be read in this order.
                    var priceTableSubjectvCode = RightCellMove(gridFirstCellXElement, gridXElement);
                    var priceTableSubjectvCodeText = priceTableSubjectvCode.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                    var turnover = RightCellMove(priceTableSubjectvCode, gridXElement);
                    var turnoverText = turnover.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                    var deleteOrNew = RightCellMove(turnover, gridXElement);
                    var deleteOrNewText = deleteOrNew.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                    //一覧表行目
                    var summariesCell = RightCellMove(deleteOrNew, gridXElement);

                    // Every column group of the summaries cell becomes one total value. No marker
                    // trimming or bottom split applies here.
                    var summaryColumns = GetCellXElement_AreaSplit(summariesCell, 1);

                    var totalValue = summaryColumns.Select(x => string.Join(string.Empty, x.Select(y => y.Value)).ReplacePrivizoFormatString());

                    gridContents.Add(new LorrimexKendoKigyotyoGridContentsConstructionPackageEntity(page, number, dataName, codeAndParticularsText, priceTableSubjectvCodeText, turnoverText, deleteOrNewText, totalValue));
                }
            }
            return gridContents;
        }

        /// <summary>
        /// A continuation page has no title block, so every first-column cell goes to ReadGrid.
        /// Heading rows are still skipped there by ColumnTitleSignRun.
        /// </summary>
        private IEnumerable<LorrimexKendoKigyotyoGridContentsEntity> ReadAddPriceTableDetails(XElement pageXElement, LorrimexKendoKigyotyoReaderConf conf)
        {
            int page = GetXElementPage(pageXElement);
            var gridXElement = pageXElement.Descendants(AHPDFXMLNamespace("table")).First();
            var gridCells = gridXElement.Descendants(AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLNamespace("l")).Value);
            var gridFirstCells = gridCells;

            return ReadGrid(page, gridXElement, gridFirstCells, conf);
        }
        /// <summary>
        /// Construction-package counterpart of ReadAddPriceTableDetails: the first-column cells of
        /// the page's first table all go to ReadConstructionPackageGrid.
        /// </summary>
        private IEnumerable<LorrimexKendoKigyotyoGridContentsConstructionPackageEntity> ReadAddPriceTableConstructionPackageDetails(XElement pageXElement, LorrimexKendoKigyotyoReaderConf conf)
        {
            int page = GetXElementPage(pageXElement);
            var gridXElement = pageXElement.Descendants(AHPDFXMLNamespace("table")).First();
            var gridCells = gridXElement.Descendants(AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLNamespace("l")).Value);
            var gridFirstCells = gridCells;

            return ReadConstructionPackageGrid(page, gridXElement, gridFirstCells, conf);
        }
        /// <summary>
        /// The standard tables in page order; continuation rows are already merged into their
        /// GridContents.
        /// </summary>
        internal IEnumerable<LorrimexKendoKigyotyoPriceTableEntity> PriceTables { get;}
        /// <summary>
        /// The construction-package tables in page order, with continuation rows merged the same
        /// way.
        /// </summary>
        internal IEnumerable<LorrimexKendoKigyotyoPriceTableConstructionPackageEntity> PriceTableConstructionPackages { get; private set; }
    }
}
