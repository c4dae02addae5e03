/*
 * Builds one overview entity from the overview page's PDF XML by walking each table on the page.
 * For each table, it reads the year and receipt number from fixed coordinate boxes taken from the
 * configuration. It finds the contact row and the design row by their label words and splits them
 * into label and value pairs. It then takes two text blocks from configured page bands. All the
 * layout bounds and label words come from the configuration object. Each table overwrites the
 * stored entity, so the last table processed sets the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privizo.Common.Format;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader
{
    class MimenixDobokuItakuOverViewReader
    {

        /// <summary>
        /// Holds the entity built for the latest table and is what GetOverViewDocuments returns; it
        /// keeps its value between calls on the same instance.
        /// </summary>
        MimenixDobokuItakuOverViewDocumentEntity OverViewDocumentElement { get; set; }

        /// <summary>
        /// Every string field starts empty and stays empty when its label is not found, so callers
        /// get empty strings rather than nulls for missing items.
        /// </summary>
        internal MimenixDobokuItakuOverViewDocumentEntity GetOverViewDocuments(IEnumerable<XElement> overViewPageXElements, MimenixDobokuItakuReaderConf conf)
        {

            // A null or empty page set gives null, and no table is searched.
            if (overViewPageXElements == null || overViewPageXElements.Count() < 1) { return null; }

            foreach (var tableXElement in overViewPageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")))
            {
                var cellXElements = tableXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell"));

                // The page and the two boxed values are read before any row matching, and they do
                // not depend on the label words in the configuration.
                var XElementPage = AHPDFXMLReaderCore.GetXElementPage(tableXElement);
                var mimenixYearCell = PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(tableXElement, conf.YearCell_l, conf.YearCell_t, conf.YearCell_r, conf.YearCell_b));
                var odobokuReceiptCell = PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(tableXElement, conf.ReceiptNumberCell_l, conf.ReceiptNumberCell_t, conf.ReceiptNumberCell_r, conf.ReceiptNumberCell_b));

                // The first cell whose formatted text contains the configured contact label is
                // taken as the contact row; later matches are ignored.
                var commissionerRow = cellXElements.FirstOrDefault(x => PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(x)).Contains(conf.commissionerCellWord));
                var staff = string.Empty;
                var contactName = string.Empty;
                var staffs = string.Empty;
                var telephoneNumber = string.Empty;
                if (commissionerRow != null)
                {
                    // Each piece of the row is tested against the four label words in a fixed
                    // order, and the first word found wins. The label is stripped, and the rest
                    // becomes the value. A later piece with the same label overwrites an earlier
                    // one.
                    var commissionerCells = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(commissionerRow, 3);

                    foreach (var commissionerRowCell in commissionerCells)
                    {
                        var formatCell = PrivizoFormating.ReplacePrivizoFormatStringEx(commissionerRowCell);
                        if (formatCell.Contains(conf.SectionNameWord)) { staff = formatCell.Replace(conf.SectionNameWord, ""); }
                        else if (formatCell.Contains(conf.ContactNameWord)) { contactName = formatCell.Replace(conf.ContactNameWord, ""); }
                        else if (formatCell.Contains(conf.StaffsWord)) { staffs = formatCell.Replace(conf.StaffsWord, ""); }
                        else if (formatCell.Contains(conf.TelephoneNumberWord)) { telephoneNumber = formatCell.Replace(conf.TelephoneNumberWord, ""); }
                    }
                }



                //【設計参考図書】
                var designRunRow = cellXElements.FirstOrDefault(x => PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(x)).Contains(conf.DesignDocumentsCellWord));
                var Design_Name = string.Empty;
                var Design_Site = string.Empty;
                var Design_PerformancePeriod = string.Empty;
                var Design_Deadline = string.Empty;
                var Design_ContractType_Fixed = string.Empty;
                var Design_ContractType_Approximate = string.Empty;
                var Design_OtherSpecialProvisions = string.Empty;
                var Design_SiteExplanation_Unnecessary = string.Empty;
                var Design_SiteExplanation_Necessary = string.Empty;
                var Design_ConstructionSummary = string.Empty;



                if (designRunRow != null)
                {
                    // The smallest left edge among non-blank runs in the design row marks the
                    // label column. For example, labels that start at l=40.2 set this to 40.2.
                    var DesignRunLMinL = designRunRow.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))
                        .Where(x => !string.IsNullOrEmpty(x.Value) && !string.IsNullOrWhiteSpace(x.Value)).Min(y => double.Parse(y.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value));
                    // Label runs are those whose left edge lies within 0.5 of the label column, so
                    // with 40.2 any run with l between 39.7 and 40.7 counts as a label. They keep
                    // document order, which the next-label lookup below relies on.
                    XElement[] otherTypesOFDesignArray = designRunRow.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))
                    .Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > (DesignRunLMinL - 0.5)
                    && double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) < (DesignRunLMinL + 0.5)
                    && !string.IsNullOrEmpty(x.Value) && !string.IsNullOrWhiteSpace(x.Value)).ToArray();

                    for (int i = 0; i < otherTypesOFDesignArray.Length; i++)
                    {
                        var otherType = otherTypesOFDesignArray[i];
                        IEnumerable<XElement> tDesignElement;
                        // Every label except the last has a following label, whose top bounds the
                        // value area. The last label's area has no height limit.
                        if (i + 1 <= otherTypesOFDesignArray.Length - 1)
                        {

                            var nextOtherType = otherTypesOFDesignArray[i + 1];       //次の値の座標を見る為の
                            // The value area starts one unit right of the label's right edge, at
                            // the label's top. For example, a label with r=80 and t=300 and a next
                            // label at t=320 gives l=81, t=300 and hight=319, so the next label's
                            // line is left out.
                            tDesignElement = AHPDFXMLReaderAbsoluteCore.GetAbsoluteCoordinates(tableXElement, AHPDFXMLReaderCore.AHPDFXMLNamespace("run"), l: (double.Parse(otherType.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) + 1), t: double.Parse(otherType.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value), b: double.Parse(nextOtherType.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) - 1);
                        }
                        else
                        {
                            tDesignElement = AHPDFXMLReaderAbsoluteCore.GetAbsoluteCoordinates(tableXElement, AHPDFXMLReaderCore.AHPDFXMLNamespace("run"), l: (double.Parse(otherType.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) + 1), t: double.Parse(otherType.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value));
                        }
                        // The runs are joined and formatted into one string, and the label words
                        // are then searched in it. The original run elements stay in
                        // tDesignElement for the cases that need coordinates.
                        var DesignRun = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join("", tDesignElement.Select(x => x.Value)));

                        #region 置き換え

                        // The first branch that matches wins, so text that contains both the name
                        // word and the site word is stored only as the name.
                        if (DesignRun.Contains(conf.ConstructionNameWord)) //工事名
                        {
                            Design_Name = DesignRun.Replace(conf.ConstructionNameWord, "");
                        }
                        else if (DesignRun.Contains(conf.ConstructionSiteWord)) //工事場所
                        {
                            Design_Site = DesignRun.Replace(conf.ConstructionSiteWord, "");
                        }
                        else if (DesignRun.Contains(conf.PerformancePeriodWord) || DesignRun.Contains(conf.DeadlineWord)) //履行期間・納入期限
                        {
                            // Runs are grouped by their exact top value, so each group is one
                            // printed line. The period and deadline may share one label area and
                            // still be told apart line by line.
                            var designPerformancePeriods = tDesignElement.GroupBy(x => (double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));

                            foreach (var designPerformancePeriod in designPerformancePeriods)
                            {
                                var isPerformancePeriod = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join("", designPerformancePeriod.Select(x => x.Value)));
                                if (isPerformancePeriod.Contains(conf.PerformancePeriodWord))
                                {
                                    // Only runs right of PerformancePeriodDetail_l are kept, which
                                    // drops the label part of the line. For example, with a limit
                                    // of 150, a run at l=160 is kept and one at l=100 is dropped.
                                    // These values are not passed through the format step.
                                    Design_PerformancePeriod = string.Join("", designPerformancePeriod.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.PerformancePeriodDetail_l).Select(x => x.Value));
                                }
                                else if (isPerformancePeriod.Contains(conf.DeadlineWord))
                                {
                                    Design_Deadline = string.Join("", designPerformancePeriod.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.PerformancePeriodDetail_l).Select(x => x.Value));
                                }
                            }

                        }
                        else if (DesignRun.Contains(conf.ContractTypeWord)) //契約種別
                        {
                            // Runs are split at FixedApproximateSeparator_l. With 250, a run at
                            // l=200 goes to the fixed value and one at l=300 goes to the
                            // approximate value. A run exactly at 250 goes to neither, because
                            // both tests are strict.
                            Design_ContractType_Fixed = string.Join("", tDesignElement.Where(x => (double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) < conf.FixedApproximateSeparator_l)).Select(x => x.Value));
                            Design_ContractType_Approximate = string.Join("", tDesignElement.Where(x => (double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.FixedApproximateSeparator_l)).Select(x => x.Value));
                        }
                        else if (DesignRun.Contains(conf.OtherSpecialProvisionsWord)) //その他特記事項
                        {
                            Design_OtherSpecialProvisions = (DesignRun.Replace(conf.OtherSpecialProvisionsWord, ""));
                        }
                        else if (DesignRun.Contains(conf.SiteExplanationWord)) //現地説明
                        {
                            // This uses the same line grouping as the period branch. Each line is
                            // matched against the unnecessary word first and then the necessary
                            // word.
                            var designSiteExplanations = tDesignElement.GroupBy(x => (double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));

                            foreach (var designSiteExplanation in designSiteExplanations)
                            {
                                var isSiteExplanation = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join("", designSiteExplanation.Select(x => x.Value)));
                                if (isSiteExplanation.Contains(conf.UnnecessarySiteExplanationWord))
                                {
                                    // The left limit used here is PerformancePeriodDetail_l, the
                                    // same value the period branch uses.
                                    Design_SiteExplanation_Unnecessary = string.Join("", designSiteExplanation.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.PerformancePeriodDetail_l).Select(x => x.Value));
                                }
                                else if (isSiteExplanation.Contains(conf.NecessarySiteExplanationWord))
                                {
                                    Design_SiteExplanation_Necessary = string.Join("", designSiteExplanation.Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.PerformancePeriodDetail_l).Select(x => x.Value));
                                }
                            }
                        }
                        else if (DesignRun.Contains(conf.ConstructionSummaryWord)) //工事概要
                        {
                            Design_ConstructionSummary = (DesignRun.Replace(conf.ConstructionSummaryWord, ""));
                        }
                        #endregion
                    }
                }




                // These runs are chosen from the whole page set, not from the current table, so
                // every table gets the same value. A run is kept when it lies inside the
                // configured top and bottom band and ends at or left of Hatyumoto1_r.
                var hatyumoto1Runs = AHPDFXMLReaderCore.LineSort(overViewPageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))
                    .Where(n => double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) >= conf.Hatyumoto1_t
                             && double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) <= conf.Hatyumoto1_b
                             && double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) <= conf.Hatyumoto1_r));
                // Only runs on the topmost line of that band are joined, meaning those whose top
                // equals the smallest top found. For example, runs at t=700, 700 and 712 keep just
                // the two at 700.
                var Document_Hatyumoto1 = PrivizoFormating.ReplacePrivizoFormatStringEx(string.Concat(hatyumoto1Runs.Where(n => double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) == hatyumoto1Runs.Min(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value))).Select(n => n.Value)));

                // This uses a second band with its own top and bottom limits. Only runs starting
                // right of Hatyumoto1_r are kept, so it takes the area beside the first block, and
                // all its lines are joined in sorted order.
                var Document_Hatyumoto2 =
                    PrivizoFormating.ReplacePrivizoFormatStringEx(string.Concat(AHPDFXMLReaderCore.LineSort(overViewPageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run"))
                        .Where(n => double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) >= conf.Hatyumoto2_t && double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value) <= conf.Hatyumoto2_b))
                        .Where(n => double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("r")).Value) > conf.Hatyumoto1_r).Select(n => n.Value)));

                //Entity作成
                OverViewDocumentElement = new MimenixDobokuItakuOverViewDocumentEntity(XElementPage, mimenixYearCell, odobokuReceiptCell, staff, contactName, staffs, telephoneNumber, Design_Name, Design_Site, Design_PerformancePeriod, Design_Deadline, Design_ContractType_Fixed, Design_ContractType_Approximate, Design_OtherSpecialProvisions, Design_SiteExplanation_Unnecessary, Design_SiteExplanation_Necessary, Design_ConstructionSummary, Document_Hatyumoto1, Document_Hatyumoto2);

            }

            // When several tables exist, the entity from the last one is returned, because each
            // pass of the loop replaces the stored entity.
            return OverViewDocumentElement;
        }
    }
}
