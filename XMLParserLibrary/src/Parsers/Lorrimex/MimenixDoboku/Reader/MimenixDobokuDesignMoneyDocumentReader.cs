/*
 * Reads the design-money pages into one entity that holds the design amount, the construction
 * price, the consumption tax and a list of condition rows. A row holding one of three configured
 * keywords supplies that value. Any other row is a condition: its leftmost cell is the label and
 * the next cell to the right is the value. Each page builds a fresh entity that replaces the
 * previous one, so the returned entity holds what the final page gave.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;

using Privizo.Common.Format;
namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Reader
{
    internal class MimenixDobokuDesignMoneyDocumentReader
    {
        /// <summary>
        ///          （様式第2号）設計図書に定めた内容以外で条件付になっている事項
        /// </summary>
        /// <param name="designMoneyPageXElements"></param>
        /// <param name="conf"></param>
        /// <returns></returns>
        public MimenixDobokuDesignMoneyDocumentEntity GetDesignMoneyDocuments(IEnumerable<XElement> designMoneyPageXElements, MimenixDobokuReaderConf conf)
        {
            // Null or empty input returns null instead of an entity.
            if (designMoneyPageXElements == null || designMoneyPageXElements.Count() < 1) { return null; }
            var results = new MimenixDobokuDesignMoneyDocumentEntity(default(int), default(string), default(string), default(string), default(IEnumerable<ExpenseGridConditionEntity>));
            foreach (var designMoneyPageXElement in designMoneyPageXElements)
            {
                // Values start empty on each page, so a keyword that a page lacks yields an empty
                // string for that page.
                var designMoney = string.Empty;
                var constructionPrice = string.Empty;
                var consumptionTax = string.Empty;
                var expenseGridConditionEntities = new List<ExpenseGridConditionEntity>();
                var page = AHPDFXMLReaderCore.GetXElementPage(designMoneyPageXElement);
                foreach (var gridXElement in designMoneyPageXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")))
                {
                    foreach (var rowXElement in gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("row")))
                    {
                        // The row text is normalised once and tested against the keywords in this
                        // order, so a row holding both the design-money word and another keyword
                        // is taken as design money.
                        var replaceRun = rowXElement.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                        if (replaceRun.Contains(conf.DesignMoneyWord))
                        {
                            designMoney = replaceRun.ExtractOnlyTheNumbers();
                        }
                        else if (replaceRun.Contains(conf.ConstructionPriceWord))
                        {
                            constructionPrice = replaceRun.ExtractOnlyTheNumbers();
                        }
                        else if (replaceRun.Contains(conf.ConsumptionTaxWord))
                        {
                            consumptionTax = replaceRun.ExtractOnlyTheNumbers();
                        }
                        else
                        {
                            var cells = rowXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"));
                            // The leftmost cell is found by parsing each cell's l attribute as a
                            // double and taking the minimum. The row needs at least one cell and
                            // every l must parse, otherwise Min or Parse throws.
                            var firstCell_l = cells.Min(y => double.Parse(y.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value));
                            var cell = cells.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) == firstCell_l)
                                .FirstOrDefault();
                            var cellRun = cell.GetRowOrCellRun().ReplacePrivizoFormatStringEx();
                            if (!string.IsNullOrEmpty(cellRun))
                            {
                                var condition = cellRun;
                                // The value is the text of the cell that RightCellMove returns for
                                // this row, paired with the label. Rows with an empty label add
                                // nothing.
                                var element = cell.RightCellMove(rowXElement)
                                .GetRowOrCellRun()
                                .ReplacePrivizoFormatStringEx();
                                expenseGridConditionEntities.Add(new ExpenseGridConditionEntity(condition, element));
                            }
                        }
                    }
                }

                results = new MimenixDobokuDesignMoneyDocumentEntity(page, designMoney, constructionPrice, consumptionTax, expenseGridConditionEntities);
            }
            return results;
        }


    }
}
