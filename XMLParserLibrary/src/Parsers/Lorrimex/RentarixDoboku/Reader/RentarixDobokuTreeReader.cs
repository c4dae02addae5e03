/*
 * Turns the itemized-tree pages into one record per row of the first table on each page. A first
 * pass looks at every table on every page and gathers the name-column cells below the header band.
 * A LevelInformation is built from them, so each row's level is judged against all rows of the
 * document. A second pass walks each page, reads page-wide values from text outside tables, then
 * steps rightwards from each name cell to pick up the other columns. The records are exposed
 * through TreeDocuments once the constructor finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Privizo.Common.Format;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.RentarixDoboku.Reader
{
    class RentarixDobokuTreeReader
    {
        internal RentarixDobokuTreeReader(IEnumerable<XElement> treePages, RentarixDobokuReaderConf conf)
        {
            // With null or empty pages or no configuration the constructor returns at once and
            // TreeDocuments stays null, so callers must check for null rather than for an empty
            // list.
            if (treePages == null || !treePages.Any() || conf == null)
            {
                return;
            }

            var result = new List<RentarixDobokuTreeDocumentEntity>();

            // Keeps cells whose l attribute equals the table's own l, compared as text, and whose
            // t is at least the table's t plus ConstructionNameColumnTitleHeight. For a table at
            // t=100 with a header height of 20, cells from t=120 down are kept. Each cell first
            // passes through HorizontalCombiningCell with its table.
            var levelInformation = new LevelInformation(treePages.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"))
                .SelectMany(x => x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Select(y => AHPDFXMLReaderGridCore.HorizontalCombiningCell(y, x))
                    .Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        && double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)
                            >= double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.ConstructionNameColumnTitleHeight)),
                            0.01);

            var serialNumber = 0;
            foreach (var page in treePages)
            {
                // This is a lazy query that is enumerated twice below. Only non-empty runs outside
                // any table count as page-wide text.
                var runNotContainsTableElements = page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))
                    .Where(x => !string.IsNullOrEmpty(x.Value) && !x.Ancestors(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Any());
                var textNotContainsTable = string.Join(string.Empty, runNotContainsTableElements.Where(x => !string.IsNullOrEmpty(x.Value) && !string.IsNullOrWhiteSpace(x.Value)).Select(x => x.Value));

                // Regex.Match gives an empty Value when nothing matches, so no outside runs and no
                // match both yield an empty string. The value is stamped on every row of this
                // page.
                var keihitaisyouryouikiWord = runNotContainsTableElements.Any() ? 
                    Regex.Match(textNotContainsTable, conf.KeihitaisyouryouikiWordRegexPattern).Value
                    : string.Empty;
                var isSekoukasyobetu = textNotContainsTable.Contains(conf.SekoukasyobetuWord);

                // Only the page's first table is read, and First throws if the page holds no
                // table.
                var gridXElement = page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).First();
                var pageNumber = AHPDFXMLReaderCore.GetXElementPage(gridXElement);
                // This is the same filter as the level pass, so every row found here was also seen
                // by LevelInformation.
                var pageRows = gridXElement
                    .Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"))
                    .Select(x => AHPDFXMLReaderGridCore.HorizontalCombiningCell(x, gridXElement))
                    .Where(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value
                        && double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)
                        >= double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.ConstructionNameColumnTitleHeight)
                    .ToList();

                var pageLineNumber = 0;
                foreach (var item in pageRows)
                {
                    ++pageLineNumber;
                    ++serialNumber;
                    var currentPageLineNumber = pageLineNumber;
                    var level = levelInformation.GetLevel(item);
                    var name = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(item));
                    // Each column is found from the previous cell, so the steps must keep this
                    // order: name, standard name via the bound-skipping move, then unit, quantity,
                    // unit price, price and changed price. A column added to the layout shifts
                    // every later value.
                    var notableStandardName = AHPDFXMLReaderGridCore.RightCellMoveSkipBound(item, gridXElement);
                    var standardName = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(notableStandardName));
                    var quantityUnitCell = AHPDFXMLReaderGridCore.RightCellMove(notableStandardName, gridXElement);
                    var quantityUnit = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(quantityUnitCell));
                    var quantityCell = AHPDFXMLReaderGridCore.RightCellMove(quantityUnitCell, gridXElement);
                    var quantity = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(quantityCell));
                    var unitPriceCell = AHPDFXMLReaderGridCore.RightCellMove(quantityCell, gridXElement);
                    var unitPrice = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(unitPriceCell));
                    var priceCell = AHPDFXMLReaderGridCore.RightCellMove(unitPriceCell, gridXElement);
                    var price = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(priceCell));
                    var priceQuantityChangedCell = AHPDFXMLReaderGridCore.RightCellMove(priceCell, gridXElement);
                    var priceQuantityChanged = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(priceQuantityChangedCell));
                    // Everything right of the changed-price cell is grouped by
                    // GetCellXElement_AreaTGroup, and each group's texts are joined into one
                    // remark. The Select is deferred, so it runs again each time Summaries is
                    // enumerated.
                    var summaries = AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(AHPDFXMLReaderGridCore.RightCellMove(priceQuantityChangedCell, gridXElement))
                        .Select(x => PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join(string.Empty, x.Select(y => y.Value))));

                    result.Add(new RentarixDobokuTreeDocumentEntity(pageNumber, serialNumber, currentPageLineNumber, level
                        , name, standardName, quantityUnit, quantity, unitPrice, price, priceQuantityChanged, summaries, keihitaisyouryouikiWord, isSekoukasyobetu));
                }
            }

            TreeDocuments = result;
        }

        internal IEnumerable<RentarixDobokuTreeDocumentEntity> TreeDocuments { get; }
    }
}
