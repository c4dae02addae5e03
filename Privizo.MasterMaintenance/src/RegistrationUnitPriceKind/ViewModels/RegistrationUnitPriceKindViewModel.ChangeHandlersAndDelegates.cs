/*
 * Handles selection changes and user commands on the unit-price-kind registration page. Changing
 * the district clears every section's lists and selections, then reloads the unit price years.
 * Choosing a unit price year loads the registered links and candidate years for all sections, and
 * choosing a year inside a section loads that section's categories. The command methods add or
 * remove rows in the in-memory registered lists, write or delete price table standard links
 * directly through UnitPriceKindModel, and save all sections at once through
 * RegistrationUnitPriceKindModel after an optional warning. Basic unit price rows are kept in step
 * with BasicUnitPriceDisplayCodeStore, which feeds the display-code duplicate check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using Microsoft.Practices.Unity;
using Prism.Commands;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.MasterMaintenance.Entities;
using Privizo.MasterMaintenance.Models;
using Privizo.MasterMaintenance.Models.DuplicateChecks;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Bases;
using Privizo.MasterMaintenance.Pages.Common.ViewModels.Controls;
using Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls;
using Privizo.MasterMaintenance.Windows.CreateYears.Views;
using Privizo.MasterMaintenance.Windows.MessageBox.Views;

namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.ViewModels
{
    internal partial class RegistrationUnitPriceKindViewModel : BaseViewModel
    {
        #region IDestructible

        /// <summary>
        /// Detaches the ten selection-change handlers below from their reactive properties when the
        /// view model is finalized.
        /// </summary>
        ~RegistrationUnitPriceKindViewModel()
        {
            SelectedUnitPriceDistrict.PropertyChanged -= SelectedUnitPriceDistrict_PropertyChanged;
            SelectedUnitPriceYears.PropertyChanged -= SelectedUnitPriceYears_PropertyChanged;
            SelectedBasicUnitPriceYears.PropertyChanged -= SelectedBasicUnitPriceYears_PropertyChanged;
            SelectedMachineLossYears.PropertyChanged -= SelectedMachineLossYears_PropertyChanged;
            SelectedPriceTableStandard.PropertyChanged -= SelectedPriceTableStandard_PropertyChanged;
            SelectedPriceTableYears.PropertyChanged -= SelectedPriceTableYears_PropertyChanged;
            SelectedExpenseKindYears.PropertyChanged -= SelectedExpenseKindYears_PropertyChanged;
            SelectedStackAreaYears.PropertyChanged -= SelectedStackAreaYears_PropertyChanged;
            SelectedSiteClosingCorrectionYears.PropertyChanged -= SelectedSiteClosingCorrectionYears_PropertyChanged;
            SelectedReportYears.PropertyChanged -= SelectedReportYears_PropertyChanged;
        }

        #endregion

        #region INotifyChange

        /// <summary>
        /// Resets the whole page when the district changes, because every list below depends on the
        /// district's unit price years. For each section the collection is cleared before its
        /// selection is set to null.
        /// </summary>
        private void SelectedUnitPriceDistrict_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UnitPriceYears.Value.Clear();
            SelectedUnitPriceYears.Value = null;
            RegisteredBasicUnitPrices.Value.Clear();
            SelectedRegisteredBasicUnitPrice.Value = null;
            BasicUnitPriceYears.Value.Clear();
            SelectedBasicUnitPriceYears.Value = null;
            BasicUnitPriceCategories.Value.Clear();
            SelectedBasicUnitPriceCategory.Value = null;
            RegisteredMachineLosses.Value.Clear();
            SelectedRegisteredMachineLoss.Value = null;
            MachineLossYears.Value.Clear();
            SelectedMachineLossYears.Value = null;
            MachineLossCategories.Value.Clear();
            SelectedMachineLossCategory.Value = null;
            PriceTableStandards.Value.Clear();
            SelectedPriceTableStandard.Value = null;
            AllRegisteredPriceTableStandards.Value.Clear();
            RegisteredPriceTableStandards.Value.Clear();
            SelectedRegisteredPriceTableStandard.Value = null;
            PriceTableYears.Value.Clear();
            SelectedPriceTableYears.Value = null;
            PriceTableOrdererCategories.Value.Clear();
            SelectedPriceTableOrdererCategory.Value = null;
            RegisteredExpenseKinds.Value.Clear();
            SelectedRegisteredExpenseKind.Value = null;
            ExpenseKindYears.Value.Clear();
            SelectedExpenseKindYears.Value = null;
            ExpenseKindCategories.Value.Clear();
            SelectedExpenseKindCategory.Value = null;
            RegisteredStackAreas.Value.Clear();
            SelectedRegisteredStackArea.Value = null;
            StackAreaYears.Value.Clear();
            SelectedStackAreaYears.Value = null;
            StackAreaOrdererCategories.Value.Clear();
            SelectedStackAreaOrdererCategory.Value = null;
            RegisteredCorrections.Value.Clear();
            SelectedRegisteredCorrection.Value = null;
            Corrections.Value.Clear();
            SelectedCorrection.Value = null;
            RegisteredSiteClosingCorrections.Value.Clear();
            SelectedRegisteredSiteClosingCorrection.Value = null;
            SiteClosingCorrectionYears.Value.Clear();
            SelectedSiteClosingCorrectionYears.Value = null;
            SiteClosingCorrectionOrdererCategories.Value.Clear();
            SelectedSiteClosingCorrectionOrdererCategory.Value = null;
            RegisteredExpenseKindAggregates.Value.Clear();
            SelectedRegisteredExpenseKindAggregate.Value = null;
            ExpenseKindAggregates.Value.Clear();
            SelectedExpenseKindAggregate.Value = null;
            RegisteredReports.Value.Clear();
            SelectedRegisteredReport.Value = null;
            ReportYears.Value.Clear();
            SelectedReportYears.Value = null;
            ReportCategories.Value.Clear();
            SelectedReportCategory.Value = null;
            // GetUnitPriceYears runs last, so the new district's years go into a page whose
            // dependent lists are already empty.
            GetUnitPriceYears();
        }

        /// <summary>
        /// Loads everything keyed by the chosen unit price year and revision. The registered links
        /// of every section are fetched first, and each section's candidate year list after that.
        /// </summary>
        private void SelectedUnitPriceYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CreateBasicUnitPriceDisplayCodeDuplicateChackData();
            GetUnitPriceKindsToBasicUnitPrices();
            GetUnitPriceKindsToMachineLosses();
            GetUnitPriceKindsToPriceTableStandards();
            GetUnitPriceKindsToPriceTables();
            GetUnitPriceKindsToExpenseKinds();
            GetUnitPriceKindsToStackAreas();
            GetUnitPriceKindsToCorrections();
            GetUnitPriceKindsToSiteClosingCorrections();
            GetUnitPriceKindsToExpenseKindAggregates();
            GetUnitPriceKindsToReports();

            GetBasicUnitPriceYears();
            GetMachineLossYears();
            GetPriceTableYears();
            GetExpenseKindYears();
            GetStackAreaYears();
            GetCorrectionYears();
            GetSiteClosingCorrectionYears();
            GetExpenseKindAggregateYears();
            GetReportYears();
        }

        /// <summary>
        /// This handler and the other section year handlers below each reload only the category or
        /// orderer-category list of their own section for the newly chosen year.
        /// </summary>
        private void SelectedBasicUnitPriceYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GetBasicUnitPriceCategories();
        }

        private void SelectedMachineLossYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GetMachineLossCategories();
        }

        /// <summary>
        /// Choosing a different price table standard re-extracts the price table links that belong
        /// to it.
        /// </summary>
        private void SelectedPriceTableStandard_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ExtractUnitPriceKindsToPriceTables();
        }

        private void SelectedPriceTableYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GetPriceTableOrdererCategories();
        }

        private void SelectedExpenseKindYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GetExpenseKindCategories();
        }

        private void SelectedStackAreaYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GetStackAreaOrdererCategories();
        }

        private void SelectedSiteClosingCorrectionYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GetSiteClosingCorrectionOrdererCategories();
        }

        private void SelectedReportYears_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GetReportCategories();
        }

        #endregion

        #region デリゲート

        /// <summary>
        /// Adds a price table standard link for a year and month chosen in the CreateYearsView
        /// dialog. Comparing the nullable result with true means a cancelled dialog, or one closed
        /// without a result, does nothing.
        /// </summary>
        private void EntryPriceTableStandard()
        {
            var createYearsView = new CreateYearsView();
            if (createYearsView.ShowDialog() == true)
            {
                // The year and month are read from the dialog's combo boxes as strings and are
                // used both for the revision lookup and for the stored link.
                var selectedYear = createYearsView.cbYears.SelectedValue.ToString();
                var selectedMonth = createYearsView.cbMonths.SelectedValue.ToString();

                var model = new UnitPriceKindModel();
                // The revision comes from the model's maximum-revision query, keyed by the unit
                // price district, year, month and revision plus the chosen standard year and
                // month.
                var revision = model.GetUnitPriceKindsToPriceTableStandardsMaxRevision(SelectedUnitPriceDistrict.Value.Key, SelectedUnitPriceYears.Value.Year, SelectedUnitPriceYears.Value.Month, SelectedUnitPriceYears.Value.Revision, selectedYear, selectedMonth);
                // The first standard added for a unit price year becomes the default: isDefault is
                // true only when PriceTableStandards is empty before the insert.
                var isDefault = !PriceTableStandards.Value.Any();

                model.EntryUnitPriceKindsToPriceTableStandards(new MariaDB.DBEntities.UnitPriceKindToPriceTableStandardDBEntity
                {
                    UnitPriceDistrictCode = SelectedUnitPriceDistrict.Value.Key,
                    UnitPriceYear = SelectedUnitPriceYears.Value.Year,
                    UnitPriceMonth = SelectedUnitPriceYears.Value.Month,
                    UnitPriceRevision = SelectedUnitPriceYears.Value.Revision,
                    PriceTableStandardYear = selectedYear,
                    PriceTableStandardMonth = selectedMonth,
                    PriceTableStandardRevision = revision,
                    IsDefault = isDefault
                });

                // Reloads the standards from the model, then selects the row that matches the new
                // year, month and revision. If no row matches, FirstOrDefault leaves the selection
                // null.
                GetUnitPriceKindsToPriceTableStandards();

                SelectedPriceTableStandard.Value = PriceTableStandards.Value.Where(x => x.Year == selectedYear && x.Month == selectedMonth && x.Revision == revision)
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// Deletes the selected price table standard link and its price table links in the model,
        /// then mirrors the removal in the in-memory lists.
        /// </summary>
        private void DeletePriceTableStandard()
        {
            if (SelectedPriceTableStandard.Value == null)
                return;

            // Both removals use the same key: the unit price district, year, month and revision
            // plus the standard's own year, month and revision.
            var model = new UnitPriceKindModel();
            model.RemoveUnitPriceKindsToPriceTableStandards(SelectedUnitPriceDistrict.Value.Key, SelectedUnitPriceYears.Value.Year, SelectedUnitPriceYears.Value.Month, SelectedUnitPriceYears.Value.Revision, SelectedPriceTableStandard.Value.Year, SelectedPriceTableStandard.Value.Month, SelectedPriceTableStandard.Value.Revision);
            model.RemoveUnitPriceKindsToPriceTables(SelectedUnitPriceDistrict.Value.Key, SelectedUnitPriceYears.Value.Year, SelectedUnitPriceYears.Value.Month, SelectedUnitPriceYears.Value.Revision, SelectedPriceTableStandard.Value.Year, SelectedPriceTableStandard.Value.Month, SelectedPriceTableStandard.Value.Revision);

            // ToArray takes a snapshot of the matching entries. Removing from the collection while
            // the Where query is still enumerating it would throw InvalidOperationException.
            foreach (var item in AllRegisteredPriceTableStandards.Value
                .Where(x => x.PriceTableStandardYear == SelectedPriceTableStandard.Value.Year && x.PriceTableStandardMonth == SelectedPriceTableStandard.Value.Month && x.PriceTableStandardRevision == SelectedPriceTableStandard.Value.Revision)
                .ToArray())
            {
                AllRegisteredPriceTableStandards.Value.Remove(item);
            }

            // The displayed list is cleared before the reload, so no rows of the deleted standard
            // remain.
            RegisteredPriceTableStandards.Value.Clear();
            GetUnitPriceKindsToPriceTableStandards();

            // After a delete, the selection falls back to the first remaining standard, or to null
            // when none is left.
            if (!PriceTableStandards.Value.Any())
            {
                SelectedPriceTableStandard.Value = null;
                return;
            }
            else
            {
                SelectedPriceTableStandard.Value = PriceTableStandards.Value.FirstOrDefault();
            }
        }

        /// <summary>
        /// Leaves the page for the main menu. KeepAlive is cleared first, so it is already false
        /// when the region handles the navigation request.
        /// </summary>
        private void Return()
        {
            KeepAlive = false;
            RegionManager.RequestNavigate("MainRegion", "MainMenuView");
        }

        /// <summary>
        /// 登録処理
        /// </summary>
        /// <remarks>
        /// エンティティを作成し、モデルに向かって登録処理に進む。
        /// 結果に応じてエラー内容を出力。
        /// </remarks>
        private void Entry()
        {
            // One entity is built per section. The same nine instances go to both the check and
            // the save, so what the user is warned about is exactly what gets stored.
            var UnitPriceKindToBasicUnitPriceEntity = CreateUnitPriceKindToBasicUnitPriceEntity();
            var UnitPriceKindToMachineLossEntity = CreateUnitPriceKindToMachineLossEntity();
            var UnitPriceKindToPriceTableEntity = CreateUnitPriceKindToPriceTableEntity();
            var UnitPriceKindToExpenseKindEntity = CreateUnitPriceKindToExpenseKindEntity();
            var UnitPriceKindToStackAreaEntity = CreateUnitPriceKindToStackAreaEntity();
            var UnitPriceKindToCorrectionEntity = CreateUnitPriceKindToCorrectionEntity();
            var UnitPriceKindToSiteClosingCorrectionEntity = CreateUnitPriceKindToSiteClosingCorrectionEntity();
            var UnitPriceKindToExpenseKindAggregateEntity = CreateUnitPriceKindToExpenseKindAggregateEntity();
            var UnitPriceKindToReportEntity = CreateUnitPriceKindToReportEntity();

            RegistrationUnitPriceKindModel model = new RegistrationUnitPriceKindModel(
                SelectedUnitPriceDistrict.Value.Key,
                SelectedUnitPriceYears.Value.Year,
                SelectedUnitPriceYears.Value.Month,
                SelectedUnitPriceYears.Value.Revision
                );

            // The check result's HasError means at least one section has unset data. Its text is
            // appended to the warning under the detail heading.
            var checkResult = model.CheckEnableEntityUnitKind(
                UnitPriceKindToBasicUnitPriceEntity,
                UnitPriceKindToMachineLossEntity,
                UnitPriceKindToPriceTableEntity,
                UnitPriceKindToExpenseKindEntity,
                UnitPriceKindToStackAreaEntity,
                UnitPriceKindToCorrectionEntity,
                UnitPriceKindToSiteClosingCorrectionEntity,
                UnitPriceKindToExpenseKindAggregateEntity,
                UnitPriceKindToReportEntity);

            if (checkResult.HasError())
            {
                var sb = new System.Text.StringBuilder();
                var returnCode = Environment.NewLine;
                sb.Append(
                    $"未設定のデータがあります{returnCode}このまま登録を行いますか？{returnCode}{returnCode}[警告詳細]{returnCode}{checkResult}");

                // Only an explicit Yes continues. No, or closing the box, returns without saving
                // anything.
                var r = System.Windows.MessageBox.Show(sb.ToString(), "警告", System.Windows.MessageBoxButton.YesNo,
                    System.Windows.MessageBoxImage.Warning);
                if (r != System.Windows.MessageBoxResult.Yes)
                    return;
            }

            // The save result is always reported in a MessageBoxView: the error text when HasError
            // is true, otherwise a success message.
            var result = model.EntryUnitPriceKind(
                            UnitPriceKindToBasicUnitPriceEntity,
                            UnitPriceKindToMachineLossEntity,
                            UnitPriceKindToPriceTableEntity,
                            UnitPriceKindToExpenseKindEntity,
                            UnitPriceKindToStackAreaEntity,
                            UnitPriceKindToCorrectionEntity,
                            UnitPriceKindToSiteClosingCorrectionEntity,
                            UnitPriceKindToExpenseKindAggregateEntity,
                            UnitPriceKindToReportEntity
                            );

            var messageBoxVM = new System.Text.StringBuilder();
            if (result.HasError())
            {
                var returnCode = Environment.NewLine;
                messageBoxVM.Append($"エラーが発生しました{returnCode}{returnCode}[エラー内容]{returnCode}{result}");
            }
            else
            {
                messageBoxVM.Append("正常に終了しました");
            }

            // The result box is modal, so Entry returns only after the user closes it.
            var messageBoxView = new MessageBoxView("Privizo", messageBoxVM.ToString());
            messageBoxView.ShowDialog();
        }

        /// <summary>
        /// 基本単価の追加処理
        /// </summary>
        private void AddBasicUnitPrice()
        {
            //基本単価が既に作成されているならアラートを表示
            if (RegisteredBasicUnitPrices.Value.Where(x =>
                        x.BasicUnitPriceYear == SelectedBasicUnitPriceYears.Value.Year
                        && x.BasicUnitPriceMonth == SelectedBasicUnitPriceYears.Value.Month
                        && x.BasicUnitPriceRevision == SelectedBasicUnitPriceYears.Value.Revision
                        && x.BasicUnitPriceCategoryCode == SelectedBasicUnitPriceCategory.Value.Key
                    ).Count() != 0)
            {
                // An exact match on year, month, revision and category stops here, so an edit that
                // would change nothing is refused. Later code can only replace a row with a
                // different year, month or revision.
                var messageBoxVM = new MessageBoxView("Privizo", "既に追加されています");
                messageBoxVM.ShowDialog();
                return;
            }

            //一時表示用リスト
            var list = new ObservableCollection<UnitPriceKindToBasicUnitPriceListItemViewModel>();
            // The snapshot holds the same item objects in the same order. It is used to put the
            // list back if the user cancels an edit.
            foreach (var item in RegisteredBasicUnitPrices.Value)
            {
                list.Add(item);
            }

            //どのリストに挿入すればよいのか初期化
            var insertIndex = RegisteredBasicUnitPrices.Value.Count();

            //更新なら、事前に挿入位置確定と削除
            var isEdit = false;
            // An edit means a row is selected and it has the same category as the one being added.
            // Example: with three rows and row 1 selected, insertIndex becomes 1 and row 1 is
            // removed, leaving two rows. A plain add keeps insertIndex at 3, the end of the list.
            if (SelectedRegisteredBasicUnitPrice.Value != null && SelectedRegisteredBasicUnitPrice.Value.BasicUnitPriceCategoryCode == SelectedBasicUnitPriceCategory.Value.Key)
            {
                isEdit = true;
                insertIndex = RegisteredBasicUnitPrices.Value.IndexOf(SelectedRegisteredBasicUnitPrice.Value);
                // RemoveBasicUnitPrice removes the row from both the list and the store and sets
                // the selection to null, which is why the selection is restored after the insert
                // below.
                RemoveBasicUnitPrice();
            }

            //比較用の重複チェッカ用クラスを作成
            var basicUnitPriceCategoryDuplicateChecker = new BasicUnitPriceDisplayCodeDuplicateChecker(
                SelectedBasicUnitPriceYears.Value.Year,
                SelectedBasicUnitPriceYears.Value.Month,
                SelectedBasicUnitPriceYears.Value.Revision,
                SelectedBasicUnitPriceCategory.Value.Key,
                RegisteredBasicUnitPrices.Value.Select(x => new UnitPriceKindToBasicUnitPriceCategory(
                                                                SelectedUnitPriceDistrict.Value.Key,
                                                                SelectedUnitPriceYears.Value.Year,
                                                                SelectedUnitPriceYears.Value.Month,
                                                                SelectedUnitPriceYears.Value.Revision,
                                                                x.BasicUnitPriceYear,
                                                                x.BasicUnitPriceMonth,
                                                                x.BasicUnitPriceRevision,
                                                                x.BasicUnitPriceCategoryCode
                                                                )
                                                    )
                                                    .ToArray()
                ).GetAlertMessage();

            //重複チェックに引っかかってるならユーザーに確認する
            if (!string.IsNullOrEmpty(basicUnitPriceCategoryDuplicateChecker))
            {
                // The checker compares the chosen year, month, revision and category with the
                // remaining registered rows. This branch is reached only when it returns a
                // message; a null or empty message adds the row without asking.
                var messageBoxVM = new YesNoMessageBoxView("Privizo", basicUnitPriceCategoryDuplicateChecker);
                messageBoxVM.ShowDialog();

                // Declining an edit restores the removed row's store entry and swaps the snapshot
                // back in, so the list regains its original rows and order. Declining a plain add
                // simply abandons it.
                if (messageBoxVM.MessageBoxResult != System.Windows.MessageBoxResult.Yes)
                {
                    if (isEdit)
                    {
                        // list[insertIndex] is the row that was being edited, because the snapshot
                        // was taken before the removal.
                        BasicUnitPriceDisplayCodeStore.Add(list[insertIndex].BasicUnitPriceYear, list[insertIndex].BasicUnitPriceMonth, list[insertIndex].BasicUnitPriceRevision, list[insertIndex].BasicUnitPriceCategoryCode);
                        RegisteredBasicUnitPrices.Value = list;
                    }

                    var _messageBoxVM = new MessageBoxView("Privizo", "ユーザー選択による処理の中止");
                    _messageBoxVM.ShowDialog();
                    return;
                }
            }

            //登録済みの基本単価を更新
            RegisteredBasicUnitPrices.Value.Insert(insertIndex, new UnitPriceKindToBasicUnitPriceListItemViewModel(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision, SelectedBasicUnitPriceCategory.Value.Key, SelectedBasicUnitPriceCategory.Value.Value));

            //更新なら、差し替えた項目を選択状態にする
            if (isEdit)
            {
                // Reselects the replacement row at the same position, since the removal step
                // cleared the selection.
                SelectedRegisteredBasicUnitPrice.Value = RegisteredBasicUnitPrices.Value[insertIndex];
            }

            // Records the new row in the display-code store. Together with the removal in
            // RemoveBasicUnitPrice, this keeps the store matching the registered list.
            BasicUnitPriceDisplayCodeStore.Add(SelectedBasicUnitPriceYears.Value.Year, SelectedBasicUnitPriceYears.Value.Month, SelectedBasicUnitPriceYears.Value.Revision, SelectedBasicUnitPriceCategory.Value.Key);
        }

        /// <summary>
        /// 基本単価の削除処理
        /// </summary>
        private void RemoveBasicUnitPrice()
        {
            // Does nothing when no row is selected. The store entry is removed first, using the
            // row's own year, month, revision and category, and the selection is cleared last
            // because the earlier steps read it.
            if (SelectedRegisteredBasicUnitPrice.Value == null)
                return;

            BasicUnitPriceDisplayCodeStore.Remove(SelectedRegisteredBasicUnitPrice.Value.BasicUnitPriceYear, SelectedRegisteredBasicUnitPrice.Value.BasicUnitPriceMonth, SelectedRegisteredBasicUnitPrice.Value.BasicUnitPriceRevision, SelectedRegisteredBasicUnitPrice.Value.BasicUnitPriceCategoryCode);
            RegisteredBasicUnitPrices.Value.Remove(SelectedRegisteredBasicUnitPrice.Value);
            SelectedRegisteredBasicUnitPrice.Value = null;
        }

        /// <summary>
        /// 機械損料の追加処理
        /// </summary>
        private void AddMachineLoss()
        {
            //機械損料が既に作成されているならアラートを表示
            if (RegisteredMachineLosses.Value.Where(x =>
                        x.MachineLossYear == SelectedMachineLossYears.Value.Year
                        && x.MachineLossMonth == SelectedMachineLossYears.Value.Month
                        && x.MachineLossRevision == SelectedMachineLossYears.Value.Revision
                        && x.MachineLossCategoryCode == SelectedMachineLossCategory.Value.Key
                    ).Count() != 0)
            {
                // As for basic unit prices, an identical year, month, revision and category is
                // refused with a message.
                var messageBoxVM = new MessageBoxView("Privizo", "既に追加されています");
                messageBoxVM.ShowDialog();
                return;
            }

            RegisteredMachineLosses.Value = new ObservableCollection<UnitPriceKindToMachineLossListItemViewModel>();
            RegisteredMachineLosses.Value.Add(new UnitPriceKindToMachineLossListItemViewModel(SelectedMachineLossYears.Value.Year, SelectedMachineLossYears.Value.Month, SelectedMachineLossYears.Value.Revision, SelectedMachineLossCategory.Value.Key, SelectedMachineLossCategory.Value.Value));
        }

        /// <summary>
        /// 機械損料の削除処理
        /// </summary>
        private void RemoveMachineLoss()
        {
            // Does nothing when no row is selected. Otherwise it removes the row from the
            // in-memory list only and clears the selection.
            if (SelectedRegisteredMachineLoss.Value == null)
                return;

            RegisteredMachineLosses.Value.Remove(SelectedRegisteredMachineLoss.Value);
            SelectedRegisteredMachineLoss.Value = null;
        }

        #endregion
    }
}
