/*
 * Reads condition-record pages from the PDF-derived XML into two results. The first is the
 * expense-item condition record, found on pages that have a table whose top-left cell holds the
 * expense-items keyword. The second is the per-construction-site record, found on pages that carry
 * the attachment keyword inside a configured rectangle. Each page is tested against the expense
 * test first and the attachment test second. Because each matching page reassigns its property,
 * the last matching page of each kind is the one that survives. Cells are located by comparing
 * their t, l and r attributes with those of the enclosing table, and the code moves between
 * neighbours with RightCellMove and LeftCellMove.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader
{
    /// <summary>
    /// 条件記録項目入力
    /// </summary>
    internal class LorrimexKendoKigyotyoConditionsRecordReader
    {
        /// <summary>
        /// Pages are examined in order, and each one is classified by its table contents or by the
        /// text found at fixed coordinates.
        /// </summary>
        internal LorrimexKendoKigyotyoConditionsRecordReader(IEnumerable<XElement> conditionsRecordXElements, LorrimexKendoKigyotyoReaderConf conf)
        {
            // When there are no pages or no configuration, both properties stay null.
            if (conditionsRecordXElements == null || !conditionsRecordXElements.Any() || conf == null)
            {
                return;
            }

            //表解析
            foreach (var page in conditionsRecordXElements)
            {
                //項目			
                //条件記録
                //	１　経費項目等入力			項目内訳数量１、項目内訳数量２を取得する表示。
                //	２　その他経費項目入力				その他経費項目１、項目内訳数量１、項目内訳数量２を取得する表示。
                //	３　集計入力				
                //	４　数量調書入力				
                //	５　見積単価入力				見積単価入力日付を取得する表示。
                //	６　見積総価値入力				
                //工事箇所別条件記録
                //	工事箇所入力]工事箇所入力帳票
                if (page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"))
                        .Any((x) => x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                            .First((n) =>
                                n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value &&
                                n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                            ).GetRowOrCellRun().ReplacePrivizoFormatStringEx().Contains(conf.ExpensesInformationItemsGridWord))
                        )
                {
                    // The page qualifies because one of its tables has a top-left cell containing
                    // ExpensesInformationItemsGridWord after normalisation. That cell is the one
                    // whose t and l match the table's own t and l.
                    var pageNumber = page.GetXElementPage();
                    // Collects the non-empty text runs on the page that sit outside any table.
                    var texts = page
                    .Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))
                    .Where(x => !string.IsNullOrEmpty(x.Value) && !x.Ancestors(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Any());


                    var grouping = new List<IEnumerable<XElement>>();
                    // The line-break threshold is taken from the vertical size of the first free
                    // text run. TGrouping then fills the grouping list through its ref parameter.
                    var newLineStandardSize = texts.FirstOrDefault().GetNewLineStandardVerticalSize(); //改行判断基準を出しておく
                    AHPDFXMLReaderCore.TGrouping(ref grouping, texts, newLineStandardSize); //X軸座標で安全にグループ化

                    var conditionTitle = string.Empty;
                    var basicMoneyExplanation = string.Empty;
                    var coefficientMoneyExplanation = string.Empty;
                    // Each entry pairs a group title with the label-and-amount pairs read from
                    // that group's rows. The title is empty when the table has no group column.
                    var expensesInformationItems = new List<(string gridTitle, IEnumerable<LorrimexKendoKigyotyoExpensesInformation> expensesInformationItems)>();
                    var otherExpensesInformationItems = new List<LorrimexKendoKigyotyoExpensesInformation>();

                    // Each table is classified by the text of its top-left cell. The branches are
                    // tested in order, so text matching several keywords goes to the first branch
                    // that matches.
                    foreach (var gridXElement in page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")))
                    {

                        // Finds the top-left cell by matching the table's own t and l attributes.
                        var firstCell = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                            .First(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value);
                        var tmpFirstCell = firstCell.GetRowOrCellRun().ReplacePrivizoFormatStringEx();

                        if (tmpFirstCell.Contains(conf.ExpensesInformationItemsGridWord))
                        {
                            //１　経費項目等入力　項目内訳数量１、項目内訳数量２を取得する表示。
                            //該当表ならば表の端へ移動し、条件名を取得
                            var conditionTitleRightCell = firstCell.RightCellMove(gridXElement);

                            //内訳の数値部分しかここでは取得しない
                            var rightCells = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value).ToArray();

                            // A bound-vertical-num attribute on that cell means the column holds
                            // vertically merged group cells, and each group covers that many rows.
                            if (conditionTitleRightCell.Attributes().Any(x => x.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")))
                            {
                                // Collects every merged group cell in that column, top to bottom,
                                // together with its row span.
                                var expensesInformationItemCells =
                                            gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                                            .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == conditionTitleRightCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
                                                                                                                        n.Attributes().Any(x => x.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")))
                                                                                                                        .ToArray();
                                // A running row offset. With spans of 3 and 4, the first group
                                // reads rows 0 to 2, total becomes 3, and the second group reads
                                // rows 3 to 6.
                                var total = 0;
                                foreach (var expensesInformationItemCell in expensesInformationItemCells)
                                {
                                    var cellNum = Int32.Parse(expensesInformationItemCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value);
                                    var toCellNum = total + cellNum;
                                    var items = AddNineExpensesInformationItems(total, toCellNum, rightCells, gridXElement);

                                    // A group is dropped when every one of its rows was skipped
                                    // for an empty label or an empty amount.
                                    if (items.Any() && items.Count() > 0)
                                    {
                                        // The merged cell's text becomes the group title.
                                        expensesInformationItems.Add((expensesInformationItemCell.GetRowOrCellRun(), items));
                                    }
                                    total = toCellNum;
                                }
                            }
                            else
                            {
                                // With no group column, the top-left cell's own span sets how many
                                // rows are read. They form one untitled group starting at row 0.
                                var cellNum = Int32.Parse(firstCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value);
                                expensesInformationItems.Add((string.Empty, AddNineExpensesInformationItems(0, cellNum, rightCells, gridXElement)));
                            }
                        }
                        else if (tmpFirstCell.Contains(conf.OtherExpensesInformationItemsGridWord))
                        {
                            //２　その他経費項目入力　その他経費項目１、項目内訳数量１、項目内訳数量２を取得する表示。
                            //該当表ならば表の端へ移動し、経費科目取得する。
                            foreach (var cell in gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value))
                            {
                                // Only the leftmost-column cells of the other-expenses table are
                                // checked, each against three keywords in order.
                                var tmpKeyword = cell.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                                // The heading cell itself is stored as a pair with the text of its
                                // right neighbour.
                                if (tmpKeyword.Contains(conf.OtherExpensesInformationItemsGridWord))
                                {
                                    var basicMoneyItem = cell.RightCellMove(gridXElement).GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                                    otherExpensesInformationItems.Add(new LorrimexKendoKigyotyoExpensesInformation(tmpKeyword, basicMoneyItem));
                                }
                                else if (tmpKeyword.Contains(conf.OtherExpensesInformationItemsCellTitleWord1))
                                {
                                    // A Word1 row is stored with its right neighbour as the value.
                                    var basicMoneyItem = cell.RightCellMove(gridXElement).GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                                    otherExpensesInformationItems.Add(new LorrimexKendoKigyotyoExpensesInformation(tmpKeyword, basicMoneyItem));

                                    //その下のセルが「項目」表記ならば値を追加
                                    var nextCell1 = cell.RightCellMove(gridXElement);
                                    // That same neighbour is checked again. If it contains Word2,
                                    // it becomes a label whose value is the next cell to its
                                    // right, so one row can yield two pairs.
                                    if (nextCell1 != null)
                                    {
                                        var tmpNextCell1 = nextCell1.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                                        if (tmpNextCell1.Contains(conf.OtherExpensesInformationItemsCellTitleWord2))
                                        {
                                            //次のセルの値を取得
                                            var nextCell2 = nextCell1.RightCellMove(gridXElement).GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                                            otherExpensesInformationItems.Add(new LorrimexKendoKigyotyoExpensesInformation(tmpNextCell1, nextCell2));
                                        }
                                    }
                                }
                            }
                        }
                        else if (tmpFirstCell.Contains(conf.AccumulationInformationItemsGridWord))
                        {
                            //３　集計入力数量を取得する表示。
                            //こちらはＰＤＦの表から作成されたＸＭＬの場合のみ取得する
                        }
                        else if (tmpFirstCell.Contains(conf.QuoteUnitPriceInformationItemsGridWord))
                        {
                            //５　見積単価入力見積単価入力日付を取得する表示。
                            //こちらはＰＤＦの表から作成されたＸＭＬの場合のみ取得する
                        }
                        else if (tmpFirstCell.Contains(conf.QuoteYardstickInformationItemsGridWord))
                        {
                            //６　見積総価値入力
                            //ここが定価、落札の切り替え作業
                            //こちらはＰＤＦの表から作成されたＸＭＬの場合のみ取得する
                        }
                    }

                    // Only the expense groups and the other-expense pairs come from the page. The
                    // title and the two explanation strings are still empty here, and the
                    // remaining collections are passed empty.
                    ConditionsRecord = new LorrimexKendoKigyotyoConditionsRecordEntity(pageNumber, conditionTitle, basicMoneyExplanation, coefficientMoneyExplanation, expensesInformationItems, Enumerable.Empty<LorrimexKendoKigyotyoExpensesInformation>(), string.Empty, otherExpensesInformationItems, Enumerable.Empty<LorrimexKendoKigyotyoExpensesInformation>(), Enumerable.Empty<QuoteUnitPriceInformation>(), Enumerable.Empty<QuoteYardstickInformation>());
                }
                else if (Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, conf.AttachmentPaperWord_l, conf.AttachmentPaperWord_t, conf.AttachmentPaperWord_r, conf.AttachmentPaperWord_b)).Contains(conf.AttachmentPaperWord))
                {
                    // An attachment page is recognised by normalised text, read at the configured
                    // absolute coordinates, that contains AttachmentPaperWord. Only the page's
                    // first table is read.
                    var pageNumber = page.GetXElementPage();
                    var gridXElement = page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).First();
                    // The header row is the set of cells that share the table's top edge.
                    var firstCells = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value); //1行目（タイトル部分を取得しておく）
                    // Each data row is represented by its leftmost cell, and the header row is
                    // excluded.
                    var anyRows = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value != gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);

                    var items = new List<LorrimexKendoKigyotyoExpensesInformationByConstructionSiteEntity>();
                    foreach (var row in anyRows)
                    {
                        // The cursor starts at the row's leftmost cell and moves one cell right
                        // per header cell, so the k-th header lines up with the k-th cell of the
                        // row.
                        var firstCell = row;
                        // A field stays empty when no header contains its configured title.
                        string design = string.Empty, district = string.Empty, site = string.Empty, condition = string.Empty;
                        foreach (var column in firstCells)
                        {
                            var tmpKeyword = column.GetRowOrCellRun().ReplacePrivizoFormatStringEx();

                            if (!string.IsNullOrEmpty(tmpKeyword))
                            {
                                // Header text is matched by containment against the normalised
                                // configuration titles. A header containing several titles fills
                                // only the first field that matches, in the order design,
                                // district, site, condition.
                                if (tmpKeyword.Contains(conf.ExpensesInformationByConstructionSiteGridTitle_DesignTitle.ReplacePrivizoFormatStringEx()))
                                {
                                    design = firstCell.GetRowOrCellRun().ReplacePrivizoFormatStringEx() ?? string.Empty;
                                }
                                else if (tmpKeyword.Contains(conf.ExpensesInformationByConstructionSiteGridTitle_DistrictName.ReplacePrivizoFormatStringEx()))
                                {
                                    district = firstCell.GetRowOrCellRun().ReplacePrivizoFormatStringEx() ?? string.Empty;
                                }
                                else if (tmpKeyword.Contains(conf.ExpensesInformationByConstructionSiteGridTitle_ConstructionSites.ReplacePrivizoFormatStringEx()))
                                {
                                    site = firstCell.GetRowOrCellRun().ReplacePrivizoFormatStringEx() ?? string.Empty;
                                }
                                else if (tmpKeyword.Contains(conf.ExpensesInformationByConstructionSiteGridTitle_Condition.ReplacePrivizoFormatStringEx()))
                                {
                                    condition = firstCell.GetRowOrCellRun().ReplacePrivizoFormatStringEx() ?? string.Empty;
                                }
                            }

                            // The cursor advances even for headers that are empty or unmatched;
                            // otherwise the columns that follow would be read from the wrong
                            // cells.
                            firstCell = firstCell.RightCellMove(gridXElement);
                        }

                        // Each data row adds one entity, whichever fields were found.
                        items.Add(new LorrimexKendoKigyotyoExpensesInformationByConstructionSiteEntity(design, district, site, condition));
                    }

                    // This record is rebuilt from every attachment page, so only the last such
                    // page's rows remain.
                    ConditionsRecordByConstructionSite = new LorrimexKendoKigyotyoConditionsRecordByConstructionSiteEntity(pageNumber, items);
                }
            }
        }
        /// <summary>
        /// 条件記録項目入力
        /// </summary>
        internal LorrimexKendoKigyotyoConditionsRecordEntity ConditionsRecord { get; }
        /// <summary>
        /// 条件記録項目入力
        /// （工事箇所別）
        /// </summary>
        internal LorrimexKendoKigyotyoConditionsRecordByConstructionSiteEntity ConditionsRecordByConstructionSite { get; }

        /// <summary>
        /// Reads the rows from startCellNumber up to, but not including, endCellNumber. The amount
        /// comes from the rightmost-column cell and the label from that cell's left neighbour. For
        /// example, a start of 3 and an end of 7 read rows 3 to 6.
        /// </summary>
        IEnumerable<LorrimexKendoKigyotyoExpensesInformation> AddNineExpensesInformationItems(int startCellNumber, int endCellNumber, XElement[] rightCells, XElement gridXElement)
        {
            var expensesInformationItems = new List<LorrimexKendoKigyotyoExpensesInformation>();

            for (var i = startCellNumber; i < endCellNumber; i++)
            {
                var rightCell = rightCells[i];
                var amount = rightCell.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                // A row with a blank amount is skipped before its label is read.
                if (string.IsNullOrEmpty(amount) || string.IsNullOrWhiteSpace(amount)) continue;

                var basicMoneyItem = rightCell.LeftCellMove(gridXElement).GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                // A row with a blank label is skipped as well, so only complete pairs are
                // returned.
                if (string.IsNullOrEmpty(basicMoneyItem) || string.IsNullOrWhiteSpace(basicMoneyItem)) continue;
                expensesInformationItems.Add(new LorrimexKendoKigyotyoExpensesInformation(basicMoneyItem, amount));
            }

            return expensesInformationItems;
        }
    }
}
