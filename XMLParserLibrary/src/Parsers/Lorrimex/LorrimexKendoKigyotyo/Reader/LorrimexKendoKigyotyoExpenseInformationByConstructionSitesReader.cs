/*
 * Turns the per-construction-site expense table into a list of row entities, each holding a
 * first-column value, an ID and a construction name. The first table's top row supplies the
 * headers, and its top-left cell is the origin. Cells on the table's left edge below that row
 * start the data rows. Each row is walked right one cell per header, and the header text, matched
 * against the conf title words, decides which value the reached cell supplies.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privizo.Common.Format;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;


namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader
{
    internal class LorrimexKendoKigyotyoExpenseInformationByConstructionSitesReader
    {
        internal LorrimexKendoKigyotyoExpenseInformationByConstructionSitesReader(
            XElement expenseInformationByConstructionSitePage, 
            LorrimexKendoKigyotyoReaderConf conf)
        {
            // 引数が Null の場合処理を抜ける
            if (expenseInformationByConstructionSitePage == null || conf == null)
                return;

            // ページ数
            int page = AHPDFXMLReaderCore.GetXElementPage(expenseInformationByConstructionSitePage);

            // 書類がある座標を探す：表
            XElement gridXElement = expenseInformationByConstructionSitePage.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).FirstOrDefault();
            // A missing table leaves ExpenseInformationByConstructionSites null. The cell queries
            // below are deferred, so they are evaluated again each time they are enumerated.
            if (gridXElement == null)
                return;

            // ======================================================================================
            // セルとして認識した全ての XElement を取る（表の最上段の XElement の取得）
            IEnumerable<XElement> allCellXElements = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);

            // 書類がある座標から起点の XElement 座標を探す
            XElement srcPointXElement = allCellXElements.First(n =>
                n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value);

            // 左端ライン上の XElement を取る（起点となる座標より下にの XElement に限定する）
            IEnumerable<XElement> leftOutsidXElements = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
                            n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value != gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);
            // ======================================================================================

            List<LorrimexKendoKigyotyoExpenseInformationByConstructionSiteEntity> expenseInformationByConstructionSiteEntityList =
                new List<LorrimexKendoKigyotyoExpenseInformationByConstructionSiteEntity>();

            foreach (XElement leftOutsidXElement in leftOutsidXElements)
            {
                // xElementTour advances one RightCellMove per header cell, including empty
                // headers, so the nth header pairs with the cell n steps right of the row start.
                // Skipping a move would shift every later value into the wrong column.
                XElement xElementTour = leftOutsidXElement;

                // タイトルと値の初期化
                string srcPointXElementValue = string.Empty;
                string idValue = string.Empty;
                string constructiomNameValue = string.Empty;

                // 見出し部分情報（AHPDFXMLReaderGridCore.GetRowOrCellRun メソッド参照）を取得し、対応する値を取る
                foreach (XElement cellXElement in allCellXElements)
                {
                    string runValuePstr = AHPDFXMLReaderGridCore.GetRowOrCellRun(cellXElement).ReplacePrivizoFormatStringEx();

                    // The origin header is matched by identity, not by text, so the row's leftmost
                    // cell always becomes the first value whatever that header says.
                    if (cellXElement == srcPointXElement)
                        srcPointXElementValue = AHPDFXMLReaderGridCore.GetRowOrCellRun(xElementTour).ReplacePrivizoFormatStringEx();
                    else if (string.IsNullOrEmpty(runValuePstr) == false)
                    {
                        // The ID word is tested before the construction-name word, so a header
                        // containing both feeds idValue. If several headers match, the rightmost
                        // one wins because later assignments overwrite earlier ones.
                        if (runValuePstr.Contains(conf.IDTitleWord)) 
                            idValue = AHPDFXMLReaderGridCore.GetRowOrCellRun(xElementTour).ReplacePrivizoFormatStringEx();
                        else if (runValuePstr.Contains(conf.ConstructionNameTitleWord)) 
                            constructiomNameValue = AHPDFXMLReaderGridCore.GetRowOrCellRun(xElementTour).ReplacePrivizoFormatStringEx();
                    }

                    // 右側の座標に移動してループを継続する
                    xElementTour = AHPDFXMLReaderGridCore.RightCellMove(xElementTour, gridXElement);
                }

                // One entity is added per left-edge row even when no header matched; in that case
                // its values stay as empty strings.
                expenseInformationByConstructionSiteEntityList
                    .Add(new LorrimexKendoKigyotyoExpenseInformationByConstructionSiteEntity(srcPointXElementValue, idValue, constructiomNameValue));
            }

            // A table with no rows below the header still yields a document, holding the page
            // number and an empty list.
            this.ExpenseInformationByConstructionSites = new LorrimexKendoKigyotyoExpenseInformationByConstructionSiteDocumentEntity(page, expenseInformationByConstructionSiteEntityList);
        }
        internal LorrimexKendoKigyotyoExpenseInformationByConstructionSiteDocumentEntity ExpenseInformationByConstructionSites { get; private set; } = null;
    }
}
