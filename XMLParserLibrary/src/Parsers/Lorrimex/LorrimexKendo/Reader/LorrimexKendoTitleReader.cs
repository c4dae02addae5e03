/*
 * Walks every table on the cover-page XML elements in document order and fills the estimate fields
 * from label cells that line up with each table's left edge. One section mode, kept across tables
 * and pages, decides how a label row is read: heading words switch the mode, and within a mode the
 * configured label words pick which field to fill. Most values come from the cell to the right of
 * the label, found through the grid helpers, and labels that span several rows drive loops that
 * step down one row at a time. Every value is stored with the page number of the cell it came
 * from, and all of them are passed to one document entity at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privizo.Common.Format;
using XMLParserLibrary.Core;
using XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Entities;

namespace XMLParserLibrary.Parsers.Lorrimex.LorrimexKendo.Reader
{
    // 神奈川県建設局土木工事
    // 表紙
    internal class LorrimexKendoTitleReader
    {
        /// <summary>
        /// Section modes of the cover page. The reader starts in Overview, and a heading row moves
        /// it to another mode, which then decides how the following label rows are read.
        /// </summary>
        private enum LorrimexKendoTitleDocumentRowKind
        {
            Overview, // 概要
            ShishutsuKamoku, // 支出科目
            MergerClassificationInformation, // 合併区分情報
            TotalAmountInformation, // 総額情報
            MergerAmountInformation, // 合併金額情報
            EstimateTermsAndConditionsRecord, // 見積条件書記
        }

        /// <summary>
        /// Takes the cover-page elements and the configured label words. It returns null when no
        /// pages are given; otherwise it returns one entity holding every field found, and any
        /// field not found is left as its default tuple of page 0 and null text.
        /// </summary>
        internal LorrimexKendoTitleDocumentEntity GetDocuments(IEnumerable<XElement> pageXElements, LorrimexKendoReaderConf conf)
        {
            // Count() enumerates the sequence, and pageXElements is enumerated again for Print and
            // for the table loop, so a lazy sequence is evaluated several times. Past this guard,
            // Print is filled straight away from the first page with its page number and the text
            // of its last frame, so it does not depend on the section mode; Last throws if that
            // page has no frame.
            if (pageXElements == null || pageXElements.Count() < 1) return null;

            (int Number, string Text) DesignDocumentNumber = default; // 設計書番号
            (int Number, string Text) BusinessOfficeName = default; // 事業所名
            (int Number, string Text) ConstractionName = default; // 工事名
            (int Number, string Text) ConstractionSite = default; // 工事場所
            (int Number, string Text) ConstractionSiteDetail = default; // 工事場所明細
            (int Number, string Text) UnitPriceAdoptionDistrictName = default; // 単価適用地区名
            (int Number, string Text) BusinessCategory = default; // 事業区分
            (int Number, string Text) ConstructionPeriod = default; // 工期
            (int Number, string Text) DesignAmount = default; // 設計金額
            (int Number, string Text) DesignAmountTax = default; // 設計金額（消費税額相当）
            (int Number, string Text) DesignOverview = default; // 設計概要
            (int Number, string Text) Reason = default; // 事由
            (int Number, string Text) Print = new(AHPDFXMLReaderCore.GetXElementPage(pageXElements.First())
                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(pageXElements.First().Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("frame")).Last()).ReplacePrivizoFormatStringEx()
                    ); // 印刷
            (int Number, string Text) ExpenditureItemLevel01 = default; // 支出科目１
            (int Number, string Text) ExpenditureItemLevel02 = default; // 支出科目２
            (int Number, string Text) ExpenditureItemLevel03 = default; // 支出科目３
            (int Number, string Text) ExpenditureItemLevel04 = default; // 支出科目４
            (int Number, string Text) ExpenditureItemLevel05 = default; // 支出科目５
            (int Number, string Text) FundingSource = default; // 予算調整区分
            // Holds the funding rows below the first one. Value comes from the same column as
            // FundingSource, and DisplayName comes from the column to its right.
            var FundingSourceList = new List<(int Number, string Value, string DisplayName)>(); // 予算調整区分
            var TotalAmountList = new List<(int Number, TotalAmountInformationEntity Entity)>(); // 総額情報[工事価格]
            var MergerAmountList = new List<(int Number, TotalAmountInformationEntity Entity)>(); // 合併金額情報[工事価格]
            // One entry per expense row, holding the expense text and the text of its unit column.
            var Expenses = new List<(int Number, string Text, string UnitText)>(); // 経費
            (int Number, string Text) TotalAmount = default; // 直接工事費計 || (契約)工事価格計
            (int Number, string Text) DirectConstractionCostVariationCoefficient = default; // 直接工事費共通仮設費調整対象額 || (契約)変動対象額
            (int Number, string Text) ApplicableTaxAmountSubtotal = default; // 課税対象額小計
            // One entry per data row of the estimate-quantity block. The title row, which is the
            // label's own first row, is never added.
            var EstimateQuantities = new List<(int Number, LorrimexKendoTitleEstimateQuantitiesInformationEntity Entity)>(); // 積算数量情報
            (int Number, string Text) OtherInformation = default; // その他情報


            // The mode carries over across tables and pages. No branch sets it back to Overview,
            // so once any heading has been seen, Overview labels are no longer read.
            var lorrimexKendoTitleDocumentRowKind = LorrimexKendoTitleDocumentRowKind.Overview;
            // Tables are visited page by page in document order. The mode depends on this order,
            // because a heading must come before the rows it governs.
            foreach (var table in pageXElements.SelectMany(x => x.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("table"))))
            {
                // A label cell is any non-blank cell whose left coordinate l equals its table's l,
                // which means it sits in the leftmost column. Both values go through double.Parse
                // under the current culture, and a cell or table without l makes this line throw.
                foreach (var firstCell in table.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).Where(x => double.Parse(x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value) == double.Parse(table.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value)
                                                                                                                   && !string.IsNullOrEmpty(AHPDFXMLReaderGridCore.GetRowOrCellRun(x))))
                {
                    var text = AHPDFXMLReaderGridCore.GetRowOrCellRun(firstCell).ReplacePrivizoFormatStringEx();
                    // Heading checks come first. A row whose text contains a heading word only
                    // switches the mode and is never read as data, even if it also holds a field
                    // label. Rows after the total-amount and merger-amount headings match none of
                    // the reading branches below and are passed over until the next heading.
                    if (text.Contains(conf.TitlePageTitleShishutsuKamokuWord))
                    {
                        lorrimexKendoTitleDocumentRowKind = LorrimexKendoTitleDocumentRowKind.ShishutsuKamoku;
                    }
                    else  if (text.Contains(conf.TitlePageTitleMergerClassificationInformationWord))
                    {
                        lorrimexKendoTitleDocumentRowKind = LorrimexKendoTitleDocumentRowKind.MergerClassificationInformation;
                    }
                    else if (text.Contains(conf.TitlePageTitleTotalAmountInformationWord))
                    {
                        lorrimexKendoTitleDocumentRowKind = LorrimexKendoTitleDocumentRowKind.TotalAmountInformation;
                    }
                    else if (text.Contains(conf.TitlePageTitleMergerAmountInformationWord))
                    {
                        lorrimexKendoTitleDocumentRowKind = LorrimexKendoTitleDocumentRowKind.MergerAmountInformation;
                    }
                    else if (text.Contains(conf.TitlePageTitleConditionsRecordWord))
                    {
                        lorrimexKendoTitleDocumentRowKind = LorrimexKendoTitleDocumentRowKind.EstimateTermsAndConditionsRecord;
                    }
                    else if (lorrimexKendoTitleDocumentRowKind == LorrimexKendoTitleDocumentRowKind.Overview)
                    {
                        // Overview labels are matched with Contains in this order, and the first
                        // hit wins, so reordering can send a row to a different field when one
                        // configured word occurs inside another label. Each match overwrites, so a
                        // label that appears twice keeps its later value.
                        if (text.Contains(conf.TitlePageTitleDesignDocumentNumberWord))
                        {
                            // 設計書番号
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            // Design number, design overview and reason are read with
                            // GetOriginalTextFromCell, which also takes the table. The other
                            // overview fields take the cell run through one of the Replace
                            // helpers.
                            DesignDocumentNumber = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetOriginalTextFromCell(cell, table)
                                    );
                        }
                        else if (text.Contains(conf.TitlePageTitleBusinessOfficeNameWord))
                        {
                            // 事業所名
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            // Office, work name and site go through ReplacePrivizoFormatString. Site
                            // detail and the fields after it go through ReplacePrivizoFormatStringEx
                            // instead, so check which helper a field uses before copying a branch.
                            BusinessOfficeName = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatString()
                                    );
                        }
                        else if (text.Contains(conf.TitlePageTitleConstructionNameWord))
                        {
                            // 工事名
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            ConstractionName = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatString()
                                    );
                        }
                        else if (text.Contains(conf.TitlePageTitleConstructionSiteWord))
                        {
                            // 工事場所
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            ConstractionSite = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatString()
                                    );
                        }
                        else if (text.Contains(conf.TitlePageTitleConstructionSiteDetailWord))
                        {
                            // 工事場所明細
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            ConstractionSiteDetail = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatStringEx()
                                    );
                        }
                        else if (text.Contains(conf.TitlePageTitleUnitPriceAdoptionDistrictNameWord))
                        {
                            // 単価適用地区名
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            UnitPriceAdoptionDistrictName = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatStringEx()
                                    );
                        }
                        else if (text.Contains(conf.TitlePageTitleBusinessCategoryWord))
                        {
                            // 事業区分
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            BusinessCategory = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatStringEx()
                                    );
                        }
                        else if (text.Contains(conf.TitlePageTitleConstructionPeriodWord))
                        {
                            // 工期
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            ConstructionPeriod = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatStringEx()
                                    );
                        }
                        else if (text.Contains(conf.TitlePageTitleDesignAmountWord))
                        {
                            // 設計金額, 設計金額（消費税額相当）
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            DesignAmount = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatStringEx()
                                    );
                            // BottomCellMove starts from the label cell, not from the amount cell.
                            // DesignAmountTax is therefore the cell below the label in the left
                            // column, not the cell below the amount.
                            var bottomCell = AHPDFXMLReaderGridCore.BottomCellMove(firstCell, table);
                            DesignAmountTax = new(AHPDFXMLReaderCore.GetXElementPage(bottomCell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(bottomCell).ReplacePrivizoFormatStringEx()
                                    );
                        }
                        else if (text.Contains(conf.TitlePageTitleDesignOverviewWord))
                        {
                            // 設計概要
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            DesignOverview = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetOriginalTextFromCell(cell, table)
                                    );
                        }
                        else if (text.Contains(conf.TitlePageTitleReasonWord))
                        {
                            // 事由
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            Reason = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetOriginalTextFromCell(cell, table)
                                    );
                        }
                    }
                    else if (lorrimexKendoTitleDocumentRowKind == LorrimexKendoTitleDocumentRowKind.ShishutsuKamoku)
                    {
                        // Expenditure levels are matched with == rather than Contains, so the
                        // label text after ReplacePrivizoFormatStringEx must equal the configured
                        // word exactly. Level 1 alone is read through GetOriginalTextFromCell.
                        if (text == conf.TitlePageTitleExpenditureItemLevel01Word)
                        {
                            // 支出科目１
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            ExpenditureItemLevel01 = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetOriginalTextFromCell(cell, table)
                                    );
                        }
                        else if (text == conf.TitlePageTitleExpenditureItemLevel02Word)
                        {
                            // 支出科目２
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            ExpenditureItemLevel02 = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatString()
                                    );
                        }
                        else if (text == conf.TitlePageTitleExpenditureItemLevel03Word)
                        {
                            // 支出科目３
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            ExpenditureItemLevel03 = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatString()
                                    );
                        }
                        else if (text == conf.TitlePageTitleExpenditureItemLevel04Word)
                        {
                            // 支出科目４
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            ExpenditureItemLevel04 = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatString()
                                    );
                        }
                        else if (text == conf.TitlePageTitleExpenditureItemLevel05Word)
                        {
                            // 支出科目５
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            ExpenditureItemLevel05 = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatString()
                                    );
                        }
                    }
                    else if (lorrimexKendoTitleDocumentRowKind == LorrimexKendoTitleDocumentRowKind.MergerClassificationInformation)
                    {
                        // Every label row in this mode is treated as the funding block.
                        // FundingSource is overwritten by the latest row, while FundingSourceList
                        // keeps growing across them.
                        var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                        FundingSource = new(AHPDFXMLReaderCore.GetXElementPage(cell)
                                , AHPDFXMLReaderGridCore.GetRowOrCellRun(cell).ReplacePrivizoFormatStringEx()
                                );
                        // bound-vertical-num is read as the number of rows the label spans, and 1
                        // when the attribute is absent. int.Parse throws if the attribute is
                        // present but not an integer.
                        var boundVerticalNum = firstCell.Attributes().FirstOrDefault(x => x.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")) != null
                                        ? int.Parse(firstCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value)
                                        : 1;
                        var beforeCell = cell;
                        // The loop starts at 1 because the first spanned row is FundingSource
                        // itself. Each later row steps down from the previous value cell and pairs
                        // it with the cell on its right. For example, a span of 3 gives
                        // FundingSource from row 1 and two list entries from rows 2 and 3, each
                        // with the page of its value cell.
                        for (var i = 1; i < boundVerticalNum; i++)
                        {
                            var bottomMoveCell = AHPDFXMLReaderGridCore.BottomCellMove(beforeCell, table);
                            var rightMoveCell = AHPDFXMLReaderGridCore.RightCellMove(bottomMoveCell, table);
                            FundingSourceList.Add(new(AHPDFXMLReaderCore.GetXElementPage(bottomMoveCell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(bottomMoveCell).ReplacePrivizoFormatString()
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(rightMoveCell).ReplacePrivizoFormatString()
                                    ));
                            // Stepping down from the last value cell rather than from the label
                            // keeps every step in the value column.
                            beforeCell = bottomMoveCell;
                        }
                    }
                    else if (lorrimexKendoTitleDocumentRowKind == LorrimexKendoTitleDocumentRowKind.EstimateTermsAndConditionsRecord)
                    {
                        // The expense block makes one pass per row the label spans, starting at
                        // the cell right of the label and stepping down each time. The
                        // other-information branch at the end of this mode reads the label cell
                        // itself with GetOriginalTextFromCell, not a cell to its right.
                        if (text.Contains(conf.TitlePageTitleExpensesWord))
                        {
                            // 経費、単位
                            var boundVerticalNum = firstCell.Attributes().FirstOrDefault(x => x.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")) != null
                                ? int.Parse(firstCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value)
                                : 1;
                            // table-column-count must be present on the table; without it this
                            // line throws.
                            var tableColumnCount = int.Parse(table.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("table-column-count")).Value);
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            for (var i = 0; i < boundVerticalNum; i++)
                            {
                                // Row 0 uses the first value cell, and each later row is the cell
                                // below the previous trigger, because both branches reset cell to
                                // triggerCell.
                                var triggerCell = (i == 0) ? cell : AHPDFXMLReaderGridCore.BottomCellMove(cell, table);
                                var horizontalBoundNum = triggerCell.Attributes().FirstOrDefault(x => x.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")) != null
                                                        ? int.Parse(triggerCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value)
                                                        : 1;
                                // A cell spanning every column right of the label leaves no unit
                                // column, so that row only moves the walk forward. For example,
                                // with table-column-count 5, a span of 4 is skipped, while a span
                                // of 3 takes its unit from the cell reached by three moves to the
                                // right.
                                if (horizontalBoundNum == tableColumnCount - 1)
                                {
                                    cell = triggerCell;
                                }
                                else
                                {
                                    // The move count is the expense cell's horizontal span, so the
                                    // unit cell is the one just past its merged width.
                                    var unitCell = AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(triggerCell, table, horizontalBoundNum);

                                    Expenses.Add(new(AHPDFXMLReaderCore.GetXElementPage(triggerCell)
                                        , AHPDFXMLReaderGridCore.GetRowOrCellRun(triggerCell).ReplacePrivizoFormatStringEx()
                                        , AHPDFXMLReaderGridCore.GetRowOrCellRun(unitCell).ReplacePrivizoFormatStringEx()
                                        ));
                                    cell = triggerCell;
                                }
                            }
                        }
                        else if (text.Contains(conf.TitlePageTitleDirectConstructionCostVariationCoefficientWord))
                        {
                            // （契約）工事価格計, （契約）変動対象額, 課税対象額小計, 変動対象額 → 直接工事費計　直接工事費共通仮設費調整対象額　消費税等相当額加算対象額　共通仮設費調整対象額
                            var cellOffset = (firstCell.Attributes().FirstOrDefault(x => x.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")) != null) ?
                                 int.Parse(firstCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) : 1;
                            // The first hop uses the label's horizontal span, or 1 when it is
                            // absent, so TotalAmount is the cell just past the label however wide
                            // the label is merged.
                            var rightCell = AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(firstCell, table, cellOffset);
                            TotalAmount = new(AHPDFXMLReaderCore.GetXElementPage(rightCell)
                                    , AHPDFXMLReaderGridCore.GetRowOrCellRun(rightCell).ReplacePrivizoFormatStringEx()
                                    );
                            // Each further hop uses the span of the cell it starts from, which
                            // gives the 2nd to 5th value cells of the row. The 2nd and 3rd cells
                            // are only stepped over and never stored.
                            var rightCell2Offset = (rightCell?.Attributes().FirstOrDefault(x => x.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")) != null) ?
                                 int.Parse(rightCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) : 1;
                            var rightCell2 = AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(rightCell, table, rightCell2Offset);
                            var rightCell3Offset = (rightCell2?.Attributes().FirstOrDefault(x => x.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")) != null) ?
                                 int.Parse(rightCell2.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) : 1;
                            var rightCell3 = rightCell2 == null ? null : AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(rightCell2, table, rightCell3Offset);
                            var rightCell4Offset = (rightCell3?.Attributes().FirstOrDefault(x => x.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")) != null) ?
                                 int.Parse(rightCell3.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) : 1;
                            var rightCell4 = rightCell3 == null ? null : AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(rightCell3, table, rightCell4Offset);
                            var rightCell5Offset = (rightCell4?.Attributes().FirstOrDefault(x => x.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")) != null) ?
                                 int.Parse(rightCell4.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-horizontal-num")).Value) : 1;
                            var rightCell5 = rightCell4 == null ? null : AHPDFXMLReaderGridUtility.ManyTimesRightCellMove(rightCell4, table, rightCell5Offset);
                            // DirectConstractionCostVariationCoefficient and
                            // ApplicableTaxAmountSubtotal come from the 4th and 5th value cells.
                            // They are set only when this check passes and otherwise keep their
                            // defaults.
                            if (rightCell2 != null && rightCell3 != null && rightCell4 != null && rightCell5 != null)
                            {
                                DirectConstractionCostVariationCoefficient = new(AHPDFXMLReaderCore.GetXElementPage(rightCell4)
                                        , AHPDFXMLReaderGridCore.GetRowOrCellRun(rightCell4).ReplacePrivizoFormatStringEx()
                                        );
                                ApplicableTaxAmountSubtotal = new(AHPDFXMLReaderCore.GetXElementPage(rightCell5)
                                        , AHPDFXMLReaderGridCore.GetRowOrCellRun(rightCell5).ReplacePrivizoFormatStringEx()
                                        );
                            }
                        }
                        else if (text.Contains(conf.TitlePageTitleEstimateQuantityInformationsWord))
                        {
                            // The label spans boundVerticalNum rows, counting its own first row,
                            // which holds the column titles. At most boundVerticalNum - 1 entries
                            // are therefore added.
                            var boundVerticalNum = firstCell.Attributes().FirstOrDefault(x => x.Name == AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")) != null
                                            ? int.Parse(firstCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("bound-vertical-num")).Value)
                                            : 1;
                            var cell = AHPDFXMLReaderGridCore.RightCellMove(firstCell, table);
                            // Each pass handles one row of the value column and always steps down,
                            // even for rows it skips.
                            for (var i = 0; i < boundVerticalNum; i++)
                            {
                                // A row is skipped when its value cell is blank by XElement.Value,
                                // or when its top t equals the label's top, which marks the title
                                // row. For example, a span of 4 with one blank data row yields
                                // entries for the other two data rows.
                                if (string.IsNullOrEmpty(cell.Value) || string.IsNullOrWhiteSpace(cell.Value) || double.Parse(cell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value) == double.Parse(firstCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value))
                                {
                                    cell = AHPDFXMLReaderGridCore.BottomCellMove(cell, table);
                                    continue;
                                }

                                // Any field whose column title is not found in the row stays an
                                // empty string.
                                var summary = string.Empty;
                                var criterion = string.Empty;
                                var quantity = string.Empty;
                                var unit = string.Empty;
                                // Only non-blank cells of the row are mapped, so a blank cell
                                // leaves its field empty.
                                foreach (var rowCell in AHPDFXMLReaderGridCore.GetTableRowCells(cell, table).Where(x => !string.IsNullOrEmpty(x.Value) && !string.IsNullOrWhiteSpace(x.Value)))
                                {
                                    // The column title is the cell with the same l as the data
                                    // cell and the same t as the label. These are compared as raw
                                    // attribute strings, not parsed numbers, and First throws if
                                    // no such cell exists.
                                    var text2 = AHPDFXMLReaderGridCore.GetRowOrCellRun(table.Descendants(AHPDFXMLReaderCore.AHPDFXMLNamespace("cell")).First(x => x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value == rowCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("l")).Value && x.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value == firstCell.Attribute(AHPDFXMLReaderCore.AHPDFXMLNamespace("t")).Value)).ReplacePrivizoFormatStringEx();
                                    // Titles are compared with ==, so each must equal its
                                    // configured word exactly. A cell under any other title is
                                    // ignored.
                                    if (text2 == conf.TitlePageTitleEstimateQuantityInformationsColumnTitleWord1)
                                    {
                                        summary = AHPDFXMLReaderGridCore.GetRowOrCellRun(rowCell).ReplacePrivizoFormatStringEx();
                                    }
                                    else if (text2 == conf.TitlePageTitleEstimateQuantityInformationsColumnTitleWord2)
                                    {
                                        criterion = AHPDFXMLReaderGridCore.GetRowOrCellRun(rowCell).ReplacePrivizoFormatStringEx();
                                    }
                                    else if (text2 == conf.TitlePageTitleEstimateQuantityInformationsColumnTitleWord3)
                                    {
                                        quantity = AHPDFXMLReaderGridCore.GetRowOrCellRun(rowCell).ReplacePrivizoFormatStringEx();
                                    }
                                    else if (text2 == conf.TitlePageTitleEstimateQuantityInformationsColumnTitleWord4)
                                    {
                                        unit = AHPDFXMLReaderGridCore.GetRowOrCellRun(rowCell).ReplacePrivizoFormatStringEx();
                                    }
                                }
                                // The entry takes the page of the row's first value cell,
                                // whichever columns were filled.
                                EstimateQuantities.Add(new(AHPDFXMLReaderCore.GetXElementPage(cell), new LorrimexKendoTitleEstimateQuantitiesInformationEntity(summary, criterion, quantity, unit)));
                                // The step down happens after the entry is added, so the next pass
                                // reads the following row.
                                cell = AHPDFXMLReaderGridCore.BottomCellMove(cell, table);
                            }
                        }
                        else if (text.Contains(conf.TitlePageTitleOtherInformationWord))
                        {
                            // その他情報
                            OtherInformation = new(AHPDFXMLReaderCore.GetXElementPage(firstCell)
                                    , AHPDFXMLReaderGridCore.GetOriginalTextFromCell(firstCell, table)
                                    );
                        }
                    }
                }
            }
            // Fields that were never matched reach the entity as (0, null), and the lists may be
            // empty. Only Print is always filled.
            return new LorrimexKendoTitleDocumentEntity(
                    DesignDocumentNumber
                    , BusinessOfficeName
                    , ConstractionName
                    , ConstractionSite
                    , ConstractionSiteDetail
                    , UnitPriceAdoptionDistrictName
                    , BusinessCategory
                    , ConstructionPeriod
                    , DesignAmount
                    , DesignAmountTax
                    , DesignOverview
                    , Reason
                    , Print
                    , ExpenditureItemLevel01
                    , ExpenditureItemLevel02
                    , ExpenditureItemLevel03
                    , ExpenditureItemLevel04
                    , ExpenditureItemLevel05
                    , FundingSource
                    , FundingSourceList
                    , TotalAmountList
                    , MergerAmountList
                    , Expenses
                    , TotalAmount
                    , DirectConstractionCostVariationCoefficient
                    , ApplicableTaxAmountSubtotal
                    , EstimateQuantities
                    , OtherInformation
                );
        }
    }
}
