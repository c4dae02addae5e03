/*
 * Turns estimate items into the flat list of printable rows for the unit-price summary report.
 * GetOutputReportData keeps the checked items and orders them by their classification's position
 * in the master list, then by input position. It walks them once, emitting detail rows, plus a
 * subtotal row whenever the classification label changes and after the last item if classification
 * summary printing is on. The local functions share the method's running row counter, page number
 * and current label, so the order in which they are called decides the page numbers.
 */
using Privizo.Core.Entities.Master;
using Privizo.Core.Entities.Master.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Report;
using Privizo.Core.Entities.Report.Setting;
using Privizo.Core.Util;
using Privizo.SQLite;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Managers {

    /// <summary>
    /// Holds only the settings given to the constructor, which decide sorting, subtotals, header
    /// texts and page breaks for every generated row.
    /// </summary>
    public class ReportBasicUnitPriceAggregateDataManager : IDisposable {

        public ReportSettingBasicUnitPriceAggregateEntity ReportSettingBasicUnitPriceAggregateEntity { get; }

        // 1ページ目：23行 
        private readonly int DetailRowCountPerPageAtFirstPage = 23;
        // 2ページ以降：24行
        private readonly int DetailRowCountPerPage = 24;

        // 小計表示
        private string AggregateCategoryNameSubTotal = "小計";

        public ReportBasicUnitPriceAggregateDataManager(ReportSettingBasicUnitPriceAggregateEntity reportSettingEntity) {

            ReportSettingBasicUnitPriceAggregateEntity = reportSettingEntity;
        }

        /// <summary>
        /// Returns rows in print order: the detail rows of one classification, then its subtotal
        /// row. At least one input item must be checked, because the first checked item seeds the
        /// current label and First() throws on an empty sequence. The page limits count detail and
        /// subtotal rows alike.
        /// </summary>
        public IEnumerable<ReportBasicUnitPriceAggregateOutputEntity> GetOutputReportData(IEnumerable<ReportBasicUnitPriceAggregateItemEntity> reportBasicUnitPriceAggregateItemEntities) {

            // ・グループ化する順序は必ず「集計区分」「インデックス」とする
            // （前面のスコープにおいて、集計区分情報を付与でき列情報を1からの並びに追加しているため）

            var results = new List<ReportBasicUnitPriceAggregateOutputEntity>();
            // Row count on the current page as SetPageNumber sees it before the loop increments
            // it. Starting at 0 means the row that sees 23 is the first one stamped page 2, so
            // page 1 holds 23 rows.
            int groupRowCount = 0;
            int pageNumber = 1;
            // Each header text is the configured value when its print flag is on, and an empty
            // string otherwise. The same values go into every row.
            var basicUnitPriceAggregateReportTitle = ReportSettingBasicUnitPriceAggregateEntity.IsBasicUnitPriceAggregateReportPrintTiTle ? ReportSettingBasicUnitPriceAggregateEntity.BasicUnitPriceAggregateReportTitle : string.Empty;
            var constructionName = ReportSettingBasicUnitPriceAggregateEntity.IsPrintConstructionName ? CoreContext.Construction.ConstructionName.Value : string.Empty;
            var companyName = ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.IsPrintCompanyName ? ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.CompanyName : string.Empty;
            var departmentName = ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.IsPrintSectionName ? ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.SectionName : string.Empty;
            var contactName = ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.IsPrintContactName ? ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.ContactName : string.Empty;
            var staffsName = ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.IsPrintStaffsName ? ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.StaffsName : string.Empty;
            // 集計項目
            var cagegoriesEntities = BasicUnitPriceAggregateUtility.GetCategories(CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData);
            // Category names in master order; a name's index here becomes its sort key. The
            // pipeline below pairs each item with its input position before filtering, so ThenBy
            // keeps input order within a classification. With summary printing off every key is 0,
            // so input order is kept throughout.
            var aggregateCategories = cagegoriesEntities.Select(r => r.BasicUnitPriceAggregateCategoryName).ToList();
            // 抽出→グループ化
            var groupedEntities = reportBasicUnitPriceAggregateItemEntities
                                    // 表示対象を抽出し、集計区分順位を付与（集計区分をソートするため）
                                    .Select((e, i) => new { Entity = e, Index = i, GroupNumber = GetAggregateCategoryOrder(e.AggregateCategoryName, aggregateCategories) })
                                    .Where(tuple => tuple.Entity.IsChecked)
                                    .OrderBy(tuple => tuple.GroupNumber)
                                    .ThenBy(tuple => tuple.Index)
                                    .Select(tuple => tuple.Entity);

            // 合計金額
            var totalAmount = ReportSettingBasicUnitPriceAggregateEntity.IsNotPrintUnitPrice ? default : groupedEntities.Sum(e => e.ActualPrice);

            // One subtotal template per classification, summing ActualPrice of its checked items.
            // Its page number stays default and is set when the template is copied into the
            // results. This and groupedEntities are deferred queries, so each lookup re-runs the
            // filter, sort and grouping. When unit prices are not printed the grand total is
            // zeroed, but these sums are not.
            var subTotalBasicUnitPriceAggregateOutputEntities = groupedEntities
                                                                    .GroupBy(e => e.AggregateCategoryName).Select
                                                                    (groupEntity =>
                                                                    new ReportBasicUnitPriceAggregateOutputEntity(
                                                                        basicUnitPriceAggregateReportTitle,
                                                                        constructionName,
                                                                        companyName,
                                                                        departmentName,
                                                                        contactName,
                                                                        staffsName,
                                                                        ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.IsPrintDate,
                                                                        SetAggregateCategoryName(groupEntity.First().AggregateCategoryName),
                                                                        AggregateCategoryNameSubTotal,
                                                                        string.Empty,
                                                                        string.Empty,
                                                                        default,
                                                                        string.Empty,
                                                                        default,
                                                                        groupEntity.Sum(e => e.ActualPrice),
                                                                        totalAmount,
                                                                        default,
                                                                        ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.IsPrintPage,
                                                                        true,
                                                                        ReportSettingBasicUnitPriceAggregateEntity.IsNotPrintUnitPrice
                                                                        )
                                                                    );

            // 順番を記録するための変数
            var tempAggregateCategory = SetAggregateCategoryName(groupedEntities.First().AggregateCategoryName);

            // グループ化されたデータを順に処理
            foreach (var entity in groupedEntities) {
                // 集計区分が切り替わったら小計を追加
                if (tempAggregateCategory != SetAggregateCategoryName(entity.AggregateCategoryName)) {
                    // This test reads tempAggregateCategory before the row's SetPageNumber call
                    // updates it, so the subtotal appended here belongs to the previous
                    // classification. With summary printing off every label is empty, so this
                    // branch never runs.
                    AddAggregateCategoryToResults(tempAggregateCategory, subTotalBasicUnitPriceAggregateOutputEntities, results);
                }

                // 実体を挿入
                var basicUnitPriceAggregateOutputEntity = new ReportBasicUnitPriceAggregateOutputEntity(
                    basicUnitPriceAggregateReportTitle,
                    constructionName,
                    companyName,
                    departmentName,
                    contactName,
                    staffsName,
                    ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.IsPrintDate,
                    SetAggregateCategoryName(entity.AggregateCategoryName),
                    entity.DisplayCode,
                    entity.Name,
                    entity.StandardName,
                    entity.ActualQuantity,
                    entity.Unit,
                    entity.UnitPrice.GetValueOrDefault(),
                    entity.ActualPrice,
                    totalAmount,
                    SetPageNumber(entity.AggregateCategoryName),
                    ReportSettingBasicUnitPriceAggregateEntity.ReportSettingEntity.IsPrintPage,
                    false,
                    ReportSettingBasicUnitPriceAggregateEntity.IsNotPrintUnitPrice
                    );
                results.Add(basicUnitPriceAggregateOutputEntity);
                // 集計区分を記録
                tempAggregateCategory = SetAggregateCategoryName(entity.AggregateCategoryName);
                // The increment comes after SetPageNumber has run for this row, so the next row's
                // page check counts this one.
                groupRowCount++;
            }

            // 最後のページの区分集計
            AddAggregateCategoryToResults(results.Last().AggregateCategory, subTotalBasicUnitPriceAggregateOutputEntities, results);

            return results;

            // Returns 0 for every item when summary printing is off, which leaves the stable
            // OrderBy keeping input order.
            int GetAggregateCategoryOrder(string aggregateCategoryName, List<string> aggregateCategories) {

                if (ReportSettingBasicUnitPriceAggregateEntity.IsPrintClassificationSummary) {

                    var index = aggregateCategories.IndexOf(aggregateCategoryName);
                    if (index == -1) {
                        // Unknown names sort after every listed one: with the master list [A, B],
                        // an unlisted category gets 2 and comes after B.
                        return aggregateCategories.Count;
                    }
                    return index;
                }
                else {
                    return 0;
                }
            }

            // グループの行数からページ番号を決定
            int SetPageNumber(string aggregateCategoryName) {

                // With summary printing on, a subtotal row is checked like a detail row. A detail
                // row of a new classification starts a new page and restarts the count at 0.
                if (ReportSettingBasicUnitPriceAggregateEntity.IsPrintClassificationSummary) {

                    // 小計行の場合は行数を初期化しない
                    if (aggregateCategoryName is string t && t == AggregateCategoryNameSubTotal) {

                        // Only the subtotal call passes this label in place of a category name; the
                        // subtotal row is counted after its page check, as detail rows are.
                    }
                    // 集計分類名称が異なれば初期化
                    else if (tempAggregateCategory != SetAggregateCategoryName(aggregateCategoryName)) {

                        // ページ番号を加算
                        pageNumber++;
                        // グループの行数を初期化
                        groupRowCount = 0;

                        // 集計分類名称を記憶
                        tempAggregateCategory = SetAggregateCategoryName(aggregateCategoryName);
                    }
                }

                // The count rises by one per check and resets when it reaches the limit (23 on
                // page 1, 24 after), so integer division equals 1 exactly at the limit. After a
                // reset, the row that triggered it keeps the new page and rows seeing 1 to 23
                // follow, giving 24 rows per later page.
                if (pageNumber == 1 ? groupRowCount / DetailRowCountPerPageAtFirstPage == 1 : groupRowCount / DetailRowCountPerPage == 1) {
                    // The row that reaches the limit is stamped with the new page number.
                    pageNumber++;
                    groupRowCount = 0;
                }

                return pageNumber;
            }

            // Builds the printed label with the 分類： prefix. With summary printing off the label is
            // empty for every item, so label changes are never detected.
            string SetAggregateCategoryName(string aggregateCategoryName) {
                if (!ReportSettingBasicUnitPriceAggregateEntity.IsPrintClassificationSummary) {
                    return string.Empty;
                }

                return "分類：" + aggregateCategoryName;
            }

            // Appends a copy of the matching subtotal template, numbered with the page that
            // applies at this point in the sequence. Does nothing when summary printing is off.
            void AddAggregateCategoryToResults(string aggregateCategory, IEnumerable<ReportBasicUnitPriceAggregateOutputEntity> subTotalBasicUnitPriceAggregateOutputEntities, List<ReportBasicUnitPriceAggregateOutputEntity> results) {

                if (!ReportSettingBasicUnitPriceAggregateEntity.IsPrintClassificationSummary) {
                    return;
                }

                // The lookup compares prefixed labels, which the templates also carry. Every label
                // passed in comes from a checked item, and the templates are grouped from those
                // same checked items.
                var subTotalBasicUnitPriceAggregateOutputEntity = subTotalBasicUnitPriceAggregateOutputEntities.First(e => e.AggregateCategory == aggregateCategory);

                var basicUnitPriceAggregateOutputEntity = new ReportBasicUnitPriceAggregateOutputEntity(
                        subTotalBasicUnitPriceAggregateOutputEntity.Title,
                        subTotalBasicUnitPriceAggregateOutputEntity.ConstructionName,
                        subTotalBasicUnitPriceAggregateOutputEntity.CompanyName,
                        subTotalBasicUnitPriceAggregateOutputEntity.DepartmentName,
                        subTotalBasicUnitPriceAggregateOutputEntity.ContactName,
                        subTotalBasicUnitPriceAggregateOutputEntity.StaffsName,
                        subTotalBasicUnitPriceAggregateOutputEntity.IsPrintDate,
                        subTotalBasicUnitPriceAggregateOutputEntity.AggregateCategory,
                        subTotalBasicUnitPriceAggregateOutputEntity.DisplayCodeAndTotal,
                        subTotalBasicUnitPriceAggregateOutputEntity.Name,
                        subTotalBasicUnitPriceAggregateOutputEntity.StandardName,
                        subTotalBasicUnitPriceAggregateOutputEntity.ActualQuantity,
                        subTotalBasicUnitPriceAggregateOutputEntity.Unit,
                        subTotalBasicUnitPriceAggregateOutputEntity.BaseUnitPrice,
                        subTotalBasicUnitPriceAggregateOutputEntity.ActualPrice,
                        subTotalBasicUnitPriceAggregateOutputEntity.TotalAmount,
                        SetPageNumber(AggregateCategoryNameSubTotal),
                        subTotalBasicUnitPriceAggregateOutputEntity.IsPrintPage,
                        subTotalBasicUnitPriceAggregateOutputEntity.IsSubTotal,
                        ReportSettingBasicUnitPriceAggregateEntity.IsNotPrintUnitPrice
                        );

                results.Add(basicUnitPriceAggregateOutputEntity);
                groupRowCount++;
            }
        }

        public void Dispose() {

        }
    }
}
