/*
 * Reads one design-fee sheet page into a single LorrimexKendoKigyotyoDesignMoneyDocumentEntity.
 * The constructor takes the first table and reads its top-left cell as the headline. It then finds
 * a label cell by its bound-horizontal-num and walks the grid from there with BottomCellMove and
 * RightCellMove, reading the text of each cell it reaches. Everything happens in the constructor,
 * so DesignMoneyDocument stays null when the page, conf or table is missing.
 */
using System.Linq;
using System.Xml.Linq;
using Privizo.Common.Format;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader
{
    internal class LorrimexKendoKigyotyoDesignMoneyDocumentReader
    {
        internal LorrimexKendoKigyotyoDesignMoneyDocumentReader(XElement designMoneyXElement, LorrimexKendoKigyotyoReaderConf conf)
        {
            // Returning here leaves DesignMoneyDocument null, so callers must test it before use.
            if (designMoneyXElement == null || conf == null) return;
            int page = AHPDFXMLReaderCore.GetXElementPage(designMoneyXElement);

            // 書類がある座標を探す：表（図面代金シートのタイトルが入っている表のタグを取る）
            XElement tableXElement = designMoneyXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).FirstOrDefault();
            // Only the first table is read. The headline cell is the one whose t and l attribute
            // strings equal the table's own, compared as text, and First throws if no cell
            // matches.
            if (tableXElement == null)
                return;

            // 図面代金シートのタイトルが入っている表の最初の見出し文字列を取る
            string designMoneyFirstHeadlineString = AHPDFXMLReaderGridCore.GetRowOrCellRun(
                tableXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).First(n =>
                    n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == tableXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value &&
                    n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == tableXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value));

            // 図面代金シートのタイトルが入っている表の枠の列数
            int tableColumnNumber = int.Parse(tableXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("table-column-count")).Value);
            // The label cell is the first cell whose bound-horizontal-num equals the
            // table-column-count. For a count of 8, it is the first cell with bound-horizontal-num
            // 8. The Any check skips cells that lack the attribute, so Value is never read on
            // null. int.Parse throws on non-integer text.
            XElement labelCellXElement = tableXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).First(x =>
                x.Attributes().Any(g => g.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")) &&
                int.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) == tableColumnNumber);

            string designMoneyTotalPriceTopString = AHPDFXMLReaderGridCore.GetRowOrCellRun(labelCellXElement);


            // The price cell is one step down and then one step right of the label cell. Every
            // later cell is reached from it, so changing this step shifts every remaining field.
            XElement priceCellXElement = AHPDFXMLReaderGridCore.RightCellMove(AHPDFXMLReaderGridCore.BottomCellMove(labelCellXElement, tableXElement), tableXElement);
            string designMoneyPriceRightBottomSexString = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(priceCellXElement, r: conf.DesignMoney_r).ReplacePrivizoFormatStringEx();

            // Price and tax come from the same cell and differ only in the conf bounds: price uses
            // an r limit alone, while tax uses both l and r.
            string consumptionTaxLeftSexString = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(priceCellXElement, l: conf.ConsumptionTax_l, r: conf.ConsumptionTax_r).ReplacePrivizoFormatStringEx();

            XElement totalPriceCellXElement = AHPDFXMLReaderGridCore.BottomCellMove(priceCellXElement, tableXElement);
            string allTotalPriceTopString = AHPDFXMLReaderGridCore.GetRowOrCellRun(totalPriceCellXElement);

            XElement designMoneyNumberCellXElement = AHPDFXMLReaderGridCore.BottomCellMove(totalPriceCellXElement, tableXElement);
            string designMoneyNumberCellString = AHPDFXMLReaderGridCore.GetRowOrCellRun(designMoneyNumberCellXElement);

            // The name cell is five RightCellMove steps from the number cell. The two title
            // strings below come from the cells directly under the number cell and the name cell.
            XElement designMoneyNameCellXElement = AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(designMoneyNumberCellXElement, tableXElement, 5);
            string designMoneyNameCellString = AHPDFXMLReaderGridCore.GetRowOrCellRun(designMoneyNameCellXElement);

            string designMoneyTitleCellString = AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridCore.BottomCellMove(designMoneyNumberCellXElement, tableXElement));
            string designMoneyNameTitleCellString = AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridCore.BottomCellMove(designMoneyNameCellXElement, tableXElement));

            this.DesignMoneyDocument = new LorrimexKendoKigyotyoDesignMoneyDocumentEntity(page,
                designMoneyFirstHeadlineString, 
                designMoneyTotalPriceTopString, 
                designMoneyPriceRightBottomSexString,
                consumptionTaxLeftSexString, 
                allTotalPriceTopString,
                designMoneyNumberCellString,
                designMoneyNameCellString,
                designMoneyTitleCellString, 
                designMoneyNameTitleCellString);
        }
        internal LorrimexKendoKigyotyoDesignMoneyDocumentEntity DesignMoneyDocument { get; }
    }
}
