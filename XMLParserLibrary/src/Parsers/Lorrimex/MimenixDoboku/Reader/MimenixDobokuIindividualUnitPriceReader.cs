/*
 * Reads the individual unit price pages into one entity per data row. The layout matches the
 * per-site detail grids: the cells on each table's top edge are headings, the left-edge cells
 * below them start the rows, and each row is walked rightwards in step with the headings. The
 * code, unit, year, month, unit price and remarks headings must equal their configured text after
 * normalisation, while the name heading only has to contain it. Rows from every table on every
 * page are gathered into one array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

using Privizo.Common.Format;
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader
{
    /// <summary>
    /// (内訳書は)(工事発注時不要:個別単価表)
    /// 土木局では、設計単価表(特記仕様書の別紙として、内訳書の対象に含めていいる)、個別単価表(工事発注時不要：人件費・運転経費等(機械経費)の内訳書に含まれるがシートに不足)が内訳書に含まれる
    /// </summary>
    internal class MimenixDobokuIindividualUnitPriceReader
    {
        internal MimenixDobokuIndividualUnitPriceGridDocumentEntity[] GetIndividualUnitPriceGridDocuments(IEnumerable<XElement> individualUnitPriceGridPageXElements, MimenixDobokuReaderConf conf)
        {
            // Null or empty input gives null, while input with no tables gives an empty array.
            if (individualUnitPriceGridPageXElements == null || individualUnitPriceGridPageXElements.Count() < 1) { return null; }
            var documents = new List<MimenixDobokuIndividualUnitPriceGridDocumentEntity>();
            var tables = individualUnitPriceGridPageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));
            foreach (var gridXElement in tables)
            {
                var rowCells = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);

                var columnsCells = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                    && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value != gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);

                // z counts the data rows from 1 and restarts for each table.
                int z = 0;
                int page = AHPDFXMLReaderCore.GetXElementPage(gridXElement);
                foreach (var columnsCell in columnsCells)
                {
                    var r = columnsCell;

                    var code = string.Empty;//コード
                    var innerName = string.Empty;//名称
                    var unit = string.Empty;//単位
                    var year = string.Empty;//年
                    var month = string.Empty;//月
                    var unitPrice = string.Empty;//単価
                    var remarks = Enumerable.Empty<string>();//備考
                    z++;
                    // The id counts the rows across all tables in order, starting at 1.
                    int id = documents.Count + 1;
                    // i keeps the row number within its table and is passed along with the
                    // running id.
                    int i = z;
                    foreach (var rowCell in rowCells)
                    {
                        var replaceRun = rowCell.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                        if (!string.IsNullOrEmpty(replaceRun))
                        {
                            var currentValue = r.GetRowOrCellRun().ReplacePrivizoFormatStringEx() ?? string.Empty;
                            if (replaceRun == conf.IndividualUnitPriceGridTitle_Code.ReplacePrivizoFormatStringEx())
                            {
                                code = currentValue;
                            }
                            else if (replaceRun.Contains(conf.IndividualUnitPriceGridTitle_InnerName.ReplacePrivizoFormatStringEx()))
                            {
                                innerName = currentValue;
                            }
                            else if (replaceRun == conf.IndividualUnitPriceGridTitle_Unit.ReplacePrivizoFormatStringEx())
                            {
                                unit = currentValue;
                            }
                            else if (replaceRun == conf.IndividualUnitPriceGridTitle_Year.ReplacePrivizoFormatStringEx())
                            {
                                year = currentValue;
                            }
                            else if (replaceRun == conf.IndividualUnitPriceGridTitle_Month.ReplacePrivizoFormatStringEx())
                            {
                                month = currentValue;
                            }
                            else if (replaceRun == conf.IndividualUnitPriceGridTitle_UnitPrice.ReplacePrivizoFormatStringEx())
                            {
                                unitPrice = currentValue;
                            }
                            else if (replaceRun == conf.IndividualUnitPriceGridTitle_Remarks.ReplacePrivizoFormatStringEx())
                            {
                                // Remarks come from GetCellRun_AreaSplit on the current cell,
                                // which gives a sequence of strings rather than one text. Without
                                // a remarks heading the value stays an empty sequence.
                                remarks = r.GetCellRun_AreaSplit(1);
                            }
                        }
                        // The cursor moves right after every heading, empty ones included, so each
                        // heading stays matched to the cell in its own position.
                        r = r.RightCellMove(gridXElement);
                    }
                    // The sixth constructor argument is always an empty string here.
                    documents.Add(new MimenixDobokuIndividualUnitPriceGridDocumentEntity(page, id, i, code, innerName, string.Empty, unit, year, month, unitPrice, remarks));
                }
            }
            return documents.ToArray();
        }
    }
}
