/*
 * Drives the screens for editing a price table's conditions. When RpContent moves to a condition
 * screen, the view model takes that screen's ConditionManager, builds the level-0 items and
 * subscribes to the manager's and price table's change events. Picking a level-0 item either
 * applies the recommended choice first and re-enters through SelectLevel0Condition, or builds a
 * chain of list box view models, one per nesting level, in RpItemsList. UpdateViewStatuses is the
 * shared refresh point: it resolves condition changes, validates inputs, refreshes error icons and
 * the message, and sets the Next button, error type and title. Leaving the table rolls the
 * conditions back in RestoreUpperPriceTable, with the error handlers detached for the duration.
 * MatchingTest turns the typed test text into PDF conditions and matches them against a stack
 * keyed from the selected price table.
 */
using NLog;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common.Format;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.ScreenSources;
using Privizo.Function.DaikaHyouSentaku.Model.Managers;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Types;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Conditions;
using Privizo.Function.DaikaHyouSentaku.ViewModel.Details;
using Privizo.Function.NewCreatePDFExcel.Model;
using Privizo.Function.Popup;
using Privizo.Function.Popup.Wrapper;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using XMLParserLibrary.Entities;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel.Bases
{
    /// <summary>
    /// 代価条件変更系画面おvmの基底クラス。
    /// </summary>
    public abstract class DaikaJyoukenViewModelBase : BindableBase, IDisposable
    {
        /// <summary>
        /// 破棄済みかどうか
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// 正式なタイトルを設定する。
        /// </summary>
        protected abstract void SetFormalTitle();

        /// <summary>
        /// 仮のタイトルを設定する。
        /// </summary>
        protected abstract void SetDummyTitle();

        /// <summary>
        /// PDFテストボタンの表示可否を取得
        /// </summary>
        public bool IsPDFTest => bool.Parse(System.Configuration.ConfigurationManager.AppSettings["IsPDFTest"]);

        /// <summary>
        /// 条件照合テスキスト
        /// </summary>
        public string ConditionMatchingTestText { get; set; } = string.Empty;

        /// <summary>
        /// 条件照合テスボタン
        /// </summary>
        public ReactiveCommand RcMatchingTestButton { get; set; } = new ReactiveCommand();

        #region 外部公開用プロパティ
        /// <summary>
        /// スクリーンコンテンツマネージャ
        /// </summary>
        public ReactivePropertySlim<ScreenLayerManager> RpContent { get; } = new ReactivePropertySlim<ScreenLayerManager>();

        /// <summary>
        /// 現在の代価表。
        /// </summary>
        public virtual ReactivePropertySlim<PriceTableDetailViewModel> RpCurrentNode { get; } = new ReactivePropertySlim<PriceTableDetailViewModel>();

        /// <summary>
        /// 基準年度。
        /// </summary>
        public ReactivePropertySlim<string> RpKijyunNendo { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// 条件マネージャ。
        /// </summary>
        public ReactivePropertySlim<ConditionManager> RpConditionManager { get; } = new ReactivePropertySlim<ConditionManager>();

        /// <summary>
        /// レベル0の条件候補一覧。
        /// </summary>
        public ReactivePropertySlim<IEnumerable<PriceTableConditionLevel0ListItemViewModel>> RpLevel0Items { get; } = new ReactivePropertySlim<IEnumerable<PriceTableConditionLevel0ListItemViewModel>>();

        /// <summary>
        /// 選択中のレベル0の条件。
        /// </summary>
        public ReactivePropertySlim<PriceTableConditionLevel0ListItemViewModel> RpSelectedLevel0Item { get; } = new ReactivePropertySlim<PriceTableConditionLevel0ListItemViewModel>();

        /// <summary>
        /// 選択された条件項目。
        /// </summary>
        public ReactivePropertySlim<ObservableCollection<PriceTableConditionListBoxViewModel>> RpItemsList { get; } = new ReactivePropertySlim<ObservableCollection<PriceTableConditionListBoxViewModel>>();

        /// <summary>
        /// 条件が確定しているか
        /// </summary>
        public ReactivePropertySlim<bool> RpIsConditionCommitted { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 次へボタンが有効か
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledNextButton { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 戻るボタンが有効か
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnableGoBackButton { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// 条件のエラー状態
        /// </summary>
        public ReactivePropertySlim<bool> RpConditionHasError { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// エラーステータス
        /// </summary>
        public ReactivePropertySlim<bool> RpHasError { get; } = new ReactivePropertySlim<bool>();

        /// <summary>
        /// エラーの種類
        /// </summary>
        public ReactivePropertySlim<PriceTableErrorType> RpErrorType { get; } = new ReactivePropertySlim<PriceTableErrorType>();

        /// <summary>
        /// エラーメッセージ
        /// </summary>
        public ReactivePropertySlim<string> RpErrorMessages { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// 学習値
        /// </summary>
        public ReactivePropertySlim<PriceTableLearningType> RpLearning { get; } = new ReactivePropertySlim<PriceTableLearningType>();

        /// <summary>
        /// 推奨学習値
        /// </summary>
        public ReactivePropertySlim<PriceTableRecommendLearningType> RpRecommendLearning { get; } = new ReactivePropertySlim<PriceTableRecommendLearningType>();

        #endregion

        /// <summary>
        /// クリアボタン。
        /// </summary>
        public ReactiveCommand RcClear { get; }

        #region 下のビューの条件一覧のビューモデルの再生成要求用アクション

        /// <summary>
        /// レベル0の条件選択後に実行するアクションを設定する。
        /// </summary>
        public Action SelectLevel0Action { get; set; }

        /// <summary>
        /// 下のビューの条件一覧項目の選択状態変更要求用アクションを設定する。
        /// </summary>
        private Action<PriceTableConditionListItemViewModel> SelectedConditionChangedAction { get; set; }

        /// <summary>
        /// 条件入力時コールバック
        /// </summary>
        private Action<PriceTableConditionListItemViewModel> MoveToNextConditionByInputAction { get; set; }

        /// <summary>
        /// 条件項目ダブルクリック時コールバック
        /// </summary>
        private Action<PriceTableConditionListItemViewModel> ItemDoubleClickedAction { get; set; }

        #endregion

        /// <summary>
        /// ブレッドクラムを押した時の操作用
        /// </summary>
        public ReactiveCommand<StackIdElement> RcBreadCrumbs { get; }

        /// <summary>
        /// 代価条件リンクボタン押下時のコマンド
        /// </summary>
        public ReactiveCommand RcPDFJyoukenButton { get; set; }

        /// <summary>
        /// 次へボタン押下時のコマンド。
        /// </summary>
        public ReactiveCommand RcNextView { get; }

        /// <summary>
        /// 戻るボタン押下時のコマンド
        /// </summary>
        public ReactiveCommand RcGoBack { get; }

        /// <summary>
        /// PDFパネル
        /// </summary>
        public ReactivePropertySlim<StackNodeViewModel> RpPDFStackViewModel { get; } = new();

        /// <summary>
        /// PDF代価条件ポップアップ
        /// </summary>
        public PriceTableConditionPopup PriceTableConditionPopup { get; private set; }

        /// <summary>
        /// Creates the list of condition list boxes, binds the commands (next and back only while
        /// the screen allows them) and hands the list boxes their callbacks. The derived view
        /// models attach RpContent_PropertyChanged themselves.
        /// </summary>
        protected DaikaJyoukenViewModelBase()
        {
            this.RpItemsList.Value = new ObservableCollection<PriceTableConditionListBoxViewModel>();
            this.SelectedConditionChangedAction = this.SelectedConditionChanged;
            this.MoveToNextConditionByInputAction = this.MoveToNextConditionByInput;
            this.ItemDoubleClickedAction = this.ItemDoubleClicked;

            this.RcClear = new ReactiveCommand();
            this.RcClear.Subscribe(_ => this.On_RcClear());
            this.RcBreadCrumbs = new ReactiveCommand<StackIdElement>();
            this.RcBreadCrumbs.Subscribe(x => this.On_GoTo(x));
            this.RcPDFJyoukenButton = new ReactiveCommand();
            this.RcPDFJyoukenButton.Subscribe(_ => this.On_PDFJyoukenButton());
            this.RcNextView = this.RpIsEnabledNextButton.ToReactiveCommand();
            this.RcNextView.Subscribe(_ => this.On_RcNextView());
            this.RcGoBack = this.RpIsEnableGoBackButton.ToReactiveCommand();
            this.RcGoBack.Subscribe(_ => this.On_RcGoBack());

            this.RpSelectedLevel0Item.PropertyChanged += this.RpSelectLevel0Item_PropertyChanged;
        }

        /// <summary>
        /// 代価条件テストを実行する
        /// </summary>
        /// <param name="stackType">スタック種別</param>
        protected void MatchingTest(StackType stackType)
        {
            // The matching target is the ParentPriceTable of the current condition screen, so the
            // screen source must be a ConditionScreenSourceEntity; any other source throws before
            // any work is done.
            if (RpContent.Value.CurrentScreen.ScreenSource is not ConditionScreenSourceEntity conditionScreenEntity) throw new Exception();
            // The test text is first normalized by ReplacePrivizoFormatStringEx and then split on
            // commas, one condition per piece. For example, "a,b" gives two conditions, and an
            // empty text still gives one empty condition.
            var conditions = PrivizoFormating.ReplacePrivizoFormatStringEx(this.ConditionMatchingTestText).Split(',');

            var pdfConditions = new List<PDFConditionEntity>();
            foreach (var conditionRow in conditions)
            {
                // By default the whole row is used as a literal condition. The flag below records
                // whether the row was instead taken as a pattern.
                var condition = conditionRow;
                var isRegex = false;
                // Text between 【 and 】 marks a pattern. Only the first bracketed part is kept,
                // without the brackets, because the lookbehind and lookahead don't consume them
                // and the lazy .*? stops at the first closing bracket. For example, "x【ab.*】y"
                // becomes "ab.*" with isRegex true, "【a】【b】" becomes "a", and "abc" stays "abc"
                // with isRegex false.
                if (Regex.IsMatch(conditionRow, "(?<=[【]).*?(?=[】])"))
                {
                    condition = Regex.Match(conditionRow, "(?<=[【]).*?(?=[】])").Value;
                    isRegex = true;
                }

                // Only the condition text and two flags are filled in; the first three strings are
                // empty. The first flag is true when the condition, after bracket extraction, is
                // exactly "@".
                pdfConditions.Add(new PDFConditionEntity(string.Empty, string.Empty, string.Empty, condition, condition == "@", isRegex));
            }

            // The stack to match against is built from the price table selection held by the
            // current ConditionManager, using the round setting of the current construction for
            // that kind of stack.
            IPriceTableStack stack;
            switch (stackType)
            {
                case StackType.Yardstick:
                    // The caller must pass the StackType that matches the selection entity type of
                    // the price table, because the result of this as-cast is dereferenced directly
                    // below.
                    var yardstickPriceTableSelection = this.RpConditionManager.Value.PriceTable as YardstickPriceTableSelectionEntity;
                    var yardstickStack = new YardstickStackEntity(App.RpConstructionManager.Value.Construction.RoundSetting.GetYardstickRoundSetting(PriceTableType.Default), stackType);
                    // The price table key has six parts in this order: year, month, revision,
                    // orderer category code, standard category code and code, all read from the
                    // selection entity.
                    yardstickStack.SetPriceTableKey(yardstickPriceTableSelection.YardstickYear.Value, yardstickPriceTableSelection.YardstickMonth.Value
                        , yardstickPriceTableSelection.YardstickRevision.Value, yardstickPriceTableSelection.YardstickOrdererCategoryCode.Value
                        , yardstickPriceTableSelection.YardstickStandardCategoryCode.Value, yardstickPriceTableSelection.YardstickCode.Value);
                    stack = yardstickStack;
                    break;
                case StackType.MachineOperation:
                    // Same as the yardstick case, but with the machine-operation selection entity
                    // and round setting.
                    var machineOperationPriceTableSelection = this.RpConditionManager.Value.PriceTable as MachineOperationPriceTableSelectionEntity;
                    var machineOperationStack = new MachineOperationStackEntity(App.RpConstructionManager.Value.Construction.RoundSetting.GetMachineOperationRoundSetting(PriceTableType.Default), stackType);
                    machineOperationStack.SetPriceTableKey(machineOperationPriceTableSelection.MachineOperationYear.Value, machineOperationPriceTableSelection.MachineOperationMonth.Value
                        , machineOperationPriceTableSelection.MachineOperationRevision.Value, machineOperationPriceTableSelection.MachineOperationOrdererCategoryCode.Value
                        , machineOperationPriceTableSelection.MachineOperationStandardCategoryCode.Value, machineOperationPriceTableSelection.MachineOperationCode.Value);
                    stack = machineOperationStack;
                    break;
                case StackType.ConstructionPackage:
                    var constructionPackagePriceTableSelection = this.RpConditionManager.Value.PriceTable as ConstructionPackagePriceTableSelectionEntity;
                    // The construction-package stack takes the ConstructionPackages round setting
                    // as it stands, without a per-price-table-type getter.
                    var constructionPackageStack = new ConstructionPackageStackEntity(App.RpConstructionManager.Value.Construction.RoundSetting.ConstructionPackages, stackType);
                    constructionPackageStack.SetPriceTableKey(constructionPackagePriceTableSelection.ConstructionPackageYear.Value, constructionPackagePriceTableSelection.ConstructionPackageMonth.Value
                        , constructionPackagePriceTableSelection.ConstructionPackageRevision.Value, constructionPackagePriceTableSelection.ConstructionPackageOrdererCategoryCode.Value
                        , constructionPackagePriceTableSelection.ConstructionPackageStandardCategoryCode.Value, constructionPackagePriceTableSelection.ConstructionPackageCode.Value);
                    stack = constructionPackageStack;
                    break;
                // Only the three stack types above are supported; any other value throws.
                default:
                    throw new NotSupportedException();
            }

            // The grid contents entity carries only the PDF conditions built above; every other
            // argument is null or zero. The construction's StackManager is passed along with it.
            var model = new PriceTableConditionMatching(stack, new GridContentsCoreEntity(null, 0, 0, null, null, null, null, null, null, null, pdfConditions, null, null, null, null, null, null, null, null, null), App.RpConstructionManager.Value.StackManager, null);
            // Matching runs against the parent price table of the screen, not against
            // RpCurrentNode.
            model.StartConditionMatching(conditionScreenEntity.ParentPriceTable);

            // A forced recalculation makes the matching result show up in the lists, error icons,
            // Next button and title.
            this.UpdateViewStatuses(true);

        }

        /// <summary>
        /// RpContent変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void RpContent_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Same precondition as MatchingTest: the new screen must be a condition screen, or
            // this handler throws.
            if (RpContent.Value.CurrentScreen.ScreenSource is not ConditionScreenSourceEntity screenEntity) throw new Exception();

            var previousManager = this.RpConditionManager.Value;
            if (previousManager != null)
            {
                previousManager.IsConditionCommitted.PropertyChanged -= this.PriceTableIsConditionCommitted_PropertyChanged;
                previousManager.PriceTable.HasError.PropertyChanged -= this.PriceTableHasError_PropertyChanged;
                previousManager.PriceTable.HasErrorOrWarning.PropertyChanged -= this.PriceTableHasError_PropertyChanged;
            }

            // The screen's ConditionManager becomes the shared state that every other method reads
            // through RpConditionManager.Value.
            this.RpConditionManager.Value = screenEntity.ConditionManager;

            // The standard year is shown as the Japanese calendar year of the selection manager's
            // price table standard.
            this.RpKijyunNendo.Value = this.RpContent.Value.PriceTableSelectionManager.PriceTableStandard.JapaneseCalendarYear;

            // 戻るボタン表示可否
            this.RpIsEnableGoBackButton.Value = this.RpContent.Value.IsCurrentScreenBackable();

            // The level-0 items are rebuilt from the manager on every screen change. ToArray
            // materializes them once, so later lookups (First, the enumerator in
            // MoveToNextCondition, error refreshes) all work on the same view-model instances
            // rather than new ones created on each enumeration.
            this.RpLevel0Items.Value = this.RpConditionManager.Value.GetLevel0Conditions()
                .Select(x => new PriceTableConditionLevel0ListItemViewModel(this.RpConditionManager.Value, x))
                .ToArray();
            // After ToArray the value is never null, so the count check is what skips an empty
            // list.
            if (this.RpLevel0Items.Value != null && this.RpLevel0Items.Value.Count() > 0)
            {
                // レベル０のエラー状態を更新
                foreach (var Level0Item in this.RpLevel0Items.Value) Level0Item.UpdateLevel0ItemErrorVisible();

                // 代価再選択時のみ最初のエラーのものを設定する
                if (this.RpConditionManager.Value.PriceTable.PriceTableSelectionManager.IsReselectCondition)
                {
                    // When conditions are reselected, the first item that is both visible and in
                    // error is selected, leading the user to the first problem. If there is none,
                    // the selection is set to null.
                    var selectedItemReselect = this.RpLevel0Items.Value.FirstOrDefault(x => x.HasError && x.RpIsVisible.Value);
                    this.RpSelectedLevel0Item.Value = selectedItemReselect;
                }
            }
            // 選択状態の操作時に画面に反映するためにイベント追加前に変更
            this.RpIsConditionCommitted.Value = this.RpConditionManager.Value.IsConditionCommitted.Value;
            // Copying the learning types before the handlers below are attached keeps these
            // assignments from being written straight back into the manager.
            this.RpLearning.Value = this.RpConditionManager.Value.LearningType;
            this.RpRecommendLearning.Value = this.RpConditionManager.Value.RecommendLearningType;

            // 条件一覧表示イベント
            this.RpLearning.PropertyChanged -= this.RpLearning_PropertyChanged;
            // Each subscription is removed before it is added, so repeated screen changes leave
            // exactly one subscription per event instead of stacking duplicate calls.
            this.RpLearning.PropertyChanged += this.RpLearning_PropertyChanged;
            this.RpRecommendLearning.PropertyChanged -= this.RpRecommendLearning_PropertyChanged;
            this.RpRecommendLearning.PropertyChanged += this.RpRecommendLearning_PropertyChanged;
            // The committed flag drives the Next button and title through
            // PriceTableIsConditionCommitted_PropertyChanged.
            this.RpConditionManager.Value.IsConditionCommitted.PropertyChanged -= this.PriceTableIsConditionCommitted_PropertyChanged;
            this.RpConditionManager.Value.IsConditionCommitted.PropertyChanged += this.PriceTableIsConditionCommitted_PropertyChanged;
            this.RpConditionManager.Value.PriceTable.HasError.PropertyChanged -= this.PriceTableHasError_PropertyChanged;
            this.RpConditionManager.Value.PriceTable.HasError.PropertyChanged += this.PriceTableHasError_PropertyChanged;
            // HasError and HasErrorOrWarning share one handler, because both feed the same error
            // type and title logic.
            this.RpConditionManager.Value.PriceTable.HasErrorOrWarning.PropertyChanged -= this.PriceTableHasError_PropertyChanged;
            this.RpConditionManager.Value.PriceTable.HasErrorOrWarning.PropertyChanged += this.PriceTableHasError_PropertyChanged;

            // Forced, because a new screen may bring a different manager whose change state has
            // not been resolved yet.
            this.UpdateViewStatuses(true);
        }

        /// <summary>
        /// PriceTableのIsConditionCommitted変更時に変更を反映する
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void PriceTableIsConditionCommitted_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The local copy is refreshed only when it really differs, which avoids a redundant
            // UpdateViewStatuses for a notification that changes nothing.
            if (this.RpIsConditionCommitted.Value != this.RpConditionManager.Value.IsConditionCommitted.Value)
            {
                this.RpIsConditionCommitted.Value = this.RpConditionManager.Value.IsConditionCommitted.Value;
                // Not forced: only the pending condition changes need to be resolved.
                this.UpdateViewStatuses(false);
            }
        }

        /// <summary>
        /// PriceTableのエラー状態が変更された時に変更を反映する
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void PriceTableHasError_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the error display is refreshed here; no revalidation or change resolution is
            // done.
            this.UpdateDisplayErrorState();
        }

        /// <summary>
        /// 選択中のレベル0の条件変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void RpSelectLevel0Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Clearing the selection removes and disposes every list box in the lower view.
            if (this.RpSelectedLevel0Item.Value == null)
            {
                this.RpItemsListClear();
                return;
            }
            // On the first selection of an item (flag false), the recommendation is applied with
            // no lower item. ApplyRecommend returns the condition to select, which may be a
            // different level-0 condition. SelectLevel0Condition then rebuilds the lists with this
            // handler detached, and the flag is set so that later selections of this item skip the
            // recommendation.
            if (!this.RpSelectedLevel0Item.Value.RpIsIgnoreRecommendAppling.Value)
            {
                var applied = this.RpConditionManager.Value.ApplyRecommend(this.RpSelectedLevel0Item.Value.Value, null, this.RpRecommendLearning.Value);
                this.SelectLevel0Condition(applied);
                this.RpSelectedLevel0Item.Value.RpIsIgnoreRecommendAppling.Value = true;
                return;
            }
            // The recommendation is already handled, so the lower view is rebuilt from scratch:
            // the list is cleared and the chain is restored from this item.
            var targetItem = this.RpSelectedLevel0Item.Value;
            var targetListBoxViewModel = new PriceTableConditionListBoxViewModel(this.RpConditionManager.Value, targetItem, this.SelectedConditionChangedAction, this.MoveToNextConditionByInputAction, this.ItemDoubleClickedAction);
            this.AddToListBoxViewModelCollection(targetListBoxViewModel, true);
            // Not forced: a selection change only needs incremental resolution.
            this.UpdateViewStatuses(false);
        }

        /// <summary>
        /// RcGoToリクエスト時
        /// </summary>
        public void On_GoTo(object param)
        {
            // Any parameter that is not a StackIdElement is ignored.
            if (param is not StackIdElement stackId)
            {
                return;
            }
            this.GoToSpecifyPage(stackId);
        }

        /// <summary>
        /// RcGoBack時
        /// </summary>
        public void On_RcGoBack()
        {
            this.GoToPreviousPriceTableDetail();
        }

        /// <summary>
        /// PDF代価条件ボタン押下時
        /// </summary>
        private void On_PDFJyoukenButton()
        {
            // The button does nothing until a PDF stack view model is available.
            if (this.RpPDFStackViewModel.Value is not null)
            {
                // An existing popup is closed and then reopened. The first time, a popup is
                // created that opens at the mouse and closes on an outside click (StaysOpen
                // false).
                if (this.PriceTableConditionPopup is not null)
                {
                    this.PriceTableConditionPopup.Close();
                }
                else
                {
                    this.PriceTableConditionPopup = new PriceTableConditionPopup(new System.Windows.Controls.Primitives.Popup()
                    {
                        AllowsTransparency = true,
                        IsOpen = false,
                        Placement = System.Windows.Controls.Primitives.PlacementMode.Mouse,
                        StaysOpen = false
                    });
                }
                // The popup is always opened with the current PDF stack view model, so it shows
                // the latest value.
                this.PriceTableConditionPopup.Open(RpPDFStackViewModel.Value);
            }
        }

        /// <summary>
        /// RcNextView要求を処理する。
        /// </summary>
        public void On_RcNextView()
        {
            this.GoToNextPriceTableDetail();
        }
        /// <summary>
        /// Clear要求を処理する。
        /// </summary>
        protected void On_RcClear()
        {
            // The selection is cleared in the manager first. Setting the level-0 selection to null
            // then clears the lower lists through the selection handler.
            this.RpConditionManager.Value.DeselectAllConditions();
            this.RpSelectedLevel0Item.Value = null;
            // Error icons are refreshed right away because deselecting can make required
            // conditions go missing.
            if (this.RpLevel0Items.Value != null && this.RpLevel0Items.Value.Count() > 0)
            {
                // レベル０のエラー状態を更新
                foreach (var Level0Item in this.RpLevel0Items.Value) Level0Item.UpdateLevel0ItemErrorVisible();
            }
            // Forced, because every condition changed at once.
            this.UpdateViewStatuses(true);
        }

        /// <summary>
        /// 下のビューで選択された条件一覧項目に変更があった
        /// </summary>
        /// <param name="targetItem">対象となった条件一覧項目</param>
        private void SelectedConditionChanged(PriceTableConditionListItemViewModel targetItem)
        {
            // Notifications without an item are ignored.
            if ((targetItem) == null) return;
            // The recommendation is applied with the chosen lower item as context. The condition
            // it returns may belong to a different level-0 item.
            var applied = this.RpConditionManager.Value.ApplyRecommend(this.RpSelectedLevel0Item.Value.Value, targetItem.Value, this.RpRecommendLearning.Value);
            // When the recommendation points to another level-0 condition, the selection moves
            // there. The flag is set to true just before the assignment, so the selection handler
            // rebuilds the lists without applying the recommendation again. It is reset to false
            // afterwards, so the recommendation applies the next time the user picks that item.
            // The method returns because the handler has already rebuilt the lists.
            if (applied == null)
            {
                this.SelectLevel0Condition(null);
                return;
            }
            if (applied == null || applied.ConditionCode.Value != this.RpSelectedLevel0Item.Value.Value.ConditionCode.Value)
            {
                var item = this.RpLevel0Items.Value.First(x => x.Value.ConditionCode.Value == applied.ConditionCode.Value);
                item.RpIsIgnoreRecommendAppling.Value = true;
                this.RpSelectedLevel0Item.Value = item;
                item.RpIsIgnoreRecommendAppling.Value = false;
                return;
            }

            // Every list box at an index of targetItem.Level or higher is removed, from the end,
            // and disposed. For example, with four list boxes and Level 2, indices 3 and then 2
            // are removed, leaving 0 and 1.
            for (var itemNo = this.RpItemsList.Value.Count() - 1; itemNo >= targetItem.Level; itemNo--)
            {
                this.RpItemsListRemoveAt(itemNo);
            }
            // A leaf item ends the chain. An item with children gets its child list appended,
            // which can cascade further through the selections already made.
            if (targetItem.Value.HasChild)
            {
                var ListBoxViewModel = new PriceTableConditionListBoxViewModel(this.RpConditionManager.Value, targetItem, this.SelectedConditionChangedAction, this.MoveToNextConditionByInputAction, this.ItemDoubleClickedAction);
                this.AddToListBoxViewModelCollection(ListBoxViewModel, false);
            }

            // Not forced: only the changed branch needs to be resolved.
            this.UpdateViewStatuses(false);
        }

        /// <summary>
        /// 条件項目がダブルクリックされた
        /// </summary>
        /// <param name="targetItem"></param>
        private void ItemDoubleClicked(PriceTableConditionListItemViewModel targetItem)
        {
            if ((targetItem) == null) return;
            // Only reference-type conditions react to a double click; other input types are
            // ignored.
            if (targetItem.Value.InputType == ConditionInputType.Reference)
            {
                // The manager supplies the material selection screen node, and the clicked item is
                // stored on its source so that screen knows which condition to fill. The node's
                // source must therefore be a MaterialSelectionScreenSourceEntity.
                var screenSource = this.RpConditionManager.Value.GetMaterialScreenSourceNode();
                (screenSource.ScreenSource as MaterialSelectionScreenSourceEntity).ConditionListItem = targetItem;
                // The material screen is pushed as the next layer on top of the current condition
                // screen.
                RpContent.Value.GoToNext(screenSource);
            }
        }

        /// <summary>
        /// 条件の一覧をクリアする
        /// </summary>
        protected void RpItemsListClear()
        {
            // With no list there is nothing to dispose.
            if (this.RpItemsList.Value == null) return;

            // The loop walks a snapshot because the collection is changed inside it. Each item,
            // and then its list box, is disposed before the list box is removed, so no
            // subscription outlives the view.
            foreach (var ListBoxViewModel in this.RpItemsList.Value.ToArray())
            {
                foreach (var Item in ListBoxViewModel.Items.ToArray()) Item.Dispose();
                ListBoxViewModel.Dispose();
                this.RpItemsList.Value.Remove(ListBoxViewModel);
            }
        }

        /// <summary>
        /// 条件の一覧から要素を削除する。
        /// </summary>
        /// <param name="index">削除する要素の位置。</param>
        protected void RpItemsListRemoveAt(int index)
        {
            // Does nothing when there is no list.
            if (this.RpItemsList.Value == null) return;
            // An index past the end is ignored, so callers can remove from the end without
            // checking the count.
            if ((this.RpItemsList.Value.Count() - 1) < index) return;
            // Items are disposed before their list box and before removal, in the same order as
            // RpItemsListClear.
            var ListBoxViewModel = this.RpItemsList.Value.ElementAt(index);
            foreach (var Item in ListBoxViewModel.Items.ToArray()) Item.Dispose();
            ListBoxViewModel.Dispose();
            this.RpItemsList.Value.RemoveAt(index);
        }

        /// <summary>
        /// 条件一覧（のビューモデル）の一覧に、指定された条件一覧を追加する。
        /// </summary>
        /// <param name="listBoxViewModel">追加する条件一覧。</param>
        /// <param name="isClearListBreforeAdd">この項目を追加する前に、一覧をクリアするかどうか。</param>
        protected void AddToListBoxViewModelCollection(PriceTableConditionListBoxViewModel listBoxViewModel, bool isClearListBreforeAdd)
        {
            // Passing true replaces the whole chain, as when a level-0 item is selected. Passing
            // false appends a deeper level below the existing ones.
            if (isClearListBreforeAdd)
            {
                this.RpItemsListClear();
            }
            // RpItemsList.Value must already hold a collection, or this Add fails.
            this.RpItemsList.Value.Add(listBoxViewModel);
            // The first selected item of the new list decides the next level. When it has
            // children, the method calls itself with a list box for that item, so one call
            // rebuilds the whole chain of earlier choices. For example, level-0, then a selected
            // A, then A's children with a selected B, and so on, stopping at a level with no
            // selection or at a leaf.
            var SelectedItem = listBoxViewModel.Items.Where(x => x.RpIsSelected.Value).FirstOrDefault();
            if (SelectedItem != null && SelectedItem.Value.HasChild)
            {
                var nextListBoxViewModel = new PriceTableConditionListBoxViewModel(this.RpConditionManager.Value, SelectedItem, this.SelectedConditionChangedAction, this.MoveToNextConditionByInputAction, this.ItemDoubleClickedAction);
                this.AddToListBoxViewModelCollection(nextListBoxViewModel, false);
            }
        }

        /// <summary>
        /// ビューの状態を更新する（次のボタンおよび右ペイン（レベル0条件一覧、条件一覧）の状態を更新する）。
        /// </summary>
        protected void UpdateViewStatuses(bool isForceRecalcutate)
        {
            // A forced call makes the manager resolve every condition again. Otherwise
            // ResolveConditionChange(true) resolves only what changed.
            if (isForceRecalcutate)
            {
                this.RpConditionManager.Value.ForceResolveConditionChange();
            }
            else
            {
                this.RpConditionManager.Value.ResolveConditionChange(true);
            }

            // Every input value is validated after resolution, so the error state matches the
            // resolved conditions.
            this.RpConditionManager.Value.ValidateAllInputValues(true);

            // Level-0 error icons are refreshed after validation so that they show the new result.
            if (this.RpLevel0Items.Value != null)
                foreach (var Level0Item in this.RpLevel0Items.Value)
                    Level0Item.UpdateLevel0ItemErrorVisible();

            // The top message is taken from the list items as they stand after validation.
            this.UpdateErrorMessage();

            // lv0の一覧がない場合、またはlv0にエラーがある場合にエラー表示させる
            var isEnabledOkbutton = this.RpLevel0Items.Value != null && !this.RpLevel0Items.Value.Any(x => x.HasError);

            if (!isEnabledOkbutton)
            {
                this.RpIsEnabledNextButton.Value = false;
            }
            else
            {
                this.RpIsEnabledNextButton.Value = true;
            }

            // UpdateDisplayErrorState, called next, overwrites this flag from the committed state,
            // so once this method ends the flag follows IsConditionCommitted.
            this.RpConditionHasError.Value = !isEnabledOkbutton;

            this.UpdateDisplayErrorState();
        }

        /// <summary>
        /// エラータイプ、エラー表示状態、タイトルを更新
        /// </summary>
        protected void UpdateDisplayErrorState()
        {
            // Uncommitted conditions count as a condition error.
            this.RpConditionHasError.Value = !this.RpConditionManager.Value.IsConditionCommitted.Value;
            // The error mark shows for any table error or warning, or for uncommitted conditions.
            this.RpHasError.Value = this.RpConditionManager.Value.PriceTable.HasErrorOrWarning.Value || this.RpConditionHasError.Value;
            // Error takes precedence over warning, and warning over none. For example, committed
            // conditions with HasError false and HasErrorOrWarning true give Warning.
            if (this.RpConditionManager.Value.PriceTable.HasError.Value
                || this.RpConditionHasError.Value)
            {
                this.RpErrorType.Value = PriceTableErrorType.Error;
            }
            else if (this.RpConditionManager.Value.PriceTable.HasErrorOrWarning.Value)
            {
                this.RpErrorType.Value = PriceTableErrorType.Warning;
            }
            else
            {
                this.RpErrorType.Value = PriceTableErrorType.None;
            }

            // The formal title is used only for committed conditions without a condition error;
            // every other state gets the dummy title.
            if (!this.RpConditionHasError.Value
                && this.RpConditionManager.Value.IsConditionCommitted.Value)
            {
                this.SetFormalTitle();
            }

            else
            {
                this.SetDummyTitle();
            }
        }

        /// <summary>
        /// 代価表条件の上部エラー表示を更新
        /// </summary>
        protected void UpdateErrorMessage()
        {
            // With no list there is no message.
            if (this.RpItemsList.Value == null)
            {
                this.RpErrorMessages.Value = string.Empty;
                return;
            }
            // 最後に入力されたエラー項目のエラーを表示する
            var errors = this.RpItemsList.Value.Where(x => x.RpSelectedItem.Value?.RpInputValueErrorMessage.Value is not null && !string.IsNullOrEmpty(x.RpSelectedItem.Value.RpInputValueErrorMessage.Value)).Select(x => x.RpSelectedItem.Value.RpInputValueErrorMessage.Value).ToArray();
            // Messages are collected in list order, from the top level down, skipping empty ones,
            // and the last one is shown. For example, if levels 1 and 3 both have messages, the
            // level 3 message is shown.
            if (errors.Count() > 0)
            {
                this.RpErrorMessages.Value = errors.Last();
            }
            else
            {
                this.RpErrorMessages.Value = string.Empty;
            }
        }

        /// <summary>
        /// 次の代価条件更新へ進む
        /// </summary>
        protected void GoToNextPriceTableDetail()
        {
            // Returns true only during condition reconfiguration when the selected stack node is a
            // price table stack with a PDF source. In that case learning is not applied when the
            // details are created.
            bool IsPdfPriceTableReconfiguring()
            {
                if (!RpContent.Value.IsConditionReconfiguring()) return false;

                var construction = RpConditionManager.Value.PriceTable.PriceTableSelectionManager.Construction;
                // SingleOrDefault throws if more than one stack node has the selected id, and
                // gives null if none has it.
                var stackNode = construction.StackNodes.SingleOrDefault(x => x.Stack.StackId.Value == construction.RpSelectedStackId.Value.Value);
                // Null and non-price-table stacks both fail this pattern and return false.
                if (stackNode is not null and { Stack: IPriceTableStack { PDFSource: not null } })
                {
                    return true;
                }
                return false;
            }

            // When the conditions are not committed, the resolved correction data is removed and
            // the details are rebuilt before moving on.
            if (!this.RpConditionManager.Value.IsConditionCommitted.Value)
            {
                // 代価条件変更画面でキャンセルしてきた場合
                // 解決済みの修正情報が入っているので削除する
                this.RpConditionManager.Value.ResolveCorrectionConditions(true);
                // The header corrections are set again after the correction conditions are
                // resolved.
                this.RpConditionManager.Value.SetHeaderCorrections();

                // The details are created with learning only when Learning is chosen and this is
                // not a PDF reconfiguration. Both remaining flags are true.
                this.RpConditionManager.Value.PriceTable.PriceTableSelectionManager.CreatePriceTableDetails(this.RpConditionManager.Value.PriceTable, !IsPdfPriceTableReconfiguring() && this.RpLearning.Value == PriceTableLearningType.Learning, true, true);
                // The error type and title are refreshed to reflect the rebuilt table.
                this.UpdateDisplayErrorState();
            }
            // The move forward happens whether or not the conditions are committed.
            var nextScreenSource = this.RpConditionManager.Value.PriceTable.GetScreenSourceNode();
            this.RpContent.Value.GoToNext(nextScreenSource);
        }
        /// <summary>
        /// 前の代価条件更新へ戻る。
        /// </summary>
        protected void GoToPreviousPriceTableDetail()
        {
            // The top layer returns straight to the dialog, so no rollback is done there. Lower
            // layers restore the table first so that a later return to this condition screen
            // starts from the original state.
            if (!this.RpContent.Value.IsCurrentScreenTopLayer())
            {
                // 代価表画面に戻ろうとしている場合には、さらに巡ってくる条件変更画面戻る時のために、代価表に戻す
                // さらに巡ってくる条件変更画面戻る時に手順を追加する（条件変更ダイアログには直で戻るので）
                this.RestoreUpperPriceTable();
            }
            // 現在の条件変更画面を削除する
            this.RpContent.Value.BackToPrevious();
        }

        /// <summary>
        /// 要求された条件変更画面に進む
        /// </summary>
        /// <param name="stackId">指定されたstackのID</param>
        protected void GoToSpecifyPage(StackIdElement stackId)
        {
            // The rollback happens only when the target is not a table view and the current screen
            // is not the top layer; otherwise the move is direct.
            if (!this.RpContent.Value.IsTableView(stackId) && !this.RpContent.Value.IsCurrentScreenTopLayer())
            {
                // 代価表画面に戻ろうとしている場合には、さらに巡ってくる条件変更画面戻る時のために、代価表に戻す
                // さらに巡ってくる条件変更画面戻る時に手順を追加する（条件変更ダイアログには直で戻るので）
                this.RestoreUpperPriceTable();
            }
            // 現在の条件変更画面を削除する
            this.RpContent.Value.GoTo(stackId);
        }

        /// <summary>
        /// 変更前の代価表に戻す
        /// </summary>
        protected void RestoreUpperPriceTable(bool isLogEnabled = true)
        {
            // 更新イベント一時的に削除
            this.RpConditionManager.Value.IsConditionCommitted.PropertyChanged -= this.PriceTableIsConditionCommitted_PropertyChanged;
            // The error handlers are detached so that the intermediate states during rollback
            // don't trigger display refreshes.
            this.RpConditionManager.Value.PriceTable.HasError.PropertyChanged -= this.PriceTableHasError_PropertyChanged;
            this.RpConditionManager.Value.PriceTable.HasErrorOrWarning.PropertyChanged -= this.PriceTableHasError_PropertyChanged;

            // Restores the saved conditions, including those of child elements.
            this.RpConditionManager.Value.RollbackCondition(); //ここで子要素の条件が戻る

            // The upper table is recalculated only for committed conditions whose latest
            // calculation was not Normal. The reason is then reset to Normal, so a second rollback
            // does not recalculate again.
            if (this.RpConditionManager.Value.IsConditionCommitted.Value == true && this.RpConditionManager.Value.PriceTable.LatestCalculationReason != PriceTableCalculationReasonType.Normal)
            {
                // 代価表条件変更画面で「戻る」を実行した場合は再計算を行い代価表を元に戻す
                this.RpConditionManager.Value.PriceTable.PriceTableSelectionManager.CalculateUpper(this.RpConditionManager.Value.PriceTable, isLogEnabled);
                this.RpConditionManager.Value.PriceTable.LatestCalculationReason = PriceTableCalculationReasonType.Normal;
            }
            // 更新イベント再登録
            this.RpConditionManager.Value.IsConditionCommitted.PropertyChanged += this.PriceTableIsConditionCommitted_PropertyChanged;
            // The handlers are reattached unconditionally after rollback and recalculation, so the
            // display follows the restored table from here on.
            this.RpConditionManager.Value.PriceTable.HasError.PropertyChanged += this.PriceTableHasError_PropertyChanged;
            this.RpConditionManager.Value.PriceTable.HasErrorOrWarning.PropertyChanged += this.PriceTableHasError_PropertyChanged;
        }

        /// <summary>
        /// 選択中のスタックを取得
        /// </summary>
        /// <returns></returns>
        protected IStack GetSelectedStack()
        {
            // 選択中のスタックを探す
            var stackNode = CoreContext.Construction.StackNodes.GetStackNode(CoreContext.Construction.RpSelectedStackId.Value);
            // A detail estimate area unit price stack can't be shown directly, so it is replaced
            // by its only child. Single throws unless there is exactly one child.
            if (stackNode.Stack is IConstructionPackageDetailEstimateAreaUnitPriceStack constructionPackageDetailEstimateAreaUnitPriceStack)
            {
                // 工事件名明細書単価の出来高部分はそのままでは表示できないので、子（実績処理代価表など）を探す
                stackNode = CoreContext.Construction.StackNodes.GetChildStackNodes(constructionPackageDetailEstimateAreaUnitPriceStack.StackId).Single();
            }
            // A node whose stack is not an IStack throws.
            return stackNode.Stack as IStack ?? throw new Exception();
        }

        #region Inteface
        /// <summary>
        /// 次の条件に移動（クリック）
        /// </summary>
        /// <param name="targetItem">ボタンをクリックされたアイテム</param>
        public void MoveToNextConditionByClick(PriceTableConditionListItemViewModel targetItem)
        {
            // A click passes (false, false). This moves only for items that are neither Input nor
            // Reference; for example, a click on an Input item does nothing.
            this.ConfirmMoveToNextCondition(targetItem, false, false);
        }
        /// <summary>
        /// 次の条件に移動（入力）
        /// </summary>
        /// <param name="targetItem">入力されたアイテム</param>
        public void MoveToNextConditionByInput(PriceTableConditionListItemViewModel targetItem)
        {
            // The new value is validated first, so the HasError check in
            // ConfirmMoveToNextCondition sees it. The call passes (false, true), which moves for
            // Reference items and other types, but not for Input items.
            this.UpdateViewStatuses(false);
            this.ConfirmMoveToNextCondition(targetItem, false, true);
        }
        /// <summary>
        /// 次の条件に移動（EnterKey押下）
        /// </summary>
        /// <param name="targetItem">ボタンをクリックされたアイテム</param>
        public void MoveToNextConditionByEnterPressed(PriceTableConditionListItemViewModel targetItem)
        {
            // Enter passes (true, false), which moves for Input items and other types, but not for
            // Reference items.
            this.ConfirmMoveToNextCondition(targetItem, true, false);
        }

        /// <summary>
        /// 次の条件に移動
        /// </summary>
        /// <param name="targetItem">対象となった条件一覧項目</param>
        /// <param name="isMoveByInputChanged">入力によるイベントかどうか</param>
        /// <param name="isMoveByReferenceChanged">参照によるイベントかどうか</param>
        private void ConfirmMoveToNextCondition(PriceTableConditionListItemViewModel targetItem, bool isMoveByInputChanged, bool isMoveByReferenceChanged)
        {
            // A null item never moves the selection.
            if (targetItem == null) return;

            // 左右カーソルキーのみで移動は反応させない
            if (!targetItem.RpIsSelected.Value) return;

            // Input items move only on Enter, and Reference items only on the input path.
            if (targetItem.Value.InputType == ConditionInputType.Input && !isMoveByInputChanged) return;
            if (targetItem.Value.InputType == ConditionInputType.Reference && !isMoveByReferenceChanged) return;

            // 子要素を持つ場合は次の条件に移動しない
            if (targetItem.Value.HasChild) return;

            // エラーが発生していない場合、次の条件に移動する
            if (RpSelectedLevel0Item.Value != null && !this.RpSelectedLevel0Item.Value.HasError)
            {
                // Moves only when the current level-0 item has no error.
                MoveToNextCondition();
            }
        }

        /// <summary>
        /// 次の条件に移動
        /// </summary>
        private void MoveToNextCondition()
        {
            // Finds the current item by its condition code and then selects the first later item
            // that is visible and enabled. For example, with A, B and C, where B is hidden and A
            // is selected, C is chosen. If there is none, the selection stays as it is.
            var select = this.RpSelectedLevel0Item.Value?.Value.ConditionCode;
            var enumerator = this.RpLevel0Items.Value.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Value.ConditionCode.Value == select.Value)
                {
                    while (enumerator.MoveNext())
                    {
                        if (enumerator.Current.RpIsVisible.Value && enumerator.Current.RpIsEnabled.Value)
                        {
                            this.RpSelectedLevel0Item.Value = enumerator.Current;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 選択されたGridレベル0の条件を更新する（推奨学習値の適用後に使用する）
        /// </summary>
        /// <param name="condition">選択対象の条件</param>
        public void SelectLevel0Condition(PriceTableConditionEntity condition)
        {
            // The selection handler is detached so the assignment below does not apply the
            // recommendation again; the lists are built directly here instead.
            this.RpSelectedLevel0Item.PropertyChanged -= this.RpSelectLevel0Item_PropertyChanged;
            if (condition == null)
            {
                this.RpSelectedLevel0Item.Value = null;
                this.RpItemsListClear();
            }
            else
            {
                // First throws unless the condition is one of the current level-0 items.
                this.RpSelectedLevel0Item.Value = this.RpLevel0Items.Value.First(x => x.Value.ConditionCode.Value == condition.ConditionCode.Value);
                var targetItem = this.RpSelectedLevel0Item.Value;
                var targetListBoxViewModel = new PriceTableConditionListBoxViewModel(this.RpConditionManager.Value, targetItem, this.SelectedConditionChangedAction, this.MoveToNextConditionByInputAction, this.ItemDoubleClickedAction);
                this.AddToListBoxViewModelCollection(targetListBoxViewModel, true);
            }
            // Not forced, like the other selection-driven refreshes.
            this.UpdateViewStatuses(false);
            // The handler is reattached after the rebuild, even if it was not attached before this
            // call.
            this.RpSelectedLevel0Item.PropertyChanged += this.RpSelectLevel0Item_PropertyChanged;
            // Lets the view react once the selection and its lists are in place.
            this.SelectLevel0Action?.Invoke();
        }

        /// <summary>
        /// 選択中のPriceTableConditionListItemViewModelを返す
        /// </summary>
        /// <returns>選択中のPriceTableConditionListItemViewModel</returns>
        private PriceTableConditionListItemViewModel GetSelectedLowerItem()
        {
            // With no lists there is no lower item.
            if (this.RpItemsList.Value == null || this.RpItemsList.Value.Count() == 0) return null;

            // Searches from the deepest level upward, so the deepest selected item is returned, or
            // null if no level has a selection.
            for (var itemNo = this.RpItemsList.Value.Count() - 1; itemNo >= 0; itemNo--)
            {
                if (this.RpItemsList.Value[itemNo].RpSelectedItem.Value != null)
                {
                    return this.RpItemsList.Value[itemNo].RpSelectedItem.Value;
                }
            }
            return null;
        }
        #endregion
        #region 学習値・推奨学習値

        /// <summary>
        /// 学習値が変更された
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">変更時の値を含んだパラメータ</param>
        private void RpLearning_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Writes the user's learning choice back to the manager, which
            // GoToNextPriceTableDetail reads through RpLearning.
            this.RpConditionManager.Value.LearningType = this.RpLearning.Value;
        }

        /// <summary>
        /// 推奨学習値が変更された
        /// </summary>
        /// <param name="sender">イベント送信者</param>
        /// <param name="e">変更時の値を含んだパラメータ</param>
        private void RpRecommendLearning_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Writes the recommended learning choice back to the manager. The same value is passed
            // to ApplyRecommend on every selection.
            this.RpConditionManager.Value.RecommendLearningType = this.RpRecommendLearning.Value;
        }

        #endregion
        /// <summary>
        /// dispose
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Runs once; later calls do nothing.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The callbacks are cleared first so that no list box can call back into this
                    // view model while it is torn down.
                    this.SelectLevel0Action = null;
                    this.SelectedConditionChangedAction = null;
                    this.MoveToNextConditionByInputAction = null;
                    this.ItemDoubleClickedAction = null;

                    this.RpLearning.PropertyChanged -= this.RpLearning_PropertyChanged;
                    this.RpRecommendLearning.PropertyChanged -= this.RpRecommendLearning_PropertyChanged;
                    // These detach from the current manager and price table, if a condition
                    // screen was ever shown.
                    if (this.RpConditionManager.Value != null)
                    {
                        this.RpConditionManager.Value.IsConditionCommitted.PropertyChanged -= this.PriceTableIsConditionCommitted_PropertyChanged;
                        this.RpConditionManager.Value.PriceTable.HasError.PropertyChanged -= this.PriceTableHasError_PropertyChanged;
                        this.RpConditionManager.Value.PriceTable.HasErrorOrWarning.PropertyChanged -= this.PriceTableHasError_PropertyChanged;
                    }
                    this.RpContent.PropertyChanged -= this.RpContent_PropertyChanged;
                    this.RpSelectedLevel0Item.PropertyChanged -= this.RpSelectLevel0Item_PropertyChanged;

                    // Disposes every list box and its items.
                    this.RpItemsListClear();

                    // The selection handler was detached above, so this assignment triggers no
                    // rebuild.
                    this.RpSelectedLevel0Item.Value = null;
                    if (this.RpLevel0Items.Value != null)
                    {
                        // Each level-0 item is disposed after it is deselected.
                        foreach (var Level0Item in this.RpLevel0Items.Value) Level0Item.Dispose();
                    }
                }
                // Marks the instance so that repeated Dispose calls are ignored.
                disposedValue = true;
            }
        }

        /// <summary>
        /// dispose
        /// </summary>
        public void Dispose()
        {
            // Calls Dispose(true) only; no finalizer path is shown.
            this.Dispose(true);
        }
    }
}
