/*
 * Shows the current construction's expense breakdown as a grid with one row per combined item and
 * one column per area, and keeps the grid in step with price edits. LoadExpenseItems works out the
 * operation mode from the expense's areas. It then rebuilds the header and row view models and
 * wires each cell's PriceChanged to one of two handlers. Ordinary cells pass their new price to
 * their own area. The construction-price row instead spreads the difference over rows that carry
 * an adjustment sequence, and flags the cell when the spread fails. Both handlers end with
 * CalculateAll and a full reload, and navigation attaches or detaches the manager's Reflected
 * event, which reruns Initialize.
 */
using ActiproSoftware.Windows.Controls.Docking;
using Microsoft.Practices.Unity;
using Prism.Interactivity.InteractionRequest;
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Expenses;
using Privizo.Function.ReportSetting.View;
using Privizo.Function.ReportSupport.Construction.Model;
using Privizo.Function.ReportSupport.Construction.View;
using Privizo.Pages.ExpenseDetails.View;
using Privizo.Pages.ExpenseDetails.ViewModel;
using Privizo.Pages.ReportExpenseDetails.View;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Privizo.Pages.ReportExpenseDetails.ViewModel
{
    /// <summary>
    /// KeepAlive keeps this view model in the region after navigating away, so its grid and
    /// reactive properties survive until the region removes it.
    /// </summary>
    [RegionMemberLifetime(KeepAlive = true)]
    public class ReportExpenseDetailsViewModel : Prism.Mvvm.BindableBase, INavigationAware, IDisposable
    {
        #region Properties

        /// <summary>
        /// Read through the application-wide construction manager on every access, so the grid
        /// always works on whichever construction that manager currently holds.
        /// </summary>
        public ExpenseEntity Expense { get => App.RpReportConstructionManager.Value.Construction.Expense; }

        /// <summary>
        /// 単体及び合算工事を含めた全ての工事工種
        /// </summary>
        public IEnumerable<ExpenseTargetAreaEntity> AllAreas
        {
            // The order of this sequence defines the column order. In combined mode column 0 is
            // the combined area and the target areas follow, so a cell's index in a row's
            // ExpenseItems is also its area's index here.
            get
            {
                if (RpReportExpenseDetailsOperationMode.Value == ReportExpenseDetailsOperationMode.SingleConstruction)
                {
                    return Expense.ExpenseTargetAreas;
                }

                if (RpReportExpenseDetailsOperationMode.Value == ReportExpenseDetailsOperationMode.CombinedConstruction)
                {
                    return new[] { Expense.CombinedArea }.Concat(Expense.ExpenseTargetAreas);
                }

                // Any other mode yields no areas, which would leave rows without columns.
                return Enumerable.Empty<ExpenseTargetAreaEntity>();
            }
        }

        #region 工事入力書　表示用変数

        /// <summary>
        /// Raised with no content at the end of every reload to tell the bound view that
        /// HeaderItems and OverallExpenseItems have been rebuilt.
        /// </summary>
        public InteractionRequest<Confirmation> OverallExpenseItemsUpdateRequest { get; } = new();

        public ReactiveCommand RcInitialize { get; } = new();

        public ReactiveCommand RcDocumentCopy { get; } = new();

        public ReactiveCommand RcOpenSupportWindow { get; } = new();

        public ReactiveCommand RcDisplayConstructionExpenseDetailPanel { get; } = new();

        /// <summary>
        /// 工事入力書の内訳書に含まれる項目ビューモデル
        /// </summary>
        public ObservableCollection<CombinedHeaderViewModel> HeaderItems { get; } = new();

        /// <summary>
        /// 工事入力書の内訳書に含まれるリスト全項目リスト
        /// </summary>
        public ObservableCollection<OverallReportExpenseItemViewModel> OverallExpenseItems { get; } = new();

        #endregion 工事入力書　表示用変数

        /// <summary>
        /// 集計表Window起動時設定フラグ
        /// </summary>
        public static ReactivePropertySlim<bool> RpIsAggregatePanelVisible { get; } = new(false);

        /// <summary>
        /// 補正支援ツールの起動可否
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnableOpenWindow { get; } = new(false);

        /// <summary>
        /// 箇所書き参照モードプロパティ
        /// </summary>
        public ReactivePropertySlim<ReportExpenseDetailsOperationMode> RpReportExpenseDetailsOperationMode { get; } = new();

        /// <summary>
        /// 補正支援ツールが使用可能か
        /// </summary>
        public ReactivePropertySlim<bool> RpCanUseAdjustmentSupport { get; } = new();

        /// <summary>
        /// 施工条件の読み込みコマンド
        /// </summary>
        public ReactiveCommand RcOpenReportSettingWindow { get; } = new();

        /// <summary>
        /// 共通費+一般管理費取扱
        /// </summary>
        public ReactivePropertySlim<CombineType> RpCombineType { get; private set; }

        /// <summary>
        /// Copied on each reload from whether the expense's site closing correction state has data.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSiteClosingCorrectionVisibility { get; private set; }

        /// <summary>
        /// Copied on each reload from the IsTarget value of the same site closing correction state.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsSiteClosingCorrectionState { get; private set; }

        public string ConstructionName
        {
            get
            {
                // Taken from the shared core context rather than from Expense.
                return CoreContext.Construction.ConstructionName.Value;
            }
        }

        #endregion Properties

        /// <summary>
        /// The grid is filled by Initialize (RcInitialize, or a reflected construction), not here.
        /// </summary>
        public ReportExpenseDetailsViewModel()
        {
            RpCombineType = new ReactivePropertySlim<CombineType>();
            RpIsSiteClosingCorrectionVisibility = new ReactivePropertySlim<bool>(false);
            RpIsSiteClosingCorrectionState = new ReactivePropertySlim<bool>(false);

            RcInitialize.Subscribe(Initialize);
            RcDocumentCopy.Subscribe(ReportDocumentManager.DocumentCopy);
            RcOpenSupportWindow.Subscribe(OpenSupportWindow);
            RcOpenReportSettingWindow.Subscribe(OpenReportSetting);
        }

        #region  Methods

        /// <summary>
        /// Recalculates the whole expense before building view models, so the grid shows computed
        /// totals rather than stale ones.
        /// </summary>
        public void Initialize()
        {
            Expense.CalculateAll();
            LoadExpenseItems();
        }

        /// <summary>
        /// Handler for the manager's Reflected event, attached only between OnNavigatedTo and
        /// OnNavigatedFrom.
        /// </summary>
        public void Construction_Reflected(object sender, EventArgs e)
        {
            Initialize();
        }

        /// <summary>
        /// Handles edits of every cell outside the construction-price row: the new price goes only
        /// to the area of the cell's own column, and no difference is spread.
        /// </summary>
        private void ExpenseItem_PriceChanged(object sender, EventArgs e)
        {
            var expenseItem = (ExpenseItemViewModel)sender;

            if (RpReportExpenseDetailsOperationMode.Value == ReportExpenseDetailsOperationMode.SingleConstruction)
            {
                // In single mode there is one target area and one column, so the first area is the
                // cell's area.
                var Area = Expense.ExpenseTargetAreas.First();
                Area.CalculateNewParameter(new ExpenseItemEntity[] { expenseItem.ToEntity(true) });
            }
            else if (RpReportExpenseDetailsOperationMode.Value == ReportExpenseDetailsOperationMode.CombinedConstruction)
            {
                // The cell's position in its row equals its area's position in AllAreas. The
                // sender must belong to some row, because a null from FirstOrDefault would be
                // dereferenced.
                var index = OverallExpenseItems.FirstOrDefault(x => x.ExpenseItems.Contains(expenseItem)).ExpenseItems.IndexOf(expenseItem);
                var Area = AllAreas.ElementAt(index);
                Area.CalculateNewParameter(new ExpenseItemEntity[] { expenseItem.ToEntity(true) });
            }

            // Any cell still flagged by an earlier failed construction-price adjustment has its
            // flag cleared before the recalculation.
            var errorItems = OverallExpenseItems.Where(x => x.ExpenseItems.Any(a => a.IsConstructionPriceAdjustmentError.Value));
            if (errorItems.Any())
            {
                foreach (var item in errorItems)
                {
                    foreach (var err in item.ExpenseItems.Where(x => x.IsConstructionPriceAdjustmentError.Value)) err.IsConstructionPriceAdjustmentError.Value = false;
                }
            }

            // The reload rebuilds all row view models, so the cell that raised this event is
            // replaced.
            Expense.CalculateAll();
            LoadExpenseItems();
        }

        /// <summary>
        /// 請負見積額・工事書き上げ見積額値変更時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ConstructionPrice_PriceChanged(object sender, EventArgs e)
        {
            //アラートフラグを有効にするかどうかの判定
            bool isAdjustmentError = false;

            //EventがRaiseしたExpenseItemViewModel
            var senderExpenseItem = (ExpenseItemViewModel)sender;

            //同じ補正有り項目IDのExpenseItemViewModelのリスト
            var adjustmentItems = OverallExpenseItems.Where(x => x.ExpenseItems.Any(a => a.ConstructionPriceAdjustmentSequence > 0));

            //Sender ExpenseItemのインデックス
            var senderLevelId = OverallExpenseItems.FirstOrDefault(x => x.ExpenseItems.Contains(senderExpenseItem)).ExpenseItems.IndexOf(senderExpenseItem);

            // The area count, not the operation mode, chooses the path. One area uses column 0,
            // several areas map the sender's column through AllAreas (column 0 being the combined
            // area), and no area throws NotSupportedException.
            if (Expense.ExpenseTargetAreas.Count == 1)
            {
                isAdjustmentError = AdjustmentExpanse(Expense.ExpenseTargetAreas.First());
            }
            else if (Expense.ExpenseTargetAreas.Count > 1)
            {
                var Area = AllAreas.ElementAt(senderLevelId);
                if (Area.IsCombinedArea)
                {
                    isAdjustmentError = AdjustmentCombinedExpanse(Area, senderLevelId);
                }
                else
                {
                    isAdjustmentError = AdjustmentExpanse(Area, senderLevelId);
                }
            }
            else
            {
                throw new NotSupportedException();
            }

            // Recalculation and reload run even when the adjustment failed.
            Expense.CalculateAll();
            LoadExpenseItems();

            if (isAdjustmentError)
            {
                // The flag is set after the reload, on the new construction-price cell at the
                // sender's column, because the reload replaced the view model that raised the
                // event.
                OverallExpenseItems.First(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice).ExpenseItems[senderLevelId].IsConstructionPriceAdjustmentError.Value = true;
            }

            // 単体工事の補正有り項目へ差額を配分する
            bool AdjustmentExpanse(ExpenseTargetAreaEntity area, int expenseItemsIndex = 0)
            {
                // adjustmentItems is a deferred query over OverallExpenseItems. It is evaluated
                // here, before LoadExpenseItems clears the rows, and keeps every row in which some
                // column has a sequence above zero.
                if (adjustmentItems.Any())
                {
                    var newItems = new List<ExpenseItemEntity>();
                    newItems.Add(senderExpenseItem.ToEntity(true));

                    // On an increase, the whole difference goes to the row with the lowest
                    // adjustment sequence in this column. Example: sender source 1000 raised to
                    // 1200 and target source 300 gives the target 500.
                    if (senderExpenseItem.Price.Value > senderExpenseItem.SourcePrice)
                    {
                        var targetSequence = adjustmentItems.Min(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence);
                        var targetItem = adjustmentItems.First(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence == targetSequence).ExpenseItems[expenseItemsIndex];
                        var difference = senderExpenseItem.Price.Value - senderExpenseItem.SourcePrice;
                        newItems.Add(targetItem.ToEntity(targetItem.SourcePrice + difference));
                        area.CalculateNewParameter(newItems.ToArray());
                        return false;
                    }

                    // On a decrease, the shortfall is taken from rows in sequence order 1, 2, … up
                    // to the largest sequence. No row is pushed below its minimum, which is
                    // SourcePrice times ConstructionPriceAdjustmentMinimumLimit, truncated to a
                    // whole number by ToInt64.
                    if (senderExpenseItem.Price.Value < senderExpenseItem.SourcePrice)
                    {
                        var remaining = senderExpenseItem.SourcePrice - senderExpenseItem.Price.Value;

                        for (var i = 1; i < adjustmentItems.Select(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence).Max() + 1; i++)
                        {
                            if (remaining == decimal.Zero)
                            {
                                break;
                            }

                            // The row is matched on this column's sequence and its cell is taken
                            // from this column; a sequence number absent from this column is
                            // skipped.
                            var row = adjustmentItems.FirstOrDefault(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence == i);
                            if (row == null)
                            {
                                continue;
                            }

                            var item = row.ExpenseItems[expenseItemsIndex];
                            long minimumPrice = decimal.ToInt64(item.SourcePrice * (decimal)item.ConstructionPriceAdjustmentMinimumLimit);
                            decimal adjustedPrice;

                            // Example: remaining 300. Row 1 has source 500 and limit 0.8, so its
                            // minimum is 400; it drops to 400 and remaining becomes 200. Row 2 has
                            // source 1000 and limit 0.5, so its minimum is 500; 800 exceeds that,
                            // so it becomes 800 and remaining becomes 0.
                            if (item.SourcePrice - remaining > minimumPrice)
                            {
                                adjustedPrice = item.SourcePrice - remaining;
                                remaining = decimal.Zero;
                            }
                            else
                            {
                                adjustedPrice = minimumPrice;
                                remaining -= item.SourcePrice - minimumPrice;
                            }

                            newItems.Add(item.ToEntity(adjustedPrice));
                        }

                        // If the rows together cannot absorb the shortfall, the area is
                        // recalculated with an empty array. Neither the sender's new price nor any
                        // partial spread is handed over, and true makes the caller flag the cell.
                        if (remaining != decimal.Zero)
                        {
                            area.CalculateNewParameter(Array.Empty<ExpenseItemEntity>());
                            return true;
                        }

                        area.CalculateNewParameter(newItems.ToArray());
                        return false;
                    }

                    // With the price unchanged, only the sender's entity is passed.
                    area.CalculateNewParameter(newItems.ToArray());
                    return false;
                }

                // With no adjustable rows, the sender's price is passed alone and no error is
                // possible.
                area.CalculateNewParameter(new ExpenseItemEntity[] { senderExpenseItem.ToEntity(true) });
                return false;
            }

            // 合算工事の補正有り項目へ差額を配分する
            bool AdjustmentCombinedExpanse(ExpenseTargetAreaEntity area, int expenseItemsIndex = 0)
            {
                if (adjustmentItems.Any())
                {
                    // The combined area uses one target, the lowest-sequence row in this column,
                    // for both directions. No minimum limit applies; the only bound is that the
                    // target may not go below zero.
                    var targetSequence = adjustmentItems.Min(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence);
                    var targetItem = adjustmentItems.First(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence == targetSequence).ExpenseItems[expenseItemsIndex];

                    var newItems = new List<ExpenseItemEntity>();
                    newItems.Add(senderExpenseItem.ToEntity(true));

                    if (senderExpenseItem.Price.Value > senderExpenseItem.SourcePrice)
                    {
                        var difference = senderExpenseItem.Price.Value - senderExpenseItem.SourcePrice;
                        newItems.Add(targetItem.ToEntity(targetItem.SourcePrice + difference));
                        area.CalculateNewParameter(newItems.ToArray());
                        return false;
                    }

                    if (senderExpenseItem.Price.Value < senderExpenseItem.SourcePrice)
                    {
                        var difference = senderExpenseItem.SourcePrice - senderExpenseItem.Price.Value;
                        // Example: target source 200 and a decrease of 150 gives 50, which is
                        // passed. A decrease of 300 would give -100, so nothing is passed and true
                        // is returned.
                        if (targetItem.SourcePrice - difference >= decimal.Zero)
                        {
                            newItems.Add(targetItem.ToEntity(targetItem.SourcePrice - difference));
                            area.CalculateNewParameter(newItems.ToArray());
                            return false;
                        }

                        area.CalculateNewParameter(Array.Empty<ExpenseItemEntity>());
                        return true;
                    }

                    area.CalculateNewParameter(new ExpenseItemEntity[] { senderExpenseItem.ToEntity(true) });
                    return false;
                }

                area.CalculateNewParameter(new ExpenseItemEntity[] { senderExpenseItem.ToEntity(true) });
                return false;
            }
        }

        /// <summary>
        /// 画面表示データ
        /// </summary>
        public void LoadExpenseItems()
        {
            // The mode is set first because ChangedSelectReportTarget, AllAreas and the early
            // return below all read it.
            RpReportExpenseDetailsOperationMode.Value = JudgeOperationMode();
            ChangedSelectReportTarget();

            RpCombineType.Value = Expense.CombineType.Value;
            RpIsSiteClosingCorrectionVisibility.Value = Expense.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            RpIsSiteClosingCorrectionState.Value = Expense.SiteClosingCorrectionState.IsTarget.Value;

            if (RpReportExpenseDetailsOperationMode.Value == ReportExpenseDetailsOperationMode.NotSetting)
            {
                // In NotSetting mode, the previous header and rows stay as they are and no update
                // request is raised.
                return;
            }

            HeaderItems.Clear();

            foreach (var item in AllAreas)
            {
                // The main-area marker is shown only when there is more than one target area.
                HeaderItems.Add(new CombinedHeaderViewModel(item.ExpenseTargetAreaName, Expense.ExpenseTargetAreas.Count() > 1 && item == Expense.MainArea));
            }

            OverallExpenseItems.Clear();

            // Rows are built by position. Row i takes item i of the combined area for its name and
            // type, and item i of every area in AllAreas for its cells. Every area's CombinedItems
            // must therefore list the same items in the same order.
            for (var i = 0; i < Expense.CombinedArea.CombinedItems.Count(); i++)
            {
                var item = Expense.CombinedArea.CombinedItems.ElementAt(i);
                var model = new OverallReportExpenseItemViewModel(item.ConstructionCostConstitutionType);
                model.RpName.Value = item.GetNameWithLevel();

                foreach (var area in AllAreas)
                {
                    var expenseItem = new ExpenseItemViewModel(area.CombinedItems.ElementAt(i));
                    model.ExpenseItems.Add(expenseItem);

                    // Construction-price cells get the handler that spreads differences; all other
                    // cells get the handler that only passes the new price on.
                    if (expenseItem.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice)
                    {
                        expenseItem.PriceChanged += ConstructionPrice_PriceChanged;
                    }
                    else
                    {
                        expenseItem.PriceChanged += ExpenseItem_PriceChanged;
                    }
                }
                OverallExpenseItems.Add(model);
            }

            OverallExpenseItemsUpdateRequest.Raise(null);
        }

        /// <summary>
        /// 補正支援の使用可否判定
        /// </summary>
        public void ChangedSelectReportTarget()
        {
            RpCanUseAdjustmentSupport.Value = GetUsableAdjustmentSupport(Expense.CombinedArea);
            // Availability depends only on the combined area's items. The window can be opened
            // only in single or combined mode, so this must run after the mode is set.
            RpIsEnableOpenWindow.Value = RpCanUseAdjustmentSupport.Value && (RpReportExpenseDetailsOperationMode.Value == ReportExpenseDetailsOperationMode.SingleConstruction || RpReportExpenseDetailsOperationMode.Value == ReportExpenseDetailsOperationMode.CombinedConstruction);
        }

        /// <summary>
        /// 箇所書きの入力モードを判定
        /// </summary>
        private ReportExpenseDetailsOperationMode JudgeOperationMode()
        {
            // An unset area status wins over the area count. Otherwise one area means single mode,
            // more than one means combined mode, and none throws NotSupportedException.
            if (Expense.ExpenseTargetAreaStatusType.Value == ExpenseTargetAreaStatusType.NotSetting)
            {
                return ReportExpenseDetailsOperationMode.ExpenseKindNotSetting;
            }
            else if (Expense.ExpenseTargetAreas.Count == 1)
            {
                return ReportExpenseDetailsOperationMode.SingleConstruction;
            }
            else if (Expense.ExpenseTargetAreas.Count > 1)
            {
                return ReportExpenseDetailsOperationMode.CombinedConstruction;
            }

            throw new NotSupportedException();
        }

        private void OpenSupportWindow()
        {
            // The UndoRedo flag is raised while the dialog is open and lowered after it returns.
            Core.UndoRedo.UndoRedo.IsNotAddUndoMode = true;

            // ViewModelオブジェクトを作成
            AdjustmentSupportAssortment adjustmentSupport = new();

            // The dialog receives new view models built from the combined area's items, not the
            // grid's cells.
            var vm = new ReportConstructionSupportWindow(Expense.CombinedArea.CombinedItems.Select(x => new ExpenseItemViewModel(x)), adjustmentSupport)
            {
                ShowInTaskbar = false,
                Owner = App.PrivizoMainWindow
            };

            // Only an accepted dialog writes back. Its adjusted bidding amount goes into the
            // construction-price row: the first column in single mode, or the combined-area column
            // in combined mode.
            if (vm.ShowDialog() == true)
            {
                // 「請負見積額・工事書き上げ見積額の内訳」の行を取得する
                var constructionPrices = OverallExpenseItems.First(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice).ExpenseItems;

                if (RpReportExpenseDetailsOperationMode.Value == ReportExpenseDetailsOperationMode.SingleConstruction)
                {
                    constructionPrices.First().Price.Value = vm.ViewModelObj.RpBiddingAmountAdjustment.Value;
                }
                else if (RpReportExpenseDetailsOperationMode.Value == ReportExpenseDetailsOperationMode.CombinedConstruction)
                {
                    constructionPrices.Where(x => x.ToEntity().IsCombinedArea).First().Price.Value = vm.ViewModelObj.RpBiddingAmountAdjustment.Value;
                }
            }
            Core.UndoRedo.UndoRedo.IsNotAddUndoMode = false;
        }

        /// <summary>
        /// 補正支援ツールを使用するかの判定
        /// </summary>
        private static bool GetUsableAdjustmentSupport(ExpenseTargetAreaEntity combinedArea)
        {
            // Support needs a construction-price item plus either both the LimitPriceMax and
            // LimitPriceMin items or an EstimatedBasisPrice item. Without a construction-price
            // item it is never available.
            var destination = combinedArea.CombinedItems.FirstOrDefault(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice);
            var lowerLimit = combinedArea.CombinedItems.FirstOrDefault(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.LimitPriceMax);
            var upperLimit = combinedArea.CombinedItems.FirstOrDefault(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.LimitPriceMin);
            var estimated = combinedArea.CombinedItems.FirstOrDefault(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.EstimatedBasisPrice);

            if (destination == null)
            {
                return false;
            }

            if (lowerLimit != null && upperLimit != null)
            {
                return true;
            }

            if (estimated != null)
            {
                return true;
            }

            return false;
        }

        private void OpenReportSetting()
        {
            var vm = new ReportSettingView(ReportSettingViewType.Construction)
            {
                ShowInTaskbar = false,
                Owner = App.PrivizoMainWindow
            };

            // Blocks until the construction report settings dialog closes; its result is not read.
            vm.ShowDialog();
        }

        #region INavigationAware member

        /// <summary>
        /// ナビゲーションパターンを制御。一意である場合はfalse
        /// </summary>
        /// <param name="navigationContext">取り扱うことができるコンテキスト</param>
        /// <returns></returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning false makes Prism create a new view instance rather than reuse this one
            // when this page is requested again.
            return false;
        }

        /// <summary>
        /// 遷移元から離れる前に呼ばれる
        /// </summary>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
            // Detaching here, paired with OnNavigatedTo, keeps a page that is not shown from
            // rebuilding its grid when the construction is reflected.
            App.RpReportConstructionManager.Value.Reflected -= Construction_Reflected;
        }

        /// <summary>
        /// 遷移先に到着時に呼ばれる
        /// </summary>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // Because OnNavigatedFrom detaches the handler, repeated navigation does not stack
            // subscriptions.
            App.RpReportConstructionManager.Value.Reflected += Construction_Reflected;
        }

        /// <summary>
        /// Releases the operation mode, combine type and site-closing properties and two of the
        /// commands. The subscription to the manager is removed by OnNavigatedFrom, not here.
        /// </summary>
        public void Dispose()
        {
            RpReportExpenseDetailsOperationMode.Dispose();
            RpCombineType.Dispose();
            RpIsSiteClosingCorrectionVisibility.Dispose();
            RpIsSiteClosingCorrectionState.Dispose();

            RcDocumentCopy.Dispose();
            RcOpenSupportWindow.Dispose();
        }

        #endregion INavigationAware member

        #endregion Methods
    }
}
