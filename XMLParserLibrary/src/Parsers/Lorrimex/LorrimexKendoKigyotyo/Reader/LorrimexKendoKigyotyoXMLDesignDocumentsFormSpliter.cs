/*
 * Sorts the page elements of one converted design document into lists by kind, in one ordered pass
 * run inside the constructor. Each page is tested in turn for width, then for a form number read
 * from a fixed region, then for key words in other configured regions, and the first test that
 * matches decides its kind. Continuation forms take their kind from the last starting form seen,
 * which oldStyleNumber carries from one iteration to the next. If the first ten pages all count as
 * errors, the pass stops and no result entity is built.
 */
using System.Collections.Generic;
using System;
using System.Xml.Linq;
using Privizo.Common.Format;
using System.Text.RegularExpressions;
using System.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Common;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendoKigyotyo.Reader
{
    internal class LorrimexKendoKigyotyoXMLDesignDocumentsFormSpliter
    {
        internal LorrimexKendoKigyotyoXMLDesignDocumentsFormSpliter(XElement xElement, LorrimexKendoKigyotyoReaderConf conf)
        {
            var pages = xElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("page"));
            var errorCount = 0;
            // Counts every page seen, whether it is recognised or not. Together with errorCount it
            // detects ten unrecognised pages at the very start. Once it passes ten, the stop test
            // can never hold again.
            var onceErrorCount = 0;
            var once = false;
            // Holds the form number of the last page that opened a tree or price table run, and is
            // used to place continuation forms 6, 8, 10 and 12. Null means no run is open.
            int? oldStyleNumber = null;
            var bidPages = new List<XElement>();
            var titlePages = new List<XElement>();
            XElement designMoneyPage = null;
            XElement expenseInformationByConstructionSitePage = null;
            var treeGridPages = new List<(XElement xElement, int styleNumber)>();
            var priceTablePages = new List<(XElement xElement, int styleNumber)>();
            var individualUnitPricePages = new List<XElement>();
            var conditionsRecordPages = new List<XElement>();

            // AsOrdered keeps document order, and the foreach body runs on the enumerating thread.
            // So the counters and oldStyleNumber are updated one page at a time, and each
            // continuation page sees the page before it.
            foreach (var page in pages.AsParallel().AsOrdered())
            {
                onceErrorCount += 1;

                var isMatchAspectRatio1 = PageStyleDiscriminateUtility.IsMatchAspectRatio(page, conf.ExpectedHeight1, conf.ExpectedWidth1);
                var isMatchAspectRatio2 = PageStyleDiscriminateUtility.IsMatchAspectRatio(page, conf.ExpectedHeight2, conf.ExpectedWidth2);

                if (double.Parse(page.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("width")).Value) > conf.IgnoreAnyMoreWidth)
                {
                    oldStyleNumber = null;
                    errorCount += 1;
                    // Example: if pages 1 to 10 all reach error branches, both counters are 10 on
                    // the tenth page and the loop stops. One recognised page among them keeps
                    // errorCount below 10, and the pass runs to the end.
                    if (onceErrorCount == 10 && errorCount == 10)
                    {
                        once = true;
                        break;
                    }
                    continue;
                }
                // The form number region is bounded only by its right and bottom edges; left and
                // top are passed as default.
                var styleNumberText = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, default, default, conf.StyleNumber_r, conf.StyleNumber_b)
                    .ReplacePrivizoFormatStringEx();
                var styleNumber = styleNumberText.FromTheBeginningNumbers();
                // Only aspect ratio 1 pages whose form text matches StyleNumberWord and starts
                // with a number enter this block. Every branch inside ends in continue, break or
                // throw, so such pages never reach the key word tests below.
                if (isMatchAspectRatio1 && !string.IsNullOrEmpty(styleNumberText) && Regex.IsMatch(styleNumberText, conf.StyleNumberWord) && styleNumber != null)
                {
                    // Only one design cost page is kept; a later form 1 page replaces an earlier
                    // one.
                    if (styleNumber != null && styleNumber == 1)
                    {
                        designMoneyPage = page;
                        oldStyleNumber = null;
                        continue;
                    }
                    else if (styleNumber != null && styleNumber == 4 && IsAbsoluteCoordinatesRunClassificationNumberText(page, conf))
                    {
                        treeGridPages.Add((page, styleNumber.Value));
                        oldStyleNumber = styleNumber;

                        continue;
                    }
                    else if (styleNumber == 5 || styleNumber == 7 || styleNumber == 9 || styleNumber == 11 ||
                    (styleNumber != null && styleNumber == 4 && !IsAbsoluteCoordinatesRunClassificationNumberText(page, conf)))
                    {
                        // Forms 5, 7, 9 and 11 open a price table run, and so do form 4 pages that
                        // fail the classification check.
                        priceTablePages.Add((page, styleNumber.Value));
                        // A form 4 price table is recorded as 5, so its continuation pages go to
                        // the price table branch below, not the tree branch.
                        oldStyleNumber = (styleNumber != null && styleNumber == 4 && !IsAbsoluteCoordinatesRunClassificationNumberText(page, conf)) ? 5 : styleNumber;
                        continue;
                    }
                    else if (styleNumber == 6 || styleNumber == 8 || styleNumber == 10 || styleNumber == 12)
                    {
                        // Continuation pages leave oldStyleNumber unchanged. So the pages 4, 6, 6
                        // all go to the tree list, and 5, 8, 8 all go to the price tables.
                        if (oldStyleNumber != null && oldStyleNumber == 4)
                        {
                            treeGridPages.Add((page, styleNumber.Value));
                            continue;
                        }
                        else if (oldStyleNumber != null && (oldStyleNumber == 5 || oldStyleNumber == 7 || oldStyleNumber == 9 || oldStyleNumber == 11))
                        {
                            priceTablePages.Add((page, styleNumber.Value));
                            continue;
                        }
                        else
                        {
                            // A continuation form with no open run ends the whole split with an
                            // exception; it is not counted as an error.
                            throw new NotSupportedException();
                        }
                    }
                    else
                    {
                        // Any other form number counts as an error. Unlike the other error paths,
                        // this one leaves oldStyleNumber as it was, so a following continuation
                        // page still joins the earlier run.
                        errorCount += 1;
                        if (onceErrorCount == 10 && errorCount == 10)
                        {
                            once = true;
                            break;
                        }
                        continue;
                    }
                }
                // The order of these tests matters. The drawing, unit price and construction site
                // tests all accept aspect ratio 1 pages with exactly one table, and the first
                // match wins.
                if (isMatchAspectRatio1 && page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Count() == 1 &&
                    AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, conf.DrawingName_l, conf.DrawingName_t, conf.DrawingName_r, conf.DrawingName_b)
                    .ReplacePrivizoFormatStringEx().Contains(conf.DrawingNameWord))
                {
                    // Drawing pages count as errors but do not test the stop condition, so a
                    // drawing on the tenth page does not end the loop.
                    errorCount += 1;
                    oldStyleNumber = null;
                    continue;
                }
                if (isMatchAspectRatio1 && page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Count() == 0 &&
                    AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, conf.OverViewInformation_l, conf.OverViewInformation_t, conf.OverViewInformation_r, conf.OverViewInformation_b)
                    .ReplacePrivizoFormatStringEx().Contains(conf.OriginalDesignReferenceDateWord))
                {
                    titlePages.Add(page);
                    oldStyleNumber = null;
                    continue;
                }
                // Condition records are the only kind tested against the second aspect ratio, and
                // they allow at most five tables.
                if (isMatchAspectRatio2 && page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Count() < 6 &&
                    AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, conf.ConditionsRecordWord_l, conf.ConditionsRecordWord_t, conf.ConditionsRecordWord_r, conf.ConditionsRecordWord_b)
                    .ReplacePrivizoFormatStringEx().Contains(conf.ConditionsRecordWord))
                {
                    conditionsRecordPages.Add(page);
                    oldStyleNumber = null;
                    continue;
                }
                if (isMatchAspectRatio1 && page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Count() == 1 &&
                    AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, conf.IndividualUnitPrice_l, conf.IndividualUnitPrice_t, conf.IndividualUnitPrice_r, conf.IndividualUnitPrice_b)
                    .ReplacePrivizoFormatStringEx().Contains(conf.IndividualUnitPriceWord))
                {
                    individualUnitPricePages.Add(page);
                    oldStyleNumber = null;
                    continue;
                }
                if (isMatchAspectRatio1 && page.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).Count() == 1 &&
                    AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, conf.ConstructionSite_l, conf.ConstructionSite_t, conf.ConstructionSite_r, conf.ConstructionSite_b)
                    .ReplacePrivizoFormatStringEx().Contains(conf.ConstructionSiteWord))
                {
                    // Only the last matching construction site page is kept.
                    expenseInformationByConstructionSitePage = page;
                    oldStyleNumber = null;
                    continue;
                }
                errorCount += 1;
                if (onceErrorCount == 10 && errorCount == 10)
                {
                    once = true;
                    break;
                }
                oldStyleNumber = null;

            }
            // When the pass stopped early, the result property stays null.
            if (!once)
            {
                LorrimexKendoKigyotyoXMLDesignDocuments = new LorrimexKendoKigyotyoXMLDesignDocumentsFormEntity(bidPages, titlePages, designMoneyPage, expenseInformationByConstructionSitePage,
                    treeGridPages, priceTablePages, individualUnitPricePages, conditionsRecordPages);
            }
        }
        /// <summary>
        /// Reads the classification number region of a form 4 page and returns false when that
        /// region is empty. Otherwise it returns true when PrivizoFormating.ExtractOnlyTheNumbers
        /// gives null or empty for the text before the last dash. It may run three times for one
        /// page, but each call reads the same region.
        /// </summary>
        private static bool IsAbsoluteCoordinatesRunClassificationNumberText(XElement page, LorrimexKendoKigyotyoReaderConf conf)
        {
            var result = false;
            var text = AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXML(page, conf.ClassificationNumber_l, conf.ClassificationNumber_t, conf.ClassificationNumber_r, conf.ClassificationNumber_b)
                .ReplacePrivizoFormatStringEx();
            if (string.IsNullOrEmpty(text))
            {
                return result;
            }
            // The greedy group stops before the last hyphen, full width hyphen or horizontal bar
            // on the line. For example, "1-2-3" yields "1-2".
            var upperNumberText = Regex.Match(text, @"(.*)(?=[-－―])").Value;
            var numberText = PrivizoFormating.ExtractOnlyTheNumbers(upperNumberText);
            result = string.IsNullOrEmpty(numberText);
            return result;
        }
        /// <summary>
        /// Null when the first ten pages were all errors; otherwise it holds the sorted pages.
        /// </summary>
        public LorrimexKendoKigyotyoXMLDesignDocumentsFormEntity LorrimexKendoKigyotyoXMLDesignDocuments { get; }
    }
}
