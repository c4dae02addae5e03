/*
 * Exposes the XML reader helpers as extension methods on XElement, string and XElement sequences,
 * so callers can chain calls such as cell.RightCellMove(table).GetRowOrCellRun(). Every member is
 * a one-line forward to a static method of AHPDFXMLReaderCore, AHPDFXMLReaderAbsoluteCore,
 * AHPDFXMLReaderAbsoluteUtility, AHPDFXMLReaderGridCore or AHPDFXMLReaderGridUtility. Each passes
 * its arguments and defaults on unchanged, and the class keeps no state of its own. Behaviour on
 * null or missing elements is therefore that of the forwarded method.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace XMLParserLibrary.Core
{
    /// <summary>
    /// 読取り用ヘルパーを XElement・文字列の拡張メソッドとして呼べるようにします
    /// </summary>
    internal static class AHPDFXMLReaderExtension
    {
        /// <summary>
        /// Lets a bare attribute name such as "l" be turned into an XName by writing
        /// "l".AHPDFXMLNamespace().
        /// </summary>
        public static XName AHPDFXMLNamespace(this string attribute) => AHPDFXMLReaderCore.AHPDFXMLNamespace(attribute);

        public static int GetXElementPage(this XElement xElement) => AHPDFXMLReaderCore.GetXElementPage(xElement);

        public static int GetNewLineStandardVerticalSize(this XElement targetXML) => AHPDFXMLReaderCore.GetNewLineStandardVerticalSize(targetXML);

        /// <summary>
        /// The four bounds are optional and are forwarded as given, including null, to
        /// AHPDFXMLReaderAbsoluteCore.
        /// </summary>
        public static IEnumerable<XElement> GetAbsoluteCoordinates(this XElement targetXML, XName xname, double? l = null, double? t = null, double? r = null, double? b = null)
            => AHPDFXMLReaderAbsoluteCore.GetAbsoluteCoordinates(targetXML, xname, l, t, r, b);

        public static string GetAbsoluteCoordinatesRun_targetXML(this XElement page, double? l = null, double? t = null, double? r = null, double? b = null)
            => AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, l, t, r, b);

        /// <summary>
        /// Extends a sequence of runs rather than one page element, unlike
        /// GetAbsoluteCoordinatesRun_targetXML above. Its bounds are named left, top, right and
        /// bottom but are forwarded in the same way.
        /// </summary>
        public static string GetAbsoluteCoordinatesRun_targetXMLs(this IEnumerable<XElement> targetXML_Runs, double? left = null, double? top = null, double? right = null, double? bottom = null)
            => AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(targetXML_Runs, left, top, right, bottom);

        public static string GetRowOrCellRun(this XElement rowOrCell) => AHPDFXMLReaderGridCore.GetRowOrCellRun(rowOrCell);

        public static XElement RightCellMove(this XElement nowCell, XElement gridTable) => AHPDFXMLReaderGridCore.RightCellMove(nowCell, gridTable);

        public static XElement LeftCellMove(this XElement nowCell, XElement gridTable) => AHPDFXMLReaderGridCore.LeftCellMove(nowCell, gridTable);

        /// <summary>
        /// The only helper here that is forwarded to AHPDFXMLReaderGridUtility. It repeats
        /// RightCellMove the given number of times and gives null once no cell is found to the
        /// right.
        /// </summary>
        public static XElement ManyTimesRightCellMove(this XElement nowCell, XElement gridTable, int times) => AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(nowCell, gridTable, times);

        public static XElement VerticalCombiningCell(this XElement nowCell, XElement gridTable) => AHPDFXMLReaderGridCore.VerticalCombiningCell(nowCell, gridTable);

        public static XElement GetTableLeftTopCell(this XElement tableXElement) => AHPDFXMLReaderGridCore.GetTableLeftTopCell(tableXElement);

        public static IEnumerable<IEnumerable<XElement>> GetCellXElement_AreaTGroup(this XElement nowCell) => AHPDFXMLReaderGridCore.GetCellXElement_AreaTGroup(nowCell);

        public static IEnumerable<string> GetCellRun_AreaSplit(this XElement nowCell, int number = 1) => AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(nowCell, number);

        public static bool IsExistTableTitle(this XElement pageXElement, string confRun) => AHPDFXMLReaderGridCore.IsExistTableTitle(pageXElement, confRun);

        public static bool IsExistTableColumns(this XElement pageXElement, string[] confRuns) => AHPDFXMLReaderGridCore.IsExistTableColumns(pageXElement, confRuns);
        /// <summary>
        /// LineSort and SideGrouping extend run sequences. SideGrouping's number defaults to 1 and
        /// is forwarded unchanged.
        /// </summary>
        public static IEnumerable<XElement> LineSort(this IEnumerable<XElement> originalRunXElements) => AHPDFXMLReaderCore.LineSort(originalRunXElements);

        public static IEnumerable<IEnumerable<XElement>> SideGrouping(this IEnumerable<XElement> originalRunXElements, double number = 1) => AHPDFXMLReaderCore.SideGrouping(originalRunXElements, number);

        public static XElement BottomCellMove(this XElement nowCell, XElement gridTable) => AHPDFXMLReaderGridCore.BottomCellMove(nowCell, gridTable);

        /// <summary>
        /// limitCellCount defaults to null here, whereas GetRowRightCellsRun in
        /// AHPDFXMLReaderGridUtility passes its own count, which is 0 by default.
        /// </summary>
        public static IEnumerable<XElement> GetTableRowCells(this XElement cellXElement, XElement tableXElement, int? limitCellCount = null) => AHPDFXMLReaderGridCore.GetTableRowCells(cellXElement, tableXElement, limitCellCount);

        public static IEnumerable<XElement> GetRowOrCellLeadingWhitespaceExceptXElements(this XElement rowOrCell) => AHPDFXMLReaderGridCore.GetRowOrCellLeadingWhitespaceExceptXElements(rowOrCell);
    }
}
