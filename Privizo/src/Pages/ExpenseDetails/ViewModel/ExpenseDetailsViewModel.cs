/*
 * Drives the cost breakdown grid. It turns the estimate's areas into rows of cost items with one
 * column per area, and puts the combined column first when there are several areas. The grid is
 * rebuilt whenever prices, breakdown kinds, unit prices, the site-condition correction or the undo
 * history change. Almost every handler runs Expense.CalculateAll and then LoadExpenseItems, so
 * cell view models are always discarded and rebuilt from the entities rather than patched. Edits
 * run inside UndoRedo transactions that open and close with a recalculation entry, and
 * construction-price edits pass their difference on to adjustment items within limits. Entity
 * subscriptions are added in InitializeExpenseTargetArea and removed in RemoveEventHandler, so
 * those two must stay paired.
 */
using NLog;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Privizo.Common.Utility;
using System.Reactive.Disposables;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.UndoRedo;
using Privizo.Model.Notifiers;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Types;

namespace Privizo.Pages.ExpenseDetails.ViewModel
{
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class ExpenseDetailsViewModel : BindableBase, IDisposable
    {
        /// <summary>ロガー</summary>
        private readonly ILogger logger;

        #region モーダル
        /// <summary>項目内訳明細更新リクエスト</summary>
        public InteractionRequest<Confirmation> OverallExpenseItemsUpdateRequest { get; } = new InteractionRequest<Confirmation>();
        #endregion モーダル

        #region コマンド
        /// <summary>初期化コマンド</summary>
        public ReactiveCommand RcInitialize { get; } = new ReactiveCommand();

        /// <summary>項目内訳明細リセットコマンド</summary>
        public ReactiveCommand RcResetExpenseItems { get; } = new ReactiveCommand();

        /// <summary>内訳設定を表示コマンド</summary>
        public ReactiveCommand RcDisplayExpenseKindSettingPanel { get; } = new ReactiveCommand();

        /// <summary>単価区分切替コマンド</summary>
        public ReactiveCommand RcChangeUnitPriceKind { get; } = new ReactiveCommand();

        /// <summary>現場減・現場環境適用の積算対象/積算対象外切替</summary>
        public ReactiveCommand<bool> RcChangeSiteClosingCorrection { get; } = new ReactiveCommand<bool>();
        #endregion コマンド

        #region プロパティ（値）
        /// <summary>見積要素群</summary>
        public ObservableCollection<ExpenseTargetAreaViewModel> ExpenseTargetAreas { get; } = new ObservableCollection<ExpenseTargetAreaViewModel>();

        /// <summary>選択された見積要素</summary>
        public ReactiveProperty<ExpenseTargetAreaViewModel> RpSelectedExpenseTargetArea { get; } = new ReactiveProperty<ExpenseTargetAreaViewModel>();

        /// <summary>選択した項目内訳明細</summary>
        public ReactiveProperty<ExpenseItemViewModel> RpSelectedExpenseItem { get; } = new ReactiveProperty<ExpenseItemViewModel>();

        /// <summary>ヘッダー項目</summary>
        public ObservableCollection<CombinedHeaderViewModel> HeaderItems { get; } = new ObservableCollection<CombinedHeaderViewModel>();

        /// <summary>項目内訳明細の概要項目</summary>
        public ObservableCollection<OverallExpenseItemViewModel> OverallExpenseItems { get; } = new ObservableCollection<OverallExpenseItemViewModel>();

        /// <summary>操作モード</summary>
        public ReactiveProperty<ExpenseDetailsOperationMode> RpOperationMode { get; } = new ReactiveProperty<ExpenseDetailsOperationMode>();

        /// <summary>集計パネルの表示有無</summary>
        public static ReactivePropertySlim<bool> RpIsAggregatePanelVisible { get; } = new ReactivePropertySlim<bool>(true);

        /// <summary>現場減・環境減適用の通知</summary>
        private SiteClosingCorrectionSettingNotifier SiteClosingCorrectionSettingNotifier { get; } = new SiteClosingCorrectionSettingNotifier();

        /// <summary>現場減・環境減適用ボタンの表示有無</summary>
        public ReactivePropertySlim<bool> RpIsVisibleSiteClosingCorrectionButton { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>現場減・環境減適用の積算対象/積算対象外</summary>
        public ReactivePropertySlim<bool> RpIsTargetSiteClosingCorrection { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>単価区分更新の必要有無</summary>
        public ReactivePropertySlim<bool> RpIsNeedToUpdateUnitPriceKind { get; } = new ReactivePropertySlim<bool>(false);

        /// <summary>総合評価の結合方法</summary>
        public ReactiveProperty<CombineType> RpCombineType { get; private set; }
        #endregion プロパティ（値）

        #region コレクション
        /// <summary>ReactivePropertyの削除のリスト</summary>
        protected CompositeDisposable Disposable { get; } = new CompositeDisposable();
        #endregion コレクション

        /// <summary>デザイン用のコンストラクタ</summary>
        [Obsolete("デザイン用")]
        public ExpenseDetailsViewModel() { }

        /// <summary>コンストラクタ</summary>
        public ExpenseDetailsViewModel(ILogger logger)
        {
            this.logger = logger;

            // The undo/redo notifier is a shared singleton, so these handlers are detached again
            // in Dispose; while attached, the singleton holds a reference to this page and keeps
            // invoking it.
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;

            // The constructor never calls LoadExpenseItems itself, so rows appear only once
            // RcInitialize or another handler runs.
            RcInitialize.Subscribe(Initialize);
            RcResetExpenseItems.Subscribe(ResetExpenseItems);
            RcDisplayExpenseKindSettingPanel.Subscribe(App.PrivizoMainWindow.SwitchPanelExpenseKindSetting);
            RcChangeUnitPriceKind.Subscribe(App.PrivizoMainWindow.ShowUnitPriceKindSetting);
            RcChangeSiteClosingCorrection.Subscribe(ChangeSiteClosingCorrection);
            // These three flags are copied once here. Later they change only through
            // IsTargetSiteClosingCorrection_PropertyChanged, Construction_UnitPriceChanged and
            // UndoRedo_RefreshRaised.
            RpIsTargetSiteClosingCorrection.Value = CoreContext.Construction.SiteClosingCorrectionState.IsTarget.Value;
            RpIsVisibleSiteClosingCorrectionButton.Value = Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            RpIsNeedToUpdateUnitPriceKind.Value = Construction.IsNeedToUpdateUnitPriceKind.Value;
            InitializeEventHandler();
            InitializeExpenseTargetArea();
            // The mode is judged last. AllAreas and every price handler branch on RpOperationMode,
            // so nothing that reads AllAreas should run before this line.
            RpOperationMode.Value = JudgeOperationMode();
        }
        /// <summary>
        /// Both shortcuts read CoreContext on every access, so they point at whatever construction
        /// it holds at that moment, not at the one whose events were subscribed.
        /// </summary>
        public ConstructionEntity Construction => CoreContext.Construction;
        public ExpenseEntity Expense => CoreContext.Construction.Expense;
        /// <summary>
        /// Gives the grid's column order, and the price handlers rely on it when they map a cell's
        /// column index to an entity with ElementAt.
        /// </summary>
        public IEnumerable<ExpenseTargetAreaEntity> AllAreas
        {
            get
            {
                if (RpOperationMode.Value == ExpenseDetailsOperationMode.SingleConstruction)
                {
                    return Expense.ExpenseTargetAreas;
                }
                else if (RpOperationMode.Value == ExpenseDetailsOperationMode.CombinedConstruction)
                {
                    // The combined area comes first: with areas A and B the sequence is [Combined,
                    // A, B], so column 0 is the combined area and column 1 is A.
                    return new[] { Expense.CombinedArea }.Concat(Expense.ExpenseTargetAreas);
                }
                else
                {
                    // Any other mode yields no areas; for ExpenseKindNotSetting this means
                    // LoadExpenseItems builds rows with no headers and no cells.
                    return Enumerable.Empty<ExpenseTargetAreaEntity>();
                }
            }
        }

        /// <summary>
        /// Recalculation must come first because LoadExpenseItems only copies the entities' current
        /// values into new view models.
        /// </summary>
        private void Initialize()
        {
            Expense.CalculateAll();
            LoadExpenseItems();
        }
        /// <summary>
        /// Undoes the subscriptions and also disposes RpCombineType and the area view models, so
        /// nothing is live until InitializeEventHandler and InitializeExpenseTargetArea run again.
        /// </summary>
        private void RemoveEventHandler()
        {
            // RpCombineType stays null until it has been created, hence the null-conditional call.
            RpCombineType?.Dispose();
            foreach (var x in Expense.ExpenseTargetAreas)
            {
                x.ExpenseKindChanged -= ExpenseTargetArea_ExpenseKindChanged;
            }

            foreach (var x in OverallExpenseItems)
            {
                foreach (var y in x.ExpenseItems)
                {
                    y.PriceChanged -= ExpenseItem_PriceChanged;
                    y.PriceChanged -= ConstructionPrice_PriceChanged;
                }
            }

            Construction.UnitPriceChanged -= Construction_UnitPriceChanged;
            Expense.ExpenseTargetAreasReseted -= Expense_ExpenseTargetAreasReset;
            SiteClosingCorrectionSettingNotifier.Received -= SiteClosingCorrection_SettingChanged;
            CoreContext.Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged -= IsTargetSiteClosingCorrection_PropertyChanged;

            ExpenseTargetAreas.Dispose();
        }

        /// <summary>
        /// The counterpart of RemoveEventHandler: follows the expense's combine type and the
        /// construction's unit-price, area-reset and site-closing-correction changes. The area and
        /// row handlers come with InitializeExpenseTargetArea and LoadExpenseItems.
        /// </summary>
        private void InitializeEventHandler()
        {
            RpCombineType = Expense.CombineType.ToReactivePropertyAsSynchronized(x => x.Value, ReactivePropertyMode.DistinctUntilChanged);
            RpCombineType.Subscribe(CombineTypeChanged);
            Construction.UnitPriceChanged += Construction_UnitPriceChanged;
            Expense.ExpenseTargetAreasReseted += Expense_ExpenseTargetAreasReset;
            SiteClosingCorrectionSettingNotifier.Received += SiteClosingCorrection_SettingChanged;
            CoreContext.Construction.SiteClosingCorrectionState.IsTarget.PropertyChanged += IsTargetSiteClosingCorrection_PropertyChanged;
        }

        /// <summary>IReactivePropertyの情報を削除するメソッド</summary>
        private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e)
        {
            // Only tears down; the matching rebuild is in UndoRedo_RefreshRaised.
            RemoveEventHandler();
        }
        /// <summary>Undo/Redoのリフレッシュ時のハンドル</summary>
        private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
        {
            // Order matters: the flag is resynced, then handlers and area view models are rebuilt,
            // and only then does Initialize recalculate and reload the grid against the restored
            // entities.
            RpIsTargetSiteClosingCorrection.Value = CoreContext.Construction.SiteClosingCorrectionState.IsTarget.Value;
            InitializeEventHandler();
            InitializeExpenseTargetArea();
            Initialize();
        }

        /// <summary>総合評価の結合方法が変更したときのハンドル</summary>
        private void CombineTypeChanged(CombineType combineType)
        {
            Expense.CalculateAll();
            LoadExpenseItems();
        }
        /// <summary>見積要素の金額が変更したときのハンドル</summary>
        private void ExpenseTargetArea_PriceChanged(object sender, EventArgs e)
        {
            Expense.CalculateAll();
            LoadExpenseItems();
        }
        /// <summary>工事の単価マスタが変更したときのハンドル</summary>
        private void Construction_UnitPriceChanged(object sender, EventArgs e)
        {
            // Tears down and rebuilds every subscription and area view model instead of patching
            // them; unlike the other handlers, it neither recalculates nor reloads the grid.
            RemoveEventHandler();
            InitializeEventHandler();
            InitializeExpenseTargetArea();
            // Both flags come from the construction's unit-price state, so they are refreshed
            // together with the rebuild.
            RpIsVisibleSiteClosingCorrectionButton.Value = Construction.SiteClosingCorrectionState.HasSiteClosingCorrectionData.Value;
            RpIsNeedToUpdateUnitPriceKind.Value = Construction.IsNeedToUpdateUnitPriceKind.Value;
        }
        /// <summary>見積要素が変更したときのハンドル</summary>
        private void Expense_ExpenseTargetAreasReset(object sender, EventArgs e)
        {
            // Recalculates before rebuilding the area view models so they are created from
            // up-to-date totals, then reloads the grid.
            Expense.CalculateAll();
            foreach (var x in ExpenseTargetAreas)
            {
                x.Entity.ExpenseKindChanged -= ExpenseTargetArea_ExpenseKindChanged;
            }
            InitializeExpenseTargetArea();
            LoadExpenseItems();
        }
        /// <summary>見積要素の内訳コードが変更したときのハンドル</summary>
        private void ExpenseTargetArea_ExpenseKindChanged(object sender, ExpenseKindChangedEventArgs e)
        {
            Expense.CalculateAll();
            LoadExpenseItems();
        }
        /// <summary>予算書の項目内訳明細(Entity)が変更したときのハンドル</summary>
        private void ExpenseItem_PriceChanged(object sender, EventArgs e)
        {
            // Opens a transaction so the entries below undo and redo as one step.
            var undoStackId = UndoRedo.StartTransactionMode();
            // The forward action is empty and the reverse recalculates, so on undo the
            // recalculation runs after the restored item values are applied.
            UndoRedo.AddUndo(
                () => { },//TransactionModeを開始するためだけにUndoを純粋に積む。
                () =>
                {
                    Expense.CalculateAll();
                    LoadExpenseItems();
                }
            );

            // The sender is the cell view model whose price changed, not the entity.
            var expenseItem = (ExpenseItemViewModel)sender;
            if (RpOperationMode.Value == ExpenseDetailsOperationMode.SingleConstruction)
            {
                // Single mode has exactly one area, so the first area is the edited one.
                var area = Expense.ExpenseTargetAreas.First();
                // The edited cell is matched to its entity by ConstitutionSequence; Single throws
                // if that sequence is missing or appears twice in the area.
                var beforeExpenseItemValue = area.SingleItems.Single(x => x.ConstitutionSequence == expenseItem.ConstitutionSequence).Clone();//Undo用に現在の値を先取りしてキャッシュ
                // The forward action applies the edited value through CalculateNewParameter; the
                // reverse action feeds back the snapshot taken above.
                UndoRedo.AddUndo(//Undoを登録   
                      () => area.CalculateNewParameter(new ExpenseItemEntity[] { expenseItem.ToEntity(true) })
                    , () => area.CalculateNewParameter(new ExpenseItemEntity[] { beforeExpenseItemValue })
                );
            }
            else if (RpOperationMode.Value == ExpenseDetailsOperationMode.CombinedConstruction)
            {
                // Finds the row holding this cell and takes the cell's position in it, which is
                // its column. Because AllAreas puts the combined area at index 0, the same index
                // picks the entity.
                var index = OverallExpenseItems.FirstOrDefault(x => x.ExpenseItems.Contains(expenseItem)).ExpenseItems.IndexOf(expenseItem);
                var area = AllAreas.ElementAt(index);

                var beforeExpenseItemValue = area.SingleItems.Single(x => x.ConstitutionSequence == expenseItem.ConstitutionSequence).Clone();//Undo用に現在の値を先取りしてキャッシュ
                UndoRedo.AddUndo(//Undoを登録   
                      () => area.CalculateNewParameter(new ExpenseItemEntity[] { expenseItem.ToEntity(true) })
                    , () => area.CalculateNewParameter(new ExpenseItemEntity[] { beforeExpenseItemValue })
                );
            }

            // Closing entry: the forward action recalculates and reloads after the new value is
            // applied, and the reverse is empty because the opening entry already covers undo.
            UndoRedo.AddUndo(
                () =>
                {
                    Expense.CalculateAll();
                    LoadExpenseItems();
                },
                () => { }
            );

            UndoRedo.ExitTransactionMode(undoStackId, AddUndoStackReasonType.ExpenseItems, new UndoRedoStackView(CoreContext.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Expense));
        }
        /// <summary>予算書の項目内訳明細(Entity)の施工費が変更したときのハンドル</summary>
        private void ConstructionPrice_PriceChanged(object sender, EventArgs e)
        {
            // Uses the same bracketed transaction as other items. The middle step may move the
            // difference into or out of adjustment items, and the transaction is broken off when a
            // decrease cannot be absorbed.
            var undoStackId = UndoRedo.StartTransactionMode();
            UndoRedo.AddUndo(
                () => { },//TransactionModeを開始するためだけにUndoを純粋に積む。
                () =>
                {
                    Expense.CalculateAll();
                    LoadExpenseItems();
                }
            );


            var senderExpenseItem = (ExpenseItemViewModel)sender;
            // Rows with an adjustment sequence above zero in any column; these are the items that
            // can absorb a change in the construction price.
            var adjustmentItems = OverallExpenseItems
                                  .Where(x => x.ExpenseItems.Any(a => a.ConstructionPriceAdjustmentSequence > 0))
                                  .ToArray();

            // Column index of the edited cell; First throws if the cell is not in any loaded row.
            var expenseItemsIndex = OverallExpenseItems.First(x => x.ExpenseItems.Contains(senderExpenseItem)).ExpenseItems.IndexOf(senderExpenseItem);

            var isError = false;
            // With one area the single-construction rules always apply with column 0, since
            // AllAreas has no combined column then.
            if (Expense.ExpenseTargetAreas.Count == 1)
            {
                isError = SingleConstructionPrice_PriceChanged(sender, adjustmentItems, Expense.ExpenseTargetAreas.First(), 0);
            }
            else if (Expense.ExpenseTargetAreas.Count > 1)
            {
                // With several areas, column 0 is the combined area and gets the combined rules;
                // every other column is a real area handled like a single construction.
                var area = AllAreas.ElementAt(expenseItemsIndex);
                if (area.IsCombinedArea)
                {
                    isError = CombinedConstructionPrice_PriceChanged(sender, adjustmentItems, area, expenseItemsIndex);
                }
                else
                {
                    isError = SingleConstructionPrice_PriceChanged(sender, adjustmentItems, area, expenseItemsIndex);
                }
            }
            else
            {
                throw new NotSupportedException();
            }

            // The closing entry is added before the outcome is known; on failure the transaction
            // ends through BreakTransactionMode instead of ExitTransactionMode.
            UndoRedo.AddUndo(
                () =>
                {
                    Expense.CalculateAll();
                    LoadExpenseItems();
                }
                ,
                () => { }
            );

            if (isError == false)
            {
                UndoRedo.ExitTransactionMode(undoStackId, AddUndoStackReasonType.ExpenseItems, new UndoRedoStackView(CoreContext.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Expense));
                return;
            }

            // On failure, the construction-price cell in the edited column is flagged. This
            // handler does not reload the grid, so the flag stays on the current cell view model.
            OverallExpenseItems
                .First(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice)
                .ExpenseItems[expenseItemsIndex]
                .IsConstructionPriceAdjustmentError
                .Value = true;
            UndoRedo.BreakTransactionMode();
        }
        /// <summary>単体工事の場合に施工費の主な処理メソッド</summary>
        private bool SingleConstructionPrice_PriceChanged(object sender, IEnumerable<OverallExpenseItemViewModel> adjustmentItems, ExpenseTargetAreaEntity area, int expenseItemsIndex = 0)
        {
            var senderExpenseItem = (ExpenseItemViewModel)sender;

            // Without adjustment rows the edit is recorded as is. With them, the difference
            // between the new price and SourcePrice is passed to adjustment items in the same
            // column. Returns true only when a decrease cannot be fully absorbed.
            if (adjustmentItems.Any())
            {
                var changePriceExpenseItems = new List<ExpenseItemEntity>();
                changePriceExpenseItems.Add(senderExpenseItem.ToEntity(true));
                if (senderExpenseItem.Price.Value > senderExpenseItem.SourcePrice)
                {
                    // An increase goes entirely to the item with the lowest sequence in this
                    // column. Example: SourcePrice 1000 edited to 1200 gives a difference of 200,
                    // so an adjustment item with SourcePrice 500 is set to 700.
                    var targetAdjustmentItemConstructionPriceAdjustmentSequence = adjustmentItems.Min(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence);
                    var targetAdjustmentItem = adjustmentItems.First(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence == targetAdjustmentItemConstructionPriceAdjustmentSequence).ExpenseItems[expenseItemsIndex];

                    var differencePrice = senderExpenseItem.Price.Value - senderExpenseItem.SourcePrice;//全体から上がった分の足し算
                    var priceChange = targetAdjustmentItem.SourcePrice + differencePrice;
                    changePriceExpenseItems.Add(targetAdjustmentItem.ToEntity(priceChange));

                    // Snapshot of every entity about to change, taken before the forward action
                    // applies anything, so undo restores both the edited item and the adjustment
                    // item.
                    var beforeExpenseItemsValue = area.SingleItems.Where(x => changePriceExpenseItems.Any(y => y.ConstitutionSequence == x.ConstitutionSequence)).Clone().ToArray();
                    UndoRedo.AddUndo(//Undoを登録
                          () => area.CalculateNewParameter(changePriceExpenseItems.ToArray())
                        , () => area.CalculateNewParameter(beforeExpenseItemsValue)
                    );
                    return false;
                }
                else if (senderExpenseItem.Price.Value < senderExpenseItem.SourcePrice)
                {
                    // A decrease is taken from adjustment items in sequence order 1, 2, and so on.
                    // Each item can drop only to its floor, which is SourcePrice times
                    // ConstructionPriceAdjustmentMinimumLimit, truncated to a whole number.
                    var differencePrice = senderExpenseItem.SourcePrice - senderExpenseItem.Price.Value;//全体から下がった分のorder区分を上に沿った場合の引き算
                    // Example: a drop of 300, with item 1 at 400 and limit 0.5 (floor 200), sets
                    // item 1 to 200 and leaves 100. Item 2 at 300 with limit 0.5 (floor 150) then
                    // becomes 200, the remainder is 0, and the next pass breaks out.
                    for (int i = 1; i < adjustmentItems.Select(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence).Max() + 1; i++)
                    {
                        if (differencePrice == decimal.Zero) break;

                        // The row is matched on this column's sequence and its cell is taken
                        // from this column; a sequence number absent from this column is skipped.
                        var row = adjustmentItems.FirstOrDefault(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence == i);
                        if (row == null) continue;

                        var item = row.ExpenseItems[expenseItemsIndex];
                        var min = decimal.ToInt64(item.SourcePrice * (decimal)item.ConstructionPriceAdjustmentMinimumLimit);
                        decimal setPrice = 0;
                        // The test is strictly greater. Landing exactly on the floor takes the
                        // else branch, which sets the floor and subtracts the same amount, so the
                        // result is the same.
                        if (item.SourcePrice - differencePrice > min)
                        {
                            setPrice = item.SourcePrice - differencePrice;
                            differencePrice = 0;
                        }
                        else
                        {
                            setPrice = min;
                            var restrictiveMin = item.SourcePrice - min;
                            differencePrice -= restrictiveMin;
                        }
                        changePriceExpenseItems.Add(item.ToEntity(setPrice));
                    }

                    // An unabsorbed remainder rejects the edit: no undo entry is added, the area
                    // is recalculated with no changes, and true tells the caller to flag the cell.
                    if (differencePrice != decimal.Zero)
                    {
                        area.CalculateNewParameter(Array.Empty<ExpenseItemEntity>());
                        return true;
                    }

                    var beforeExpenseItemsValue = area.SingleItems.Where(x => changePriceExpenseItems.Any(y => y.ConstitutionSequence == x.ConstitutionSequence)).Clone().ToArray();
                    UndoRedo.AddUndo(//Undoを登録
                          () => area.CalculateNewParameter(changePriceExpenseItems.ToArray())
                        , () => area.CalculateNewParameter(beforeExpenseItemsValue)
                    );
                    return false;
                }
                else
                {
                    // The price equals SourcePrice, so there is nothing to apply; the area is only
                    // recalculated with an empty change set.
                    area.CalculateNewParameter(Array.Empty<ExpenseItemEntity>());
                    return false;
                }
            }
            else
            {
                // There are no adjustment rows in the grid, so only the edited item changes.
                var beforeExpenseItemsValue = area.SingleItems.Single(x => senderExpenseItem.ConstitutionSequence == x.ConstitutionSequence).Clone();//Undo用に現在の値を先取りしてキャッシュ
                UndoRedo.AddUndo(//Undoを登録   
                   () => area.CalculateNewParameter(new[] { senderExpenseItem.ToEntity(true) })
                   , () => area.CalculateNewParameter(new[] { beforeExpenseItemsValue })
               );
                return false;
            }
        }
        /// <summary>総合工事の場合に施工費の主な処理メソッド</summary>
        private bool CombinedConstructionPrice_PriceChanged(object sender, IEnumerable<OverallExpenseItemViewModel> adjustmentItems, ExpenseTargetAreaEntity area, int expenseItemsIndex = 0)
        {
            var senderExpenseItem = (ExpenseItemViewModel)sender;

            // For the combined column, both directions use only the lowest-sequence adjustment
            // item.
            if (adjustmentItems.Any())
            {
                var targetAdjustmentItemConstructionPriceAdjustmentSequence = adjustmentItems.Min(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence);
                var targetAdjustmentItem = adjustmentItems.First(x => x.ExpenseItems[expenseItemsIndex].ConstructionPriceAdjustmentSequence == targetAdjustmentItemConstructionPriceAdjustmentSequence).ExpenseItems[expenseItemsIndex];

                var changePriceExpenseItems = new List<ExpenseItemEntity>();
                changePriceExpenseItems.Add(senderExpenseItem.ToEntity(true));//この行はわかりやすくするために分けてある
                if (senderExpenseItem.Price.Value > senderExpenseItem.SourcePrice)
                {
                    var differencePrice = senderExpenseItem.Price.Value - senderExpenseItem.SourcePrice;//全体から上がった分の足し算
                    var priceChange = targetAdjustmentItem.SourcePrice + differencePrice;
                    changePriceExpenseItems.Add(targetAdjustmentItem.ToEntity(priceChange));

                    var beforeExpenseItemsValue = area.SingleItems.Where(x => changePriceExpenseItems.Any(y => y.ConstitutionSequence == x.ConstitutionSequence)).Clone().ToArray();
                    UndoRedo.AddUndo(//Undoを登録
                          () => area.CalculateNewParameter(changePriceExpenseItems.ToArray())
                        , () => area.CalculateNewParameter(beforeExpenseItemsValue)
                    );
                    return false;
                }
                else if (senderExpenseItem.Price.Value < senderExpenseItem.SourcePrice)
                {
                    // There is no minimum limit and no cascade: the target may fall to zero but
                    // not below. Example: a target at 300 absorbs a drop of 300 and becomes 0,
                    // while a drop of 301 is rejected.
                    var differencePrice = senderExpenseItem.SourcePrice - senderExpenseItem.Price.Value;//全体から下がった分のorder区分を上に沿った場合の引き算
                    if (targetAdjustmentItem.SourcePrice - differencePrice >= 0)
                    {
                        var setPrice = targetAdjustmentItem.SourcePrice - differencePrice;
                        differencePrice = 0;

                        changePriceExpenseItems.Add(targetAdjustmentItem.ToEntity(setPrice));

                        var beforeExpenseItemsValue = area.SingleItems.Where(x => changePriceExpenseItems.Any(y => y.ConstitutionSequence == x.ConstitutionSequence)).Clone().ToArray();
                        UndoRedo.AddUndo(//Undoを登録
                              () => area.CalculateNewParameter(changePriceExpenseItems.ToArray())
                            , () => area.CalculateNewParameter(beforeExpenseItemsValue)
                        );
                        return false;
                    }
                    else
                    {
                        // Rejected decrease: the area is recalculated with no changes, and true
                        // makes the caller flag the cell and break the transaction.
                        area.CalculateNewParameter(Array.Empty<ExpenseItemEntity>());
                        return true;
                    }
                }
                else
                {
                    area.CalculateNewParameter(Array.Empty<ExpenseItemEntity>());
                    return false;
                }
            }
            else
            {
                var beforeExpenseItemsValue = area.SingleItems.Single(x => senderExpenseItem.ConstitutionSequence == x.ConstitutionSequence).Clone();//Undo用に現在の値を先取りしてキャッシュ
                UndoRedo.AddUndo(//Undoを登録   
                   () => area.CalculateNewParameter(new[] { senderExpenseItem.ToEntity(true) })
                   , () => area.CalculateNewParameter(new[] { beforeExpenseItemsValue })
               );
                return false;
            }
        }
        /// <summary>現場減・現場環境減適用の適用有無が変更したときのハンドル</summary>
        private void SiteClosingCorrection_SettingChanged(object sender, EventArgs e)
        {
            Expense.CalculateAll();
            LoadExpenseItems();
        }
        /// <summary>現場減・現場環境減適用の積算対象/積算対象外が変更したときのハンドル</summary>
        private void IsTargetSiteClosingCorrection_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only mirrors the construction state into the bound flag; it does not recalculate or
            // reload.
            RpIsTargetSiteClosingCorrection.Value = CoreContext.Construction.SiteClosingCorrectionState.IsTarget.Value;
        }

        /// <summary>項目内訳明細を読込むメソッド</summary>
        public void LoadExpenseItems()
        {
            // The mode is judged again on every load, so a change in area count between loads
            // switches the layout. The two modes without a usable breakdown leave the previous
            // rows in place.
            RpOperationMode.Value = JudgeOperationMode();
            if (RpOperationMode.Value == ExpenseDetailsOperationMode.Nothing ||
                RpOperationMode.Value == ExpenseDetailsOperationMode.CanNotExpenseKindSetting) return;

            HeaderItems.Clear();
            // The main-area marker is shown only when there is more than one area.
            foreach (var area in AllAreas)
                HeaderItems.Add(new CombinedHeaderViewModel(area.ExpenseTargetAreaName, Expense.ExpenseTargetAreas.Count() > 1 && area == Expense.MainArea));

            OverallExpenseItems.Clear();
            // Rows come from the combined area's items, and each area supplies the item at the
            // same position. Every area's CombinedItems must therefore line up one to one with the
            // combined area's; an area with fewer items makes ElementAt throw.
            for (int i = 0; i < Expense.CombinedArea.CombinedItems.Count(); i++)
            {
                var nothingArea = Expense.CombinedArea.CombinedItems.ElementAt(i);
                var overallExpenseItemsVM = new OverallExpenseItemViewModel(nothingArea.ConstructionCostConstitutionType);
                overallExpenseItemsVM.RpName.Value = nothingArea.GetNameWithLevel();

                foreach (var area in AllAreas)
                {
                    var expenseItemEntity = area.CombinedItems.ElementAt(i);
                    // Cell view models are created fresh on every load. Construction-price cells
                    // get the handler that passes changes on to adjustment items; all other cells
                    // get the plain handler.
                    var expenseItemVM = new ExpenseItemViewModel(expenseItemEntity);
                    overallExpenseItemsVM.ExpenseItems.Add(expenseItemVM);
                    //施工費の場合のみハンドラが異なる
                    if (expenseItemVM.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice)
                        expenseItemVM.PriceChanged += ConstructionPrice_PriceChanged;
                    else
                        expenseItemVM.PriceChanged += ExpenseItem_PriceChanged;
                }

                OverallExpenseItems.Add(overallExpenseItemsVM);
            }

            // Tells the view the rows were rebuilt; the request carries no confirmation content.
            OverallExpenseItemsUpdateRequest.Raise(null);

        }

        /// <summary>項目内訳明細をリセットするメソッド</summary>
        private void ResetExpenseItems()
        {
            //TransactionModeを開始するためだけにUndoを純粋に積む。
            var undoStackId = UndoRedo.StartTransactionMode();
            // Opening entry: its reverse recalculation runs after the user inputs are restored on
            // undo.
            UndoRedo.AddUndo(() => { }, () => Expense.CalculateAll());

            // In combined mode, AllAreas includes the combined area, so its user inputs are reset
            // too.
            foreach (var area in AllAreas)
            {
                area.ResetUserInputPrice();
            }

            UndoRedo.AddUndo(() => Expense.CalculateAll(), () => { });

            // The area view models are reloaded after the reset and before the grid is rebuilt.
            foreach (var area in ExpenseTargetAreas)
            {
                area.ReLoadAggregateItems();
            }

            LoadExpenseItems();

            UndoRedo.ExitTransactionMode(undoStackId, AddUndoStackReasonType.ExpenseItems, new UndoRedoStackView(CoreContext.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Expense));
        }

        /// <summary>単体工事か総合工事かを判断するメソッド</summary>
        private ExpenseDetailsOperationMode JudgeOperationMode()
        {
            // An unset breakdown is checked first because it can occur with any number of areas.
            // The result then depends only on whether a unit-price-kind database exists.
            if (CoreContext.Construction.Expense.ExpenseTargetAreaStatusType.Value == Privizo.Types.ExpenseTargetAreaStatusType.NotSetting)//どちらの場合もあり得る
            {
                if (CoreContext.Construction.ExistsUnitPriceKindDB.Value == true)
                {
                    return ExpenseDetailsOperationMode.ExpenseKindNotSetting;//単価区分CSV対象の特定現場で内訳設定がされていない場合の判定
                }
                else
                {
                    return ExpenseDetailsOperationMode.CanNotExpenseKindSetting;//単価区分CSV対象外の特定現場(角落し等)で内訳設定ができない現場の場合の判定
                }
            }

            // Area count decides the rest; zero areas with a set breakdown throws, which makes
            // LoadExpenseItems throw as well.
            if (Expense.ExpenseTargetAreas.Count == 1)
            {
                return ExpenseDetailsOperationMode.SingleConstruction;//単体工事の場合
            }
            else if (Expense.ExpenseTargetAreas.Count > 1)
            {
                return ExpenseDetailsOperationMode.CombinedConstruction;//総合工事の場合
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>ExpenseTargetArea系の再Initializeメソッド</summary> /*項目内訳の再Load処理もここを通る*/
        private void InitializeExpenseTargetArea()
        {
            // Remembers the selected area by id, or -1 when nothing is selected, so the selection
            // survives the rebuild.
            int selectedId = RpSelectedExpenseTargetArea.Value?.Entity.ExpenseTargetAreaId ?? -1;

            // Old view models are disposed before the collection is emptied.
            ExpenseTargetAreas.Dispose();
            ExpenseTargetAreas.Clear();
            foreach (var x in Expense.ExpenseTargetAreas)
            {
                // ExpenseKindChanged is added on every call, so a call without a preceding
                // RemoveEventHandler attaches it twice and each kind change then recalculates
                // twice.
                x.ExpenseKindChanged += ExpenseTargetArea_ExpenseKindChanged;
            }
            ExpenseTargetAreas.AddRange(Expense.ExpenseTargetAreas.Select(x => new ExpenseTargetAreaViewModel(x)));
            // Falls back to the first area when the previous one is gone, or to null when there
            // are no areas.
            RpSelectedExpenseTargetArea.Value = ExpenseTargetAreas.FirstOrDefault(x => x.Entity.ExpenseTargetAreaId == selectedId) ?? ExpenseTargetAreas.FirstOrDefault();
            foreach (var x in ExpenseTargetAreas)
            {
                x.PriceChanged += ExpenseTargetArea_PriceChanged;
            }
        }

        /// <summary>現場減・環境減適用を積算対象/積算対象外にするメソッド</summary>
        private void ChangeSiteClosingCorrection(bool flag)
        {
            // Registers a single undo entry. The forward action applies the requested flag and the
            // reverse restores the captured one; both recalculate through StackManager, reload the
            // grid unless the breakdown is unset, and notify listeners.
            var undoStackId = UndoRedo.StartTransactionMode();
            //Undo用に現在の値を先取りしてキャッシュ
            //この下で初めて参照しないと直前の状態になるので注意
            bool beforeIsTargetValue = Construction.SiteClosingCorrectionState.IsTarget.Clone().Value;
            //Undoを登録
            UndoRedo.AddUndo(() =>
            {
                CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(flag);

                // The mode is read when the action runs, not when it was registered, so a later
                // undo or redo follows the mode current at that time.
                switch (RpOperationMode.Value)
                {
                    case ExpenseDetailsOperationMode.ExpenseKindNotSetting:
                    case ExpenseDetailsOperationMode.CanNotExpenseKindSetting:
                        break;
                    default:
                        Expense.CalculateAll();
                        LoadExpenseItems();
                        break;
                }

                SiteClosingCorrectionSettingNotifier.Notify();
            }, () =>
            {
                CoreContext.StackManager.SetAndCalculateSiteClosingCorrection(beforeIsTargetValue);

                switch (RpOperationMode.Value)
                {
                    case ExpenseDetailsOperationMode.ExpenseKindNotSetting:
                    case ExpenseDetailsOperationMode.CanNotExpenseKindSetting:
                        break;
                    default:
                        Expense.CalculateAll();
                        LoadExpenseItems();
                        break;
                }

                SiteClosingCorrectionSettingNotifier.Notify();
            });
            UndoRedo.ExitTransactionMode(undoStackId, AddUndoStackReasonType.SiteClosingCorrection, new UndoRedoStackView(Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Expense));
        }

        public void Dispose()
        {
            // RemoveEventHandler runs first, while Expense and the loaded rows are still
            // reachable, because it walks them to detach handlers; the singleton handlers are
            // removed last.
            RemoveEventHandler();
            SiteClosingCorrectionSettingNotifier.Dispose();
            Disposable.Dispose();
            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
        }
    }
}
