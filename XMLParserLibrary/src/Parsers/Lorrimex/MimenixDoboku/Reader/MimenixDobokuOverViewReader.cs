/*
 * Builds one overview record from overview-page XML by walking its table elements. For each table
 * it finds the cell whose l and t attributes equal the table's own, then reaches the drawing,
 * contract number, days and amount cells through chains of BottomCellMove and RightCellMove calls
 * starting from that cell. The summary and reason texts are gathered by coordinate bounds taken
 * from conf. The two ordering-party lines are filtered from runs of the whole page, not the table,
 * so they come out the same for every table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using Privizo.Common.Format;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader
{
    /// <summary>
    /// 概要ページを解析するReader
    /// </summary>
    internal class MimenixDobokuOverViewReader
    {
        /// <summary>
        /// 概要ドキュメント
        /// </summary>
        private MimenixDobokuOverViewDocumentEntity OverViewDocumentElement { get; set; }

        /// <summary>
        /// 概要ドキュメントの取得
        /// </summary>
        /// <param name="overViewPageXElements">概要ページXML文書</param>
        /// <param name="conf">横浜市設定クラス</param>
        /// <returns>概要ドキュメントクラス</returns>
        internal MimenixDobokuOverViewDocumentEntity GetOverViewDocuments(IEnumerable<XElement> overViewPageXElements, MimenixDobokuReaderConf conf)
        {
            // 渡されたXml文書がnullだったら終わる
            if (overViewPageXElements == null || overViewPageXElements.Count() < 1)
            {
                // Returns null for a null or empty sequence without touching the stored property;
                // Count() enumerates the whole sequence just to test emptiness.
                return null;
            }

            // If the elements hold no table, the loop never runs and the method returns whatever
            // an earlier call on this instance stored, or null on a new instance.
            foreach (var gridXElement in overViewPageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")))
            {
                // The page number comes from the table element itself, so each table's record
                // carries its own page.
                int xElementPageNo = AHPDFXMLReaderCore.GetXElementPage(gridXElement);

                // 工事実施期間セルの取得
                XElement gridXElementPeriodCell = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                                                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)
                                                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)
                                                    .FirstOrDefault();

                // 工事実施期間
                string periodCell = Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(gridXElementPeriodCell));

                // 図面記号
                XElement gridXElementDrawingCell = AHPDFXMLReaderGridCore.BottomCellMove(gridXElementPeriodCell, gridXElement);
                string drawingCicle = Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderGridCore.GetRowOrCellRun(gridXElementDrawingCell));

                // 契約番号
                string contractDrawingCell = Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(gridXElementDrawingCell, gridXElement, 3)));

                // 契約工期
                XElement gridXElementDaysCell = AHPDFXMLReaderGridCore.BottomCellMove(AHPDFXMLReaderGridCore.BottomCellMove(gridXElementDrawingCell, gridXElement), gridXElement);
                // The days cell is reached by two BottomCellMove calls from the drawing cell, and
                // its value is read from the cell RightCellMove returns; the amount below uses one
                // further BottomCellMove before its RightCellMove.
                string days = Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridCore.RightCellMove(gridXElementDaysCell, gridXElement)));

                // 契約金額
                string money = Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridCore.RightCellMove(AHPDFXMLReaderGridCore.BottomCellMove(gridXElementDaysCell, gridXElement), gridXElement)));

                // 工事概要
                string constructionSummaryValue = string.Empty;
                // The left, top and bottom bounds come from conf's summary cell settings, while
                // the right bound is OverViewTable_r, which the reason block below shares.
                IEnumerable<XElement> constructionSummaryValueXElements =
                    AHPDFXMLReaderAbsoluteCore.GetAbsoluteCoordinates(gridXElement, AHPDFXMLReaderCore.AHPDFXMLNamespace("run"),
                                                conf.ConstructionSummaryCell_l, conf.ConstructionSummaryCell_t,
                                                conf.OverViewTable_r, conf.ConstructionSummaryCell_b);
                // Guards against both a null result and a result with no run at or under any
                // element; in either case the summary stays string.Empty.
                if (constructionSummaryValueXElements != null && constructionSummaryValueXElements.Any(n => n.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Any()))
                {
                    StringBuilder strbuilder = new StringBuilder();
                    // Runs are ordered by LineSort and grouped by their parent element, and each
                    // group's run texts are joined in order, giving one string per parent; parents
                    // holding runs "A","B" and "C" yield "AB" and "C".
                    foreach (var list in AHPDFXMLReaderCore.LineSort(constructionSummaryValueXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))).GroupBy(n => n.Parent).Select(g => string.Concat(g.Select(n => n.Value))))
                    {
                        // A newline goes only between pieces, so "AB" and "C" become "AB" +
                        // NewLine + "C" with no leading or trailing newline.
                        string nn = strbuilder.Length == 0 ? list : System.Environment.NewLine + list;
                        strbuilder.Append(nn);
                    }
                    constructionSummaryValue = Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatStringEx(strbuilder.ToString());
                }

                // 工事理由
                string reasonValue = string.Empty;
                IEnumerable<XElement> reasonValueXElements =
                    AHPDFXMLReaderAbsoluteCore.GetAbsoluteCoordinates(gridXElement, AHPDFXMLReaderCore.AHPDFXMLNamespace("run"),
                                                conf.ReasonForConstructionCell_l, conf.ReasonForConstructionCell_t,
                                                conf.OverViewTable_r, conf.ReasonForConstructionCell_b);
                // Uses the same run collection and line-joining steps as the summary, with the
                // reason cell's top, left and bottom bounds from conf.
                if (reasonValueXElements != null && reasonValueXElements.Any(n => n.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Any()))
                {
                    StringBuilder strbuilder = new StringBuilder();
                    foreach (var list in AHPDFXMLReaderCore.LineSort(reasonValueXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))).GroupBy(n => n.Parent).Select(g => string.Concat(g.Select(n => n.Value))))
                    {
                        string nn = strbuilder.Length == 0 ? list : System.Environment.NewLine + list;
                        strbuilder.Append(nn);
                    }
                    reasonValue = Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatStringEx(strbuilder.ToString());
                }

                // 発注元1行目
                IEnumerable<XElement> hatyumoto1Runs = AHPDFXMLReaderCore.LineSort(
                    overViewPageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).
                        Where(n => double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) >= conf.Hatyumoto1_t &&
                              double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) <= conf.Hatyumoto1_b &&
                              double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) <= conf.Hatyumoto1_r));
                string hatyApp1 = Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatStringEx(string.Concat(hatyumoto1Runs.Where(n => double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) ==
                        hatyumoto1Runs.Min(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value))).Select(n => n.Value)));

                // 発注元2行目
                string hatyApp2 = Privizo.Common.Format.PrivizoFormating.ReplacePrivizoFormatStringEx(string.Concat(AHPDFXMLReaderCore.LineSort(overViewPageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))
                                                .Where(n => double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) >= conf.Hatyumoto2_t &&
                                                double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) <= conf.Hatyumoto2_b))
                                                .Where(n => double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) > conf.Hatyumoto1_r)
                                                .Select(n => n.Value))
                                                );

                // Each table replaces the stored record, so when several tables are present the
                // returned record is the one built from the last table enumerated.
                OverViewDocumentElement = new MimenixDobokuOverViewDocumentEntity(xElementPageNo, periodCell, drawingCicle, contractDrawingCell, days, money, constructionSummaryValue, reasonValue, hatyApp1, hatyApp2);
            }

            // The property is read back only here, after the loop ends.
            return OverViewDocumentElement;
        }
    }
}
