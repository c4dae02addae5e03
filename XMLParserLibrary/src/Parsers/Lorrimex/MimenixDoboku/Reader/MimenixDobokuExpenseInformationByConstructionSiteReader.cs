/*
 * Reads the per-site expense pages. Tables whose headings match the configured sign runs are read
 * as grids of site details, and every other table supplies the overall construction-site text. In
 * a detail grid, the cells on the table's top edge are the headings and the cells on its left edge
 * below the top start the data rows. Each row is walked rightwards in step with the headings, so
 * the k-th heading names the k-th cell of that row.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

using Privizo.Common.Format;
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader
{
    internal class MimenixDobokuExpenseInformationByConstructionSiteReader
    {
        public MimenixDobokuExpenseInformationByConstructionSiteEntity GetExpenseInformationByConstructionSite(IEnumerable<XElement> expenseInformationByConstructionSiteXElements, MimenixDobokuReaderConf conf)
        {
            // Null or empty input gives null; otherwise an entity is always returned, even when no
            // table matched.
            if (expenseInformationByConstructionSiteXElements == null || expenseInformationByConstructionSiteXElements.Count() < 1) { return null; }
            var constructionSite = string.Empty;
            var expenseInformationByConstructionSiteDetails = new List<ExpenseInformationByConstructionSiteDetailEntity>();
            // Descendants over the page sequence flattens the tables of all pages into one stream,
            // in document order.
            foreach (var gridXElement in expenseInformationByConstructionSiteXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")))
            {
                if (gridXElement.IsExistTableColumns(conf.ExpenseInformationByConstructionSitePagesSignRuns))
                {
                    // Headings are the cells whose t attribute text equals the table's own t,
                    // which puts them on the top edge. The comparison is on the attribute strings,
                    // not on parsed numbers.
                    var rowCells = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                        .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);

                    // Row starts share the table's l but not its t, which leaves out the top-left
                    // heading cell.
                    var columnsCells = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                        .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value != gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);

                    // z numbers the data rows from 1 and restarts at 1 for each table, so ids
                    // repeat across tables.
                    int z = 0;
                    int page = AHPDFXMLReaderCore.GetXElementPage(gridXElement);
                    foreach (var columnsCell in columnsCells)
                    {
                        var r = columnsCell;
                        var name = string.Empty;
                        var location = string.Empty;
                        var isParent = string.Empty;
                        var constructionSite_ = string.Empty;
                        var onSiteEnvironmentImprovementCosts = string.Empty;
                        z++;
                        int id = z;
                        int i = 0;
                        foreach (var rowCell in rowCells)
                        {
                            var replaceRun = rowCell.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                            if (!string.IsNullOrEmpty(replaceRun))
                            {
                                // A cell's text is read only under a non-empty heading, and null
                                // text becomes an empty string. Headings are matched by Contains
                                // in this order, so a heading that contains two configured words
                                // takes the first match, except that a heading containing the
                                // construction-site or cost word is never read as location.
                                var currentValue = r.GetRowOrCellRun().ReplacePrivizoFormatStringEx() ?? string.Empty;
                                //工事場所
                                if (replaceRun.Contains(conf.ExpenseInformation_Location.ReplacePrivizoFormatStringEx())
                                    && !replaceRun.Contains(conf.ExpenseInformation_ConstructionSite.ReplacePrivizoFormatStringEx())
                                    && !replaceRun.Contains(conf.ExpenseInformation_OnSiteEnvironmentImprovementCosts.ReplacePrivizoFormatStringEx()))
                                {
                                    location = currentValue;
                                }
                                //工事名
                                else if (replaceRun.Contains(conf.ExpenseInformation_Name.ReplacePrivizoFormatStringEx()))
                                {
                                    name = currentValue;
                                }
                                //親工事か否か
                                else if (replaceRun.Contains(conf.ExpenseInformation_IsParent.ReplacePrivizoFormatStringEx()))
                                {
                                    isParent = currentValue;
                                }
                                //工事場所欄
                                else if (replaceRun.Contains(conf.ExpenseInformation_ConstructionSite.ReplacePrivizoFormatStringEx()))
                                {
                                    constructionSite_ = currentValue;
                                }
                                //通信費等工事場所別計上計算
                                else if (replaceRun.Contains(conf.ExpenseInformation_OnSiteEnvironmentImprovementCosts.ReplacePrivizoFormatStringEx()))
                                {
                                    onSiteEnvironmentImprovementCosts = currentValue;
                                }
                            }
                            // The cursor moves right after every heading, empty or not, which
                            // keeps headings and cells aligned. For example, with an empty first
                            // heading, a second that contains the name word and a third that
                            // contains the location word, the row's second and third cells become
                            // name and location.
                            r = r.RightCellMove(gridXElement);
                            i++;
                        }
                        expenseInformationByConstructionSiteDetails.Add(new ExpenseInformationByConstructionSiteDetailEntity(page, id, location, name, isParent, constructionSite_, onSiteEnvironmentImprovementCosts));
                    }
                }
                else
                {
                    var cell = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                        .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        && n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value != gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value).FirstOrDefault();
                    if (cell != null)
                    {
                        var randRun = cell.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                        // Each non-detail table overwrites constructionSite, so the last such
                        // table in document order wins. A table without a matching cell keeps the
                        // earlier value.
                        constructionSite = randRun;
                    }
                }
            }

            return new MimenixDobokuExpenseInformationByConstructionSiteEntity(constructionSite, expenseInformationByConstructionSiteDetails);
        }
    }
}
