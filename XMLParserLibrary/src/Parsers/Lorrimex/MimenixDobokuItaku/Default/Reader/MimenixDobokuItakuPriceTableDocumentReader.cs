/*
 * Turns the pages of one converted price-table document into entities that each pair a title block
 * with the grid below it. GetPriceTableDocuments picks title paragraphs that lie outside any cell,
 * using their top position, left-edge bands and font size. It reads the title fields from runs
 * between the title and the nearest table below it on the same page, then hands that table to
 * GetGridContents. GetGridContents chooses one of three row layouts from how the first-column
 * cells are merged, reads each row by stepping right cell by cell, and separately collects item
 * conditions and branch numbers. NameCellReader splits a row's name cell into code, serial number,
 * name and name conditions. All thresholds come from the conf object, and every element read must
 * carry the t, l, s-id or span attributes parsed from it.
 */
using Privizo.Common.Format;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDoboku.Entities;
using XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Interfaces;

namespace XMLParserLibrary.Parsers.Lorrimex.MimenixDobokuItaku.Default.Reader
{
    /// <summary>
    /// Holds no fields: each call works only on its arguments and the lists it builds.
    /// </summary>
    internal class MimenixDobokuItakuPriceTableDocumentReader
    {
        /// <summary>
        /// Returns null when no pages are passed, and otherwise an array, which is empty when every
        /// candidate is filtered out. Each element pairs one title block with the table found
        /// nearest beneath it on the same page.
        /// </summary>
        internal MimenixDobokuPriceTableDocumentEntity[] GetPriceTableDocuments(IEnumerable<XElement> priceTablePageXElements, XElement styleXElement, IMimenixDobokuItakuReaderConf conf)
        {
            // Null and empty input both return null rather than an empty array.
            if (priceTablePageXElements == null || priceTablePageXElements.Count() < 1) return null;

            // Entities are appended in the order candidates are met, and the duplicate-title test
            // below compares each new candidate only with the last one added.
            List<MimenixDobokuPriceTableDocumentEntity> priceTableDocumentEntities = new List<MimenixDobokuPriceTableDocumentEntity>();

            // Title candidates are p elements whose t exceeds DeadlineCode_b and whose l lies
            // strictly inside one of three open bands: detail statement, price table and special
            // price table. With a band of 50 to 70, l=60 qualifies and l=50 does not. A second
            // filter drops paragraphs with no run text and paragraphs nested in a cell, so grid
            // text never becomes a title. The query is lazy and is evaluated by Any and again by
            // the foreach.
            var gridXElements = priceTablePageXElements.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("p")).
                Where((n) => (
                (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) > conf.DeadlineCode_b) && 
                (((double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.DetailStatementTitleP_l_Min) && (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) < conf.DetailStatementTitleP_l_Max)) ||
                ((double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.PriceTableTitleP_l_Min) && (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) < conf.PriceTableTitleP_l_Max)) ||
                ((double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) > conf.SpecialPriceTableTitleP_l_Min) && (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) < conf.SpecialPriceTableTitleP_l_Max))
                )
                )).Where(
                 (n) => n.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Any((m) => (!string.IsNullOrEmpty(m.Value))) && !n.Ancestors(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Any()
                );

            if (gridXElements.Any())
            {
                foreach (var gridXElement in gridXElements)
                {
                    // The style id comes from the first run whose text is neither empty nor
                    // whitespace. First() requires every candidate to hold such a run, and that
                    // run must carry an s-id attribute.
                    var styleId = gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).
                     Where((x) => ((!string.IsNullOrEmpty(x.Value)) && (!string.IsNullOrWhiteSpace(x.Value)))).First().
                    Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("s-id")).Value;

                    // Finds the style with that name and reads the size of its first font element.
                    // Candidates at or above NotUseCodeFontSize are skipped, so with a limit of 14
                    // a 14-point paragraph is ignored and a 13.5-point one is read.
                    if (
                        double.Parse(styleXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("style")).
                        Where((x) => (styleId == x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("name")).Value)).First().
                        Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("font")).
                        First().Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("size")).Value) >= conf.NotUseCodeFontSize
                        )
                    {
                        //フォントサイズが対象外の大きさの場合は除外する
                        continue;
                    }

                    // The page number scopes every lookup that follows: the page element, its
                    // tables and the title runs.
                    int page = AHPDFXMLReaderCore.GetXElementPage(gridXElement);

                    //タイトルから罫線宣言の定義(タイトル罫線)
                    var attribute_t = Math.Floor(double.Parse(gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value));

                    // A new title opens only when there is none yet, when the last title is on
                    // another page, or when this paragraph's floored t reaches the last title's t
                    // + PriceTableTitleNameHeight + 3. For example, a last title at t=100 with
                    // height 20 gives a limit of 123. Candidates at t up to 122 are treated as
                    // further lines of that title and skipped, while t=123 starts a new one.
                    if ((!(priceTableDocumentEntities.Any()))
                        ||
                        !((priceTableDocumentEntities.Last().PriceTableTitleElement.TitlePage == page) &&
                        ((priceTableDocumentEntities.Last().PriceTableTitleElement.TitleAttribute_t + (conf.PriceTableTitleNameHeight) + 3) > attribute_t))
                        )
                    {
                        // DescendantsAndSelf accepts either the page elements themselves or their
                        // ancestors, and First() throws if no page has this number. The next query
                        // takes the smallest t among tables on this page whose t exceeds the
                        // title's, which is the nearest table under the title. Min throws when
                        // there is none, so every kept title needs a table below it on its page.
                        var titleXElement = priceTablePageXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("page")).
                            Where((n) => (AHPDFXMLReaderCore.GetXElementPage(n) == page)).First();
                        //罫線定義
                        var gridXElement_t = priceTablePageXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).
                            Where((n) => (AHPDFXMLReaderCore.GetXElementPage(n) == page) && (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) > attribute_t)).
                            Min((n) => (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));

                        // The minimum was taken from this same filtered set, so a table with
                        // exactly that t always exists and this is never null.
                        var gridXElement2 = priceTablePageXElements.DescendantsAndSelf(AHPDFXMLReaderCore.AHPDFXMLNamespace("table")).
                            Where((n) => (AHPDFXMLReaderCore.GetXElementPage(n) == page) && (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) == (gridXElement_t)))
                            .FirstOrDefault();

                        // These are the title page's visible runs whose t lies between
                        // PriceTableTitleHeight above the title and the grid top. The query is
                        // lazy and is re-run by each of the six reads below, which each take a
                        // fixed region from it.
                        var titleRuns = titleXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).
                            Where((n) => (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) > (attribute_t - (conf.PriceTableTitleHeight)) && double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) < gridXElement_t)).
                            Where((n) => (!string.IsNullOrEmpty(n.Value)));
                        // The third and fifth arguments get t-derived values, so they bound the
                        // region vertically, and the second and fourth bound it across. The code's
                        // lower limit is the grid top minus TitleSummaryP_tMax, plus 1.5. With the
                        // grid at t=200 and TitleSummaryP_tMax 15, the code and quantity read down
                        // to 186.5, while the branch-number strip starts at 185.
                        var titleCode = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.
                            GetAbsoluteCoordinatesRun_targetXMLs((titleRuns), null, (conf.DeadlineCode_b), (conf.TitleCodeRun_r), (gridXElement_t - conf.TitleSummaryP_tMax + 1.5)));

                        // The name region begins at TitleCodeRun_r, the value that ended the code
                        // region, and is left open below. It is formatted with
                        // ReplacePrivizoFormatString rather than the Ex variant used for the other
                        // title fields.
                        var titleName = PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderAbsoluteUtility.
                            GetAbsoluteCoordinatesRun_targetXMLs((titleRuns), (conf.TitleCodeRun_r), (conf.DeadlineCode_b), (conf.TitleNameRun_r), null));

                        // Quantity text is taken from TitleSanteisuRun_l to
                        // TitleQuantityUnitRun_r, with the same lower limit as the code.
                        // SeparateNumbersUnit then turns it into a pair.
                        var titleAmount = PrivizoFormating.SeparateNumbersUnit(PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.
                            GetAbsoluteCoordinatesRun_targetXMLs((titleRuns), (conf.TitleSanteisuRun_l), (conf.DeadlineCode_b), (conf.TitleQuantityUnitRun_r), (gridXElement_t - conf.TitleSummaryP_tMax) + 1.5)));

                        // The pair's first item is stored as the quantity and its second item as
                        // the unit.
                        var titleAmountickets = titleAmount.Item1;

                        var titleAmountickets_unit = titleAmount.Item2;

                        // Branch number, year/version and site route share one strip, running from
                        // TitleSummaryP_tMax above the grid top down to the grid top, and are
                        // divided across it. The branch number runs up to TitleBranchNumberRun_r,
                        // the year/version from there, and the route from
                        // TitleApplicableYearVersionRun_l.
                        var titleBranchNumber = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.
                            GetAbsoluteCoordinatesRun_targetXMLs((titleRuns), (null), (gridXElement_t - conf.TitleSummaryP_tMax), (conf.TitleBranchNumberRun_r), (gridXElement_t)));

                        // The -1 keeps the year/version and route regions from sharing a boundary
                        // value. With the route start at 400, year/version reads up to 399 and the
                        // route reads from 400.
                        var titleApplicableYearVersion = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.
                            GetAbsoluteCoordinatesRun_targetXMLs((titleRuns), (conf.TitleBranchNumberRun_r), (gridXElement_t - conf.TitleSummaryP_tMax), (conf.TitleApplicableYearVersionRun_l - 1), (gridXElement_t)));

                        var titleConstructionSiteCheckRoute = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.
                            GetAbsoluteCoordinatesRun_targetXMLs((titleRuns), (conf.TitleApplicableYearVersionRun_l), (gridXElement_t - conf.TitleSummaryP_tMax), (null), (gridXElement_t)));

                        // The stored page and floored t are what the duplicate-title test compares
                        // later candidates against.
                        priceTableDocumentEntities.Add(new MimenixDobokuPriceTableDocumentEntity(
                            new MimenixDobokuPriceTableTitleEntity(
                                page,
                                attribute_t,
                                titleCode,
                                titleName,
                                titleAmountickets,
                                titleAmountickets_unit,
                                titleBranchNumber,
                                titleApplicableYearVersion,
                                titleConstructionSiteCheckRoute
                                ),
                            GetGridContents(gridXElement2, styleXElement, conf)));
                    }
                }
            }
            // Returns an empty array here, not null, when candidates existed but none survived the
            // font-size and duplicate tests.
            return priceTableDocumentEntities.ToArray();
        }

        /// <summary>
        /// Reads one table into three parts: rows, item conditions and branch numbers. Each part is
        /// filled by its own pass, so any of them may come back empty.
        /// </summary>
        private MimenixDobokuGridContentsEntity GetGridContents(XElement gridXElement, XElement styleElement, IMimenixDobokuItakuReaderConf conf)
        {

            List<MimenixDobokuGridContentsCoreEntity> gridContentsCoreEntities = new List<MimenixDobokuGridContentsCoreEntity>();
            List<MimenixDobokuConditionEntity> conditionEntities = new List<MimenixDobokuConditionEntity>();
            List<MimenixDobokuBranchNumberEntity> branchNumberEntities = new List<MimenixDobokuBranchNumberEntity>();
            // Every row of this table is stamped with the table's own page number.
            int pageNumber = AHPDFXMLReaderCore.GetXElementPage(gridXElement);

            //表(Table)のブレイクの頂点に当たる部位
            if (gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Any((n) =>
            (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
            (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true" && int.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value) > 1) &&
            (int.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) == 1))))
            {
                // This is the first layout, where the first column holds vertically merged anchor
                // cells: bound-first true, spanning more than one row and exactly one column. The
                // row candidates are first-column cells whose t differs from the grid's t,
                // compared as attribute strings, and they are then narrowed to those anchors.
                // Because of the && short-circuit, cells without bound-first never reach the
                // int.Parse of the span counts.
                var contentsXElements = (gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where((n) =>
                ((n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) && (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value != gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value))));
                var boundFirstXElements = contentsXElements.
                    Where((n) =>
                n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true" && int.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value) > 1 && int.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) == 1
                );

                // i is the row's 1-based position within this table; it is incremented before use,
                // so the first row is 1.
                int i = 0;
                foreach (var contentsXElement in boundFirstXElements)
                {
                    // The merged cell covering the anchor's rows supplies the name and is also
                    // where the rightward walk starts.
                    var combiningXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(contentsXElement, gridXElement);
                    i++;
                    var name = NameCellReader(combiningXElement, styleElement, conf);
                    // Column walk for this layout: the design form is the merged cell right of the
                    // name. The branch number comes from one RightCellMove and then one
                    // BottomCellMove, the design standard is the merged cell right of that, and
                    // the note is the next cell right, unmerged.
                    var designFormXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(combiningXElement, gridXElement), gridXElement);
                    var designForm_or_basis = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(designFormXElement));
                    var branchNumberXElement = AHPDFXMLReaderGridCore.BottomCellMove(AHPDFXMLReaderGridCore.RightCellMove(designFormXElement, gridXElement), gridXElement);
                    // Empty text becomes null here, and the same holds for the design standard and
                    // the note. The design form is kept as formatted text even when empty.
                    // GetRowOrCellRun is called twice, once for the test and once for the value.
                    var designForm_or_basis_branchNumber_fromCode = (AHPDFXMLReaderGridCore.GetRowOrCellRun(branchNumberXElement) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(branchNumberXElement));
                    var designStandardXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(branchNumberXElement, gridXElement), gridXElement);
                    var designStandard = (AHPDFXMLReaderGridCore.GetRowOrCellRun(designStandardXElement) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(designStandardXElement));

                    var noteXElement = AHPDFXMLReaderGridCore.RightCellMove(designStandardXElement, gridXElement);
                    var note = (AHPDFXMLReaderGridCore.GetRowOrCellRun(noteXElement) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(noteXElement));

                    // Area names come from the cell four steps right of the design form, passed to
                    // GetCellRun_AreaSplit with 1 as its second argument.
                    var areaNames = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(
                        AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(designFormXElement, gridXElement, 4),
                        1);

                    // The name tuple's items are the code, serial number, name and name
                    // conditions, in that order.
                    gridContentsCoreEntities.Add(
                    new MimenixDobokuGridContentsCoreEntity(pageNumber, i, name.Item1, name.Item2, name.Item3, name.Item4, designForm_or_basis, designForm_or_basis_branchNumber_fromCode, designStandard, note, areaNames)
                    );
                }
            }
            //表(Table)のブレイクの頂点と底辺に当たる部位
            else if (gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Any((n) =>
            (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
            (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true" && int.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value) == 1) &&
            (int.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) > 1))))
            {
                // This is the second layout, where the first column has single-row cells spanning
                // several columns. Rows are first-column cells off the grid's top t that are not
                // bound-first, so the spanning cells, which the condition pass reads, never become
                // rows.
                XElement[] contentsXElements = (gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where((n) =>
                ((n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) && (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value != gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) && (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value != "true")))).ToArray();
                int i = 0;
                foreach (var contentsXElement in contentsXElements)
                {
                    var combiningXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(contentsXElement, gridXElement);
                    i++;
                    var name = NameCellReader(combiningXElement, styleElement, conf);
                    // Unlike the first layout, the walk starts from the unmerged first-column
                    // cell, and the branch number is the cell directly right of the design form,
                    // with no downward step.
                    var designFormXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(contentsXElement, gridXElement), gridXElement);
                    var designForm_or_basis = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(designFormXElement));
                    var branchNumberXElement = AHPDFXMLReaderGridCore.RightCellMove(designFormXElement, gridXElement);
                    var designForm_or_basis_branchNumber_fromCode = (AHPDFXMLReaderGridCore.GetRowOrCellRun(branchNumberXElement) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(branchNumberXElement));
                    var designStandardXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(branchNumberXElement, gridXElement), gridXElement);
                    var designStandard = (AHPDFXMLReaderGridCore.GetRowOrCellRun(designStandardXElement) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(designStandardXElement));
                    var noteXElement = AHPDFXMLReaderGridCore.RightCellMove(designStandardXElement, gridXElement);
                    var note = (AHPDFXMLReaderGridCore.GetRowOrCellRun(noteXElement) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(noteXElement));

                    var areaNames = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(
                        AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(designFormXElement, gridXElement, 4),
                        1);

                    gridContentsCoreEntities.Add(
                    new MimenixDobokuGridContentsCoreEntity(pageNumber, i, name.Item1, name.Item2, name.Item3, name.Item4, designForm_or_basis, designForm_or_basis_branchNumber_fromCode, designStandard, note, areaNames)
                    );
                }
            }
            //表(Table)のブレイクの底辺に当たる部位
            else if (gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Any((n) =>
            (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
            n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value != "true")))
            {
                // This layout is reached only when neither merged layout matched and some
                // first-column cell is not a bound-first anchor. Every first-column cell off the
                // grid's top t becomes a row, walked the same way as in the second layout.
                XElement[] contentsXElements = (gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where((n) =>
                ((n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) && (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value != gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)))).ToArray();

                int i = 0;
                foreach (var contentsXElement in contentsXElements)
                {
                    var combiningXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(contentsXElement, gridXElement);
                    i++;
                    var name = NameCellReader(combiningXElement, styleElement, conf);
                    var designFormXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(contentsXElement, gridXElement), gridXElement);
                    var designForm_or_basis = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(designFormXElement));
                    var branchNumberXElement = AHPDFXMLReaderGridCore.RightCellMove(designFormXElement, gridXElement);
                    var designForm_or_basis_branchNumber_fromCode = (AHPDFXMLReaderGridCore.GetRowOrCellRun(branchNumberXElement) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(branchNumberXElement));
                    var designStandardXElement = AHPDFXMLReaderGridCore.VerticalCombiningCell(AHPDFXMLReaderGridCore.RightCellMove(branchNumberXElement, gridXElement), gridXElement);
                    var designStandard = (AHPDFXMLReaderGridCore.GetRowOrCellRun(designStandardXElement) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(designStandardXElement));
                    var noteXElement = AHPDFXMLReaderGridCore.RightCellMove(designStandardXElement, gridXElement);
                    var note = (AHPDFXMLReaderGridCore.GetRowOrCellRun(noteXElement) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(noteXElement));

                    var areaNames = AHPDFXMLReaderGridCore.GetCellRun_AreaSplit(
                        AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(designFormXElement, gridXElement, 4),
                        1);
                    gridContentsCoreEntities.Add(
                    new MimenixDobokuGridContentsCoreEntity(pageNumber, i, name.Item1, name.Item2, name.Item3, name.Item4, designForm_or_basis, designForm_or_basis_branchNumber_fromCode, designStandard, note, areaNames)
                    );
                }
            }


            // This pass runs whichever row layout was chosen, using the same test as the second
            // layout. If none of the three tests matched, this one fails too and all three lists
            // stay empty. Each spanning cell is read as a condition block if it contains the
            // condition key, otherwise as a branch-number list if it contains the branch-number
            // key, and is ignored otherwise.
            if (gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Any((n) =>
            (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
            (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true" && int.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value) == 1) &&
            (int.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) > 1))))
            {
                //表(Grid)の表形事業区分／工事場所／工事概要項目欄の符号ブレイクの頂点が無い場合
                foreach (var conditionNameXElement in gridXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where((n) =>
               (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == gridXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value &&
               (n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-first"))?.Value == "true" && int.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value) == 1) &&
               (int.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) > 1))))
                {
                    // The cell text and the key are both passed through ReplacePrivizoFormatStringEx
                    // before the substring search, so the match is made on formatted text.
                    if (PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(conditionNameXElement)).IndexOf(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementCell_ConditionKey)) >= 0)
                    {

                        //本表に対するもの(この項目の隣接したセルを合成しない状態の構成単位を配列化したもの)からタイトルの要素に最も近い行の高さを取得
                        var strl_conditionLines = conditionNameXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where((n) => !string.IsNullOrEmpty(n.Value));

                        // The height of the first visible run is used as the unit for splitting
                        // this cell's runs into condition blocks.
                        int strl_conditionUnitHeight = AHPDFXMLReaderCore.GetNewLineStandardVerticalSize(strl_conditionLines.FirstOrDefault());

                        List<IEnumerable<XElement>> conditionRuns = new List<IEnumerable<XElement>>();
                        // TGrouping fills conditionRuns through ref, and each group is read below
                        // as one condition.
                        AHPDFXMLReaderCore.TGrouping(ref conditionRuns, strl_conditionLines, strl_conditionUnitHeight);
                        //グループに分けたので、条件内容ブロック単位で読み込みを実施
                        foreach (var conditionRun in conditionRuns)
                        {
                            //条件内容ブロックに条件キーの文字列が含まれない場合は解析を実行
                            if (PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join("", conditionRun.Select((n) => n.Value))).IndexOf(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementCell_ConditionKey)) < 0)
                            {
                                // The block that contains the key itself is skipped by the test
                                // above. Every other block is split into four columns by the runs'
                                // l values: key below DetailStatementCellConditionName_l, unit up
                                // to one before DetailStatementCellConditionInputValue_l, input
                                // value up to one before
                                // DetailStatementCellConditionConditionValuee_r, and condition
                                // value from there on. With limits 100, 300 and 450, runs at l=80,
                                // 150, 320 and 460 land in key, unit, input value and value.
                                var condition_key = (PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join("", conditionRun.Where((n) => (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) <= conf.DetailStatementCellConditionName_l - 1)).
                                    Select((n) => n.Value))) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatStringEx(string.Join("", conditionRun.Where((n) => (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) <= conf.DetailStatementCellConditionName_l - 1)).Select((n) => n.Value)));
                                // Unit and value use ReplacePrivizoFormatString, while the key uses
                                // the Ex variant. Each becomes null when its text is empty after
                                // formatting.
                                var condition_unit = (PrivizoFormating.ReplacePrivizoFormatString(string.Join("", conditionRun.Where((n) => (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) >= conf.DetailStatementCellConditionName_l) && (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) <= conf.DetailStatementCellConditionInputValue_l - 1)).
                                    Select((n) => n.Value))) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatString(string.Join("", conditionRun.Where((n) => (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) >= conf.DetailStatementCellConditionName_l) && (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) <= conf.DetailStatementCellConditionInputValue_l - 1)).Select((n) => n.Value)));
                                // The input value is joined without formatting, and it stays an
                                // empty string rather than null when no run falls in its column.
                                var condition_input_value = string.Join("", conditionRun.Where((n) => (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) >= conf.DetailStatementCellConditionInputValue_l) && (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) <= conf.DetailStatementCellConditionConditionValuee_r - 1)).
                                    Select((n) => n.Value));
                                var condition_valuee = (PrivizoFormating.ReplacePrivizoFormatString(string.Join("", conditionRun.Where((n) => (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) >= conf.DetailStatementCellConditionConditionValuee_r)).
                                    Select((n) => n.Value))) == string.Empty) ? null : PrivizoFormating.ReplacePrivizoFormatString(string.Join("", conditionRun.Where((n) => (double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) >= conf.DetailStatementCellConditionConditionValuee_r)).Select((n) => n.Value)));
                                // Conditions from every matching cell go into one list, in
                                // document order.
                                conditionEntities.Add(
                                new MimenixDobokuConditionEntity(condition_key, condition_unit, condition_input_value, condition_valuee)
                                );
                            }
                        }
                    }
                    //本表と、章節(枝番)を表す項目の判定
                    else if (PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(conditionNameXElement)).IndexOf(conf.DetailStatementCell_BranchNumberKey) >= 0)
                    {
                        // The formatted key is removed from the raw cell text, then the rest is
                        // formatted and split on BranchNumbersSplitWord. String.Split keeps empty
                        // pieces, so adjacent separators produce empty branch numbers.
                        var branchNumbers = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderGridCore.GetRowOrCellRun(conditionNameXElement).Replace(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementCell_BranchNumberKey), string.Empty)).Split(conf.BranchNumbersSplitWord);

                        foreach (var branchNumber in branchNumbers)
                        {
                            // Each piece becomes one branch-number entity, in the order it
                            // appears.
                            branchNumberEntities.Add(new MimenixDobokuBranchNumberEntity(branchNumber));
                        }
                    }
                }

            }

            // The row list, conditions and branch numbers are passed on as filled, and any of them
            // may be empty.
            return new MimenixDobokuGridContentsEntity(gridContentsCoreEntities, conditionEntities, branchNumberEntities);
        }
        /// <summary>
        /// Returns the code, serial number, name and name conditions for one merged name cell. The
        /// code and serial number are filled only when the cell mixes font styles and the
        /// small-font text sits wholly in a top band. Otherwise both stay empty strings and the
        /// whole cell is read as the name.
        /// </summary>
        private (string, string, string, IEnumerable<string>) NameCellReader(XElement combiningNameCellXElement, XElement styleElement, IMimenixDobokuItakuReaderConf conf)
        {
            // This is the top limit for the name read; it moves down past the code band when one
            // is found.
            var codeNameCells_t = double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value);

            string name_key = string.Empty;
            string name_serial_number = string.Empty;
            // name starts as the empty string held by name_key and is overwritten once the cell is
            // read.
            string name = name_key;
            //文字サイズが異なっていた場合、フォントサイズが小さい文字をすべて名称区分の当該年度に変更した記載するルールがあるため、
            //フォントサイズが小さい文字列をすべて取得し、すべて名字区分へ加える
            var styleList = combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).Where((x) => (!string.IsNullOrEmpty(x.Value)) && (!string.IsNullOrWhiteSpace(x.Value))).GroupBy((x) => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("s-id")).Value);
            // A single style group means uniform type, so no code band is looked for.
            if (styleList.Count() > 1)
            {
                var xmlStyles = styleElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("style")).Where((x) => styleList.Select((y) => y.Key).ToList().Contains(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("name")).Value));
                // The small group is made of the styles whose first font size attribute equals the
                // Min of those attributes; every other style in the cell falls in the large group.
                var minFontSizeStyle = xmlStyles.Where((x) => double.Parse(x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("font")).Attributes(AHPDFXMLReaderCore.AHPDFXMLNamespace("size")).First().Value) == xmlStyles.Min((y) => double.Parse(y.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("font")).Attributes(AHPDFXMLReaderCore.AHPDFXMLNamespace("size")).First().Value)));
                var minStyleGroup = styleList.Where((x) => minFontSizeStyle.Attributes(AHPDFXMLReaderCore.AHPDFXMLNamespace("name")).Select((y) => y.Value).Contains(x.Key));
                var maxStyleGroup = styleList.Where((x) => !(minFontSizeStyle.Attributes(AHPDFXMLReaderCore.AHPDFXMLNamespace("name")).Select((y) => y.Value).Contains(x.Key)));
                // boundaryLine lies DetailStatementGridNameCellSerialNumberCodeDistance_b below
                // the cell's t. boundary_Top is set when small-font text starts below that line,
                // and boundary_Bottom when other text starts above it. Either flag means the fonts
                // do not divide at the line, and the band is not read.
                double boundaryLine = double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b;
                bool boundary_Top = minStyleGroup.Any((x) => x.Any((n) => boundaryLine < double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));
                bool boundary_Bottom = maxStyleGroup.Any((x) => x.Any((n) => boundaryLine > double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)));

                //グリッドに対して上部の枠いっぱいに記載し、下部が余っていないか(グリッドに対して下部の枠いっぱいに記載し、上部が余っていないか)、条件次第でずらす
                if (!boundary_Top && !boundary_Bottom)
                {
                    // For example, a cell top of 300 and a distance of 12 put the line at 312. A
                    // small-font run at t=302 and a large one at t=315 set neither flag, so the
                    // band from 300 to 312 holds a code. IsStringDistance is then applied, with
                    // DetailStatementGridNameCellSerialNumberCode_distance, to the visible runs
                    // whose b is above the line.
                    if (AHPDFXMLReaderUtility.IsStringDistance(combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")).
                        Where((n) => (double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b > double.Parse(n.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("b")).Value))).
                        Where((n) => (!string.IsNullOrEmpty(n.Value))),
                        conf.DetailStatementGridNameCellSerialNumberCode_distance)
                        )
                    {
                        // The code is the band's text left of DetailStatementGridNameCellCode_l,
                        // and the serial number is the band's text from that value onward.
                        name_key = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(
                        combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), null, double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value), (conf.DetailStatementGridNameCellCode_l - 1), double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b));

                        name_serial_number = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(
                        combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), conf.DetailStatementGridNameCellCode_l, double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value), null, double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b));
                    }
                    else
                    {
                        // When the distance test fails, only the code is read from the same
                        // region, and the serial number stays empty.
                        name_key = PrivizoFormating.ReplacePrivizoFormatStringEx(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(
                        combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), null, double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value), (conf.DetailStatementGridNameCellCode_l - 1), double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b));
                    }
                    // The name read starts at the line, so text from the band is not repeated in
                    // the name.
                    codeNameCells_t = double.Parse(combiningNameCellXElement.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) + conf.DetailStatementGridNameCellSerialNumberCodeDistance_b;
                }
            }

            /*
             * 名称区分に対する名称の取得
             * 複数行に跨る場合は、オ))で切る
             * 0 : 名称
             * 1: ( ))条件1
             * 2~: ( ))条件n
             */
            name = PrivizoFormating.ReplacePrivizoFormatString(AHPDFXMLReaderAbsoluteUtility.GetAbsoluteCoordinatesRun_targetXMLs(
                combiningNameCellXElement.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("run")), null, codeNameCells_t, null, null));
            string name_ket = string.Empty;
            List<string> name_conditions = new List<string>();
            // Only the first occurrence of the formatted line-break condition key divides the name
            // from its conditions.
            int conditionIndex = name.IndexOf(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementNameNewLine_ConditionKey));
            // Without the key, the whole text is the name and the condition list stays empty.
            if (conditionIndex < 0)
            {
                name_ket = name;
            }
            else
            {
                name_ket = name.Substring(0, conditionIndex);

                // Everything from the first key onward has every key occurrence removed and is
                // split on each character of the formatted split key, so a two-character split key
                // acts as two separators. Empty pieces are kept. For example, a name followed by
                // key, a, separator, b gives conditions a and b.
                foreach (var c in name.Substring(conditionIndex).Replace(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementNameNewLine_ConditionKey), string.Empty).Split(PrivizoFormating.ReplacePrivizoFormatStringEx(conf.DetailStatementNameNewLine_ConditionSplitKey).ToCharArray()))
                {
                    name_conditions.Add(c);
                }
            }

            // The third item is name_ket, the text before the key, not name, which still holds the
            // condition text.
            return new ValueTuple<string, string, string, IEnumerable<string>>(name_key, name_serial_number, name_ket, name_conditions);
        }
    }
}
