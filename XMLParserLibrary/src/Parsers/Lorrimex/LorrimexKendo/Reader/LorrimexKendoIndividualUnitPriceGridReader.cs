/*
 * Reads individual unit price grids into one entry per row. It scans every table element across
 * the given pages, and the cells that share the table's l value mark the row starts. The other
 * columns are reached by moving right from that cell. Each entry records its page, a running
 * index, its position in the table and nine fields read from eight cells.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader
{
  internal class LorrimexKendoIndividualUnitPriceGridReader
  {
    internal LorrimexKendoIndividualUnitPriceGridDocumentEntity[] GetDocuments(IEnumerable<XElement> pageXElements, LorrimexKendoReaderConf conf)
    {
      // Null or empty input returns null, not an empty array.
      if (pageXElements == null || pageXElements.Count() < 1) { return null; }

      List<LorrimexKendoIndividualUnitPriceGridDocumentEntity> documents = new List<LorrimexKendoIndividualUnitPriceGridDocumentEntity>();

      IEnumerable<XElement> gridXElements = pageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"));

      foreach (XElement gridXElement in gridXElements)
      {
        // Keeps only the cells whose l attribute equals the table's own l value; each one is
        // treated as the first cell of a row.
        IEnumerable<XElement> cells = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(n => n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value);
        int indexCell = 0;
        bool isFirst = true;
        foreach (var cell in cells)
        {
          // The first matching cell of each table is skipped, so it never becomes an entry and
          // never raises indexCell.
          if (isFirst) { isFirst = false; continue; } // 先頭は読み捨て

          // Rows whose first cell reads empty are skipped and take no index.
          if (string.IsNullOrEmpty(AHPDFXMLReaderGridCore.GetRowOrCellRun(cell))) { continue; } // string.Empty なら読み捨て

          indexCell += 1;
          int gridPage = AHPDFXMLReaderCore.GetXElementPage(gridXElement);
          // The running index counts kept rows across all tables in order, starting at 1.
          // indexCell restarts at 0 for each table.
          int index = documents.Count + 1;
          int indexXPath = indexCell;

          string gridNumber = AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatStringEx();
          XElement cellTarget = AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(cell, gridXElement, 1);
          // The cell one step right holds two values. Its runs are split at the cell's b value
          // minus IndividualUnitPriceDistanceY_StandardToCellBottom; this threshold is passed as
          // the last bound for code and as the second bound for meansCode.
          string code = cellTarget.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).GetAbsoluteCoordinatesRun_targetXMLs(null, null, null, double.Parse(cellTarget.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) - conf.IndividualUnitPriceDistanceY_StandardToCellBottom).ReplacePrivizoFormatStringEx();
          string meansCode = cellTarget.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).GetAbsoluteCoordinatesRun_targetXMLs(null, double.Parse(cellTarget.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) - conf.IndividualUnitPriceDistanceY_StandardToCellBottom, null, null).ReplacePrivizoFormatStringEx();
          string summary = AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(cell, gridXElement, 2)).ReplacePrivizoFormatStringEx();
          string internalPrice = AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(cell, gridXElement, 3)).ReplacePrivizoFormatStringEx();
          string cost = AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(cell, gridXElement, 4)).ReplacePrivizoFormatStringEx();
          string quotedPrice = AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(cell, gridXElement, 5)).ReplacePrivizoFormatStringEx();
          string cost_tax1 = AHPDFXMLReaderGridCore.GetRowOrCellRun(AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(cell, gridXElement, 6)).ReplacePrivizoFormatStringEx();
          // The eighth cell is read as a list of area-split strings, not as one string.
          IEnumerable<string> reference = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(cell, gridXElement, 7), 1);

          documents.Add(new LorrimexKendoIndividualUnitPriceGridDocumentEntity(gridPage, index, indexXPath, gridNumber, code, meansCode, summary, internalPrice, cost, quotedPrice, cost_tax1, reference));
        }
      }

      return documents.ToArray();
    }
  }
}
