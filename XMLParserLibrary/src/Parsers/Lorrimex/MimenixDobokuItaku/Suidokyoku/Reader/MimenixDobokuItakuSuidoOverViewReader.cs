/*
 * Builds one overview entity from the overview-page XML by visiting every table on those pages.
 * For each table it reads a few fields from fixed page boxes, then finds the cell holding the
 * design-documents word. The left-aligned runs in that cell act as row labels, and the runs to the
 * right of each label form that row's value region, which is routed by keyword to one field. The
 * issuing party comes from a fixed horizontal band. The conf supplies every box, band and keyword,
 * and the entity built for the last table is the one returned.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Entities;
using static XMLParserLibrary.Core.AHPDFXMLReaderCore;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Suidokyoku.Reader
{
    class MimenixDobokuItakuSuidoOverViewReader
    {
        /// <summary>
        /// Holds the result across the tables of one call, and each table overwrites it. It is not
        /// cleared when GetOverViewDocuments starts, so a reused reader given pages with no table
        /// returns the previous call's entity.
        /// </summary>
        private MimenixDobokuItakuSuidoOverViewDocumentEntity OverViewDocumentElement { get; set; } = null;

        /// <summary>
        /// Returns null for null or empty input, and also for pages without any table element when
        /// this reader was never used before. The conf is only read here.
        /// </summary>
        internal MimenixDobokuItakuSuidoOverViewDocumentEntity GetOverViewDocuments(IEnumerable<XElement> overViewPageXElements, MimenixDobokuItakuSuidoReaderConf conf)
        {
            if (overViewPageXElements == null || overViewPageXElements.Count() < 1)
            {
                return null;
            }

            // Descendants spans all overview pages, so tables on several pages are each visited in
            // document order.
            foreach (XElement tableElement in overViewPageXElements.Descendants(AHPDFXMLNamespace("table")))
            {
                // Every field starts empty for each table, so a field whose keyword is missing
                // from this table stays empty instead of carrying over from an earlier table.
                string year = string.Empty;
                string receiptNumber = string.Empty;
                string department = string.Empty;
                string commissioner = string.Empty;
                string staffs = string.Empty;
                string telephoneNumber = string.Empty;
                string constructionName = string.Empty;
                string constructionSite = string.Empty;
                string performancePeriodContents = string.Empty;
                string deadlineContents = string.Empty;
                string fixedContract = string.Empty;
                string approximateContract = string.Empty;
                string otherSpecialProvisions = string.Empty;
                string unnecessarySiteExplanation = string.Empty;
                string necessarySiteExplanation = string.Empty;
                string constructionSummary = string.Empty;
                string hatyumoto = string.Empty;

                var cellXElements = tableElement.Descendants(AHPDFXMLNamespace("cell"));
                int page = GetXElementPage(tableElement);
                // The year is read from a fixed box in page coordinates rather than from the cell
                // structure. The box bounds come from conf in left, top, right, bottom order.
                year = PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderAbsoluteUtility
                .GetAbsoluteCoordinatesRun_targetXML(tableElement,
                conf.YearCell_l,
                conf.YearCell_t,
                conf.YearCell_r,
                conf.YearCell_b));

                // Read the same way as the year, from its own fixed box.
                receiptNumber = PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderAbsoluteUtility
                    .GetAbsoluteCoordinatesRun_targetXML(tableElement,
                    conf.ReceiptNumberCell_l,
                    conf.ReceiptNumberCell_t,
                    conf.ReceiptNumberCell_r,
                    conf.ReceiptNumberCell_b));

                // Uses the first cell whose normalized text contains the design-documents word. If
                // no cell matches, every block field stays empty, and only the year, number and
                // issuing party are filled.
                XElement designDocumentsCell = cellXElements.FirstOrDefault(x => PrivizoFormating.ReplacePrivizoFormatStringEx(x.GetRowOrCellRun()).Contains(conf.DesignDocumentsCellWord));

                if (designDocumentsCell != null)
                {
                    // The smallest left edge among non-blank runs marks the label column. Min
                    // throws InvalidOperationException if the cell has no non-blank run, and a run
                    // without an l attribute throws before parsing.
                    double runsMinL = designDocumentsCell.Descendants(AHPDFXMLNamespace("run"))
                        .Where(x => !string.IsNullOrEmpty(x.Value) && !string.IsNullOrWhiteSpace(x.Value)).Min(y => double.Parse(y.Attribute(AHPDFXMLNamespace("l")).Value));
                    // Keeps the non-blank runs whose left edge lies within 0.5 of that minimum,
                    // which are the labels. With runsMinL 50.2, runs at l 49.8 and 50.6 are kept
                    // and one at 51.0 is not.
                    XElement[] designDocumentsRuns = designDocumentsCell.Descendants(AHPDFXMLNamespace("run"))
                        .Where(x => double.Parse(x.Attribute(AHPDFXMLNamespace("l")).Value) > runsMinL - 0.5
                    && double.Parse(x.Attribute(AHPDFXMLNamespace("l")).Value) < runsMinL + 0.5
                    && !string.IsNullOrEmpty(x.Value) && !string.IsNullOrWhiteSpace(x.Value)).ToArray();

                    for (int i = 0; i < designDocumentsRuns.Length; ++i)
                    {
                        var runXElement = designDocumentsRuns[i];
                        IEnumerable<XElement> fixedContractXElement;
                        // Every label except the last bounds its region at the next label. The
                        // last label's region gets no bottom bound.
                        if (i + 1 <= designDocumentsRuns.Length - 1)
                        {
                            var nextRunXElement = designDocumentsRuns[i + 1];
                            // The region has its left at label r + 1, its top at label t − 3, no
                            // right bound, and its bottom at next label t + 2. For a label with r
                            // 120 and t 300 and a next label at t 330, that gives left 121, top
                            // 297 and bottom 332. The next region's top is 327, so neighbouring
                            // regions overlap by 5 units.
                            fixedContractXElement = tableElement.GetAbsoluteCoordinates(AHPDFXMLNamespace("run"),
                                (double.Parse(runXElement.Attribute(AHPDFXMLNamespace("r")).Value) + 1),
                                (double.Parse(runXElement.Attribute(AHPDFXMLNamespace("t")).Value) - 3),
                                null,
                                (double.Parse(nextRunXElement.Attribute(AHPDFXMLNamespace("t")).Value) + 2));
                        }
                        else
                        {
                            fixedContractXElement = tableElement.GetAbsoluteCoordinates(AHPDFXMLNamespace("run"),
                                (double.Parse(runXElement.Attribute(AHPDFXMLNamespace("r")).Value) + 1),
                                (double.Parse(runXElement.Attribute(AHPDFXMLNamespace("t")).Value) - 3));
                        }
                        // The region's runs are joined and normalized, then tested against the
                        // keywords in the order below. The first match wins, so one region fills
                        // at most one field.
                        string text = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join("", fixedContractXElement.Select(x => x.Value)));
                        if (text.Contains(conf.ConstructionNameWord))
                        {
                            // string.Replace removes every occurrence of the keyword, not just the
                            // first one.
                            constructionName = text.Replace(conf.ConstructionNameWord, "");
                        }
                        else if (text.Contains(conf.ConstructionSiteWord))
                        {
                            constructionSite = text.Replace(conf.ConstructionSiteWord, "");
                        }
                        else if (text.Contains(conf.PerformancePeriodWord) || text.Contains(conf.DeadlineWord))
                        {
                            // A region holding either word is split into lines and each line is
                            // tested. The period word is checked first, and a later matching line
                            // overwrites an earlier one.
                            List<IEnumerable<XElement>> newLinesList = new List<IEnumerable<XElement>>();
                            // TGrouping fills the list through ref. The line-height threshold is
                            // taken from the label run.
                            TGrouping(ref newLinesList, fixedContractXElement, GetNewLineStandardVerticalSize(runXElement));
                            foreach (IEnumerable<XElement> newLine in newLinesList)
                            {
                                string lineText = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join("", newLine.Select(x => x.Value)));
                                if (lineText.Contains(conf.PerformancePeriodWord))
                                {
                                    // Stores the raw joined text without normalization, with the
                                    // keyword still included.
                                    performancePeriodContents = string.Join("", newLine.Select(x => x.Value));
                                }
                                else if (lineText.Contains(conf.DeadlineWord))
                                {
                                    deadlineContents = string.Join("", newLine.Select(x => x.Value));
                                }
                            }
                        }
                        else if (text.Contains(conf.ContractTypeWord))
                        {
                            // SideGrouping with 4 splits the region's runs into groups. Each
                            // group's normalized text can go to the fixed or the approximate
                            // field.
                            var newLinesList = SideGrouping(fixedContractXElement, 4);
                            foreach (var item in newLinesList)
                            {
                                string lineText = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join("", item.Select(x => x.Value)));
                                if (lineText.Contains(conf.FixedContractWord))
                                {
                                    fixedContract = lineText;
                                    // The continue keeps a group that holds both words out of the
                                    // approximate field.
                                    continue;
                                }

                                if (lineText.Contains(conf.ApproximateContractWord))
                                {
                                    approximateContract = lineText;
                                }
                            }
                        }
                        else if (text.Contains(conf.OtherSpecialProvisionsWord))
                        {
                            otherSpecialProvisions = text.Replace(conf.OtherSpecialProvisionsWord, "");
                        }
                        else if (text.Contains(conf.SiteExplanationWord))
                        {
                            // Lines are groups of runs with exactly equal t, so two runs whose t
                            // values differ by even 0.01 end up on separate lines.
                            var performancePeriodDetailGroup = fixedContractXElement.GroupBy(x => double.Parse(x.Attribute(AHPDFXMLNamespace("t")).Value));
                            foreach (var line in performancePeriodDetailGroup)
                            {
                                string lineText = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join("", line.Select(x => x.Value)));
                                // 不要 is tested before 要 because 要 is contained in 不要. If the order
                                // were reversed, every 不要 line would land in the necessary field.
                                if (lineText.Contains(conf.UnnecessarySiteExplanationWord))
                                {
                                    // Keeps only runs whose l is above PerformancePeriodDetail_l
                                    // (110), which drops the label part. The text is joined raw,
                                    // without normalization.
                                    unnecessarySiteExplanation = string.Join("", line.Where(x => double.Parse(x.Attribute(AHPDFXMLNamespace("l")).Value) > conf.PerformancePeriodDetail_l).Select(x => x.Value));
                                }
                                else if (lineText.Contains(conf.NecessarySiteExplanationWord))
                                {
                                    necessarySiteExplanation = string.Join("", line.Where(x => double.Parse(x.Attribute(AHPDFXMLNamespace("l")).Value) > conf.PerformancePeriodDetail_l).Select(x => x.Value));
                                }
                            }
                        }
                        else if (text.Contains(conf.ConstructionSummaryWord))
                        {
                            constructionSummary = text.Replace(conf.ConstructionSummaryWord, "");
                        }
                    }
                }

                // Takes runs from all overview pages, not just this table, that lie wholly inside
                // the band t ≥ 788 and b ≤ 805. LineSort orders them, then they are joined and
                // normalized. The same value is recomputed for every table.
                hatyumoto = PrivizoFormating.ReplacePrivizoFormatStringEx(String.Join("",
                LineSort(overViewPageXElements.Descendants(AHPDFXMLNamespace("run")).Where(n =>
                double.Parse(n.Attribute(AHPDFXMLNamespace("t")).Value) >= conf.Hatyumoto1_t
                && double.Parse(n.Attribute(AHPDFXMLNamespace("b")).Value) <= conf.Hatyumoto1_b)).Select(n => n.Value)));

                OverViewDocumentElement = new MimenixDobokuItakuSuidoOverViewDocumentEntity(page,
                    year,
                    receiptNumber,
                    department,
                    staffs,
                    telephoneNumber,
                    constructionName,
                    constructionSite,
                    performancePeriodContents,
                    deadlineContents,
                    fixedContract,
                    approximateContract,
                    otherSpecialProvisions,
                    unnecessarySiteExplanation,
                    necessarySiteExplanation,
                    constructionSummary,
                    hatyumoto);
            }
            // Null only when no table was visited on a reader that holds no earlier result.
            return OverViewDocumentElement;
        }
    }
}
