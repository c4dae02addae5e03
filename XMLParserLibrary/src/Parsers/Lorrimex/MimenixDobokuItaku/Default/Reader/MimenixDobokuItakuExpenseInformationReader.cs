/*
 * Reads expense-breakdown label and amount pairs from every table on each page. For each table
 * row, the cell with the smallest left coordinate is taken as the label, and the cell to its right
 * gives the amount. One list gathers the rows of all pages in page order, and the returned entity
 * holds them all.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities;
using Privizo.Common.Format;

/*
 *経費内訳リーダ 
 *
 *このクラスでは神奈川県横浜市版AutoCADプラットフォームから出力する横浜市版PDF内の設計書の情報から
 *XMLを読み取って該当情報を取得するための処理を行うクラスです。
 */
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader
{
    /// <summary>
    /// 経費内訳傾注リーダ
    /// </summary>
    internal class MimenixDobokuItakuExpenseInformationReader
    {
        /// <summary>
        /// 経費内訳リーダ・タスク
        /// </summary>
        private MimenixDobokuITakuExpenseInformationDocumentEntity MimenixDobokuITakuExpenseInformationDocument { get; set; }

        /// <summary>
        /// PDFの設計書データを読み取りデータによりClassの生成処理
        /// </summary>
        internal MimenixDobokuITakuExpenseInformationDocumentEntity GetExpenseInformationDocuments(
            IEnumerable<XElement> expenseInformationPagesXElements,
            MimenixDobokuItakuReaderConf conf)
        {
            //存在しなかったら処理終了
            if (expenseInformationPagesXElements == null || expenseInformationPagesXElements.Count() < 1)
                return null;

            // 経費内訳Listの作成
            // The list is created once, before the page loop, so rows from every page are carried
            // into the result.
            var experisegridlines = new List<ExpenseGridConditionEntity>();

            foreach (XElement page in expenseInformationPagesXElements)
            {
                // InnerPageIndexの取得
                AHPDFXMLReaderCore.GetXElementPage(page);

                var GridTablesXElements = page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));
                //----
                //経費内訳の読み取り
                //----
                foreach (XElement GridTablesXElement in GridTablesXElements)
                {
                    //1グリッド分のRun文字列群の取得
                    var gridLinRuns = GridTablesXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("row"));
                    // Every row of every table is read, including header rows, provided their
                    // leftmost cell has text.
                    foreach (XElement gridLineR in gridLinRuns)
                    {
                        var formattedLineRun = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(gridLineR));
                        var Lcells = gridLineR.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"));
                        // Each row must contain at least one cell, because Min over an empty
                        // sequence throws InvalidOperationException.
                        var minLeft = Lcells.Min(y => double.Parse(y.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value));
                        // If several cells share the smallest left coordinate, the first in
                        // document order is used.
                        var firstLeftLineRun = Lcells.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) == minLeft).FirstOrDefault();
                        var formattedLeftLineRun = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(firstLeftLineRun));
                        // Rows with an empty label are skipped, but a row with a label and an
                        // empty amount is still added.
                        if (!string.IsNullOrEmpty(formattedLeftLineRun))
                        {
                            var lineItemString = formattedLeftLineRun;
                            // RightCellMove from the label cell within the same row supplies the
                            // amount text.
                            var moneyString = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridCore.RightCellMove(firstLeftLineRun, gridLineR)));
                            experisegridlines.Add(new ExpenseGridConditionEntity(lineItemString, moneyString));
                        }
                    }
                }

                // Each page replaces the stored entity with one over the shared list, so the last
                // one holds the rows of all pages read so far.
                MimenixDobokuITakuExpenseInformationDocument = new MimenixDobokuITakuExpenseInformationDocumentEntity(experisegridlines);
            }

            return MimenixDobokuITakuExpenseInformationDocument;
        }
    }
}
