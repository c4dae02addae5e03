/*
 * Runs the cost-estimate simulation panel, keeping its working copy of the estimate on
 * CoreContext.Construction.SimulationExpense so that the copy outlives the panel. On first use the
 * constructor creates that copy and imports it. It then builds one area view model per area
 * entity, plus a combined area unless aggregation is argument-based, and builds item view models
 * from each area's CombinedItems. Every edit follows the same loop: a handler pushes new values
 * into the area entity with CalculateNewParameter, Expense.CalculateAll recomputes the totals, and
 * LoadExpenseItems rebuilds all item view models and rewires their PriceChanged handlers.
 * RpOperationMode switches between the results, the kind-setting sub-panel and a NeedImporting
 * state, which is raised when the site-closing correction settings differ from the snapshot taken
 * at import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Interactivity.InteractionRequest;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.Reactive.Linq;
using System.Collections.ObjectModel;

using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.SiteClosingCorrections;
using Privizo.Model.Notifiers;
using Privizo.Pages.ExpenseDetails.ViewModel;
using Privizo.Panels.ExpenseKindSettingPanel.ViewModel;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using Privizo.Types;
using NLog;
using Privizo.Common.Utility;

namespace Privizo.Panels.SimulationPanel.ViewModel
{
    /// <summary>
    /// 金抜パネルのViewModel
    /// </summary>
    partial class SimulationPanelViewModel : BindableBase, IDisposable
    {

        /// <summary>
        /// ロガー
        /// </summary>
        private readonly ILogger logger;

        /// <summary>
        /// 確認ダイアログの表示を要求する
        /// </summary>
        public InteractionRequest<MessageBoxConfirmation> ShowMessageRequest { get; } 
            = new InteractionRequest<MessageBoxConfirmation>();

        /// <summary>
        /// 【Command】モード変更
        /// </summary>
        public ReactiveCommand<SimulationOperationMode> RcChangeOperationMode { get; } = new ReactiveCommand<SimulationOperationMode>();

        /// <summary>
        /// 【Command】工種設定
        /// </summary>
        public ReactiveCommand RcSetupExpenseKindSetting { get; } = new ReactiveCommand();

        /// <summary>
        /// 【Command】本体金抜読込み
        /// </summary>
        public ReactiveCommand RcImportBodyExpense { get; } = new ReactiveCommand();

        /// <summary>
        /// 【Command】本体金抜読込み（他のデータと同時に行う場合）
        /// </summary>
        public ReactiveCommand RcForceImportBodyExpense { get; } = new ReactiveCommand();

        /// <summary>
        /// [set] 操作モード
        /// </summary>
        public ReactiveProperty<SimulationOperationMode> RpOperationMode { get; } 
            = new ReactiveProperty<SimulationOperationMode>(SimulationOperationMode.Result);

        /// <summary>
        /// 金抜対象エリア
        /// </summary>
        public ObservableCollection<SimulationExpenseTargetAreaViewModel> ExpenseTargetAreas { get; } 
            = new ObservableCollection<SimulationExpenseTargetAreaViewModel>();

        /// <summary>
        /// 表示対象金抜エリア
        /// </summary>
        public ReactiveProperty<SimulationExpenseTargetAreaViewModel> RpSelectedExpenseTargetArea { get; } 
            = new ReactiveProperty<SimulationExpenseTargetAreaViewModel>();

        /// <summary>
        /// Viewの初期化時に生成されたインスタンス
        /// </summary>
        /// <exclude>デザイナー用インスタンスの為、実装不要</exclude>
        [Obsolete("デザイン用")]
        public SimulationPanelViewModel()
        {
        }

        /// <summary>
        /// 現場閉め補正設定
        /// Static, so that a panel opened again, which reuses the simulation expense without
        /// importing, compares with the settings of the last import.
        /// </summary>
        static SiteClosingCorrectionStateEntity SiteClosingCorrectionState { get; set; } = new SiteClosingCorrectionStateEntity();

        /// <summary>
        /// 現場閉め補正設定変更時に発生するイベントの発火を担うインスタンス
        /// </summary>
        SiteClosingCorrectionSettingNotifier SiteClosingCorrectionSettingNotifier { get; } = new SiteClosingCorrectionSettingNotifier();

        /// <summary>
        /// ViewModelのコンストラクタ
        /// </summary>
        public SimulationPanelViewModel(ILogger logger)
        {
            this.logger = logger;

            // commandの購読
            RcChangeOperationMode.Subscribe(ChangeOperationMode);
            RcSetupExpenseKindSetting.Subscribe(SetupExpenseKindSetting);
            // Both import commands end in ImportBodyExpense. The plain command asks for
            // confirmation first. The forced command imports at once and then may open the
            // kind-setting sub-panel.
            RcImportBodyExpense.Subscribe(ConfirmImportBodyExpense);
            RcForceImportBodyExpense.Subscribe(ImportExpenseAndSetupExpenseKind);

            // 金抜が未集計の状態
            if (Expense == null)
            {
                logger.Debug("初回起動");
                // This runs only while CoreContext holds no simulation expense. The setter stores
                // the new entity there, so later panel instances reuse it and skip this initial
                // import.
                Expense = new ExpenseEntity(CoreContext.Construction.UnitPriceKind, CoreContext.Construction.SiteClosingCorrectionState, CoreContext.Construction.ConstructionName.Value);

                // 本体の金抜きを取込
                ImportBodyExpense();
            }

            //金抜工種設定パネルの初期化
            ExpenseKindSettingPanel = new ExpenseKindSettingCoreViewModel(Expense, ExpenseKindSettingViewPanelType.SimulationPanel);
            // Puts the shared kind-setting panel into sub-function mode with this caption. Control
            // comes back to this view model only through the panel's Returned event.
            ExpenseKindSettingPanel.EnableSubFunctionMode("シミュレーション結果へ");
            //   - 戻る時に、金抜集計を行い、一覧を再読込する
            ExpenseKindSettingPanel.Returned += OnExpenseKindSettingPanelReturned;

            //現場閉め補正設定が変更されたら、再取得を促す
            this.SiteClosingCorrectionSettingNotifier.Received += SiteClosingCorrectionSettingNotifier_Received;

            InitializeEventHandler();
            // The areas must be built before LoadExpenseItems, because it fills items only for the
            // area view models already in ExpenseTargetAreas.
            InitializeExpenseTargetArea();
            LoadExpenseItems();
        }

        private ConstructionEntity Construction { get => CoreContext.Construction; }

        /// <summary>
        /// Reads and writes straight through to the construction in CoreContext, so assigning a
        /// value replaces the simulation for the whole construction, not just for this panel.
        /// </summary>
        public ExpenseEntity Expense
        {
            get => CoreContext.Construction.SimulationExpense;
            set => CoreContext.Construction.SimulationExpense = value;
        }

        /// <summary>
        /// [get] 工種設定画面
        /// </summary>
        public ExpenseKindSettingCoreViewModel ExpenseKindSettingPanel { get; }

        /// <summary>
        /// [get/set] 金抜き集計方法
        /// </summary>
        public ReactiveProperty<CombineType> RpCombineType { get; private set; }

        /// <summary>
        /// 現場閉め補正設定変更時のハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SiteClosingCorrectionSettingNotifier_Received(object sender, EventArgs e)
        {
            CheckSiteClosingCorrectionChanged();
        }

        /// <summary>
        /// IDisposableの実装
        /// </summary>
        public void Dispose()
        {
            SiteClosingCorrectionSettingNotifier.Received -= SiteClosingCorrectionSettingNotifier_Received;//手動でRemoveしないとメモリリークします
            SiteClosingCorrectionSettingNotifier.Dispose();
        }

        /// <summary>
        /// 工種設定パネルで前画面へ戻るボタンが押下された場合のハンドラ
        /// 
        /// - 金抜集計を行い、一覧再読込
        /// - 金抜一覧モードへ移行
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnExpenseKindSettingPanelReturned(object sender, EventArgs e)
        {
            //金抜集計
            Expense.CalculateAll();
            //工種設定を行っても行わなくても、エリアの表示切替などのロジックを再実施しておく
            InitializeExpenseTargetArea();
            //再取得の契機がないので、毎回金抜項目情報を再取得する。
            LoadExpenseItems();
            //同じく、returnで戻ってきたときのみ、GridViewModelのAggregateItemは再取得する。
            LoadAggregateItems();

            //金抜一覧へ
            RpOperationMode.Value = SimulationOperationMode.Result;
        }

        /// <summary>
        /// モード変更コマンドのハンドラ
        /// </summary>
        /// <param name="mode"></param>
        private void ChangeOperationMode(SimulationOperationMode mode)
        {
            RpOperationMode.Value = mode;
        }

        /// <summary>
        /// 工種指定ボタン押下時のハンドラ
        /// </summary>
        private void SetupExpenseKindSetting()
        {
            // The sub-panel is initialized again with the current Expense before it is shown, so
            // it reflects the latest import or edits.
            ExpenseKindSettingPanel.Initialize(Expense);
            RpOperationMode.Value = SimulationOperationMode.ExpenseKindSetting;
        }

        /// <summary>
        /// 本体金抜読込みボタン押下時のハンドラ
        /// </summary>
        private void ConfirmImportBodyExpense()
        {
            var message = "現在編集中の値を破棄して取り込みます。\nよろしいですか？";
            var conf = new MessageBoxConfirmation
            {
                Content = message,
                Title = "確認",
                Icon = MessageBoxImage.Question,
                Button = MessageBoxButton.OKCancel,
            };
            // The import runs in the dialog callback and only when the user confirms. Cancelling
            // leaves the current simulation values as they are.
            ShowMessageRequest.Raise(conf, confirmation =>
            {
                if(confirmation.Confirmed)
                {
                    ImportBodyExpense();
                }
            });
        }

        /// <summary>
        /// 本体の金抜きを取り込む
        /// </summary>
        private void ImportBodyExpense()
        {
            //本体の金抜きを取るには、金抜き確定、すなわち積算を計算しておく必要がある
            CoreContext.StackManager.CalculateUpper(Construction.StackNodes.RootStackId, false);

            //本体の金抜対象エリアをコピーする
            var expenseParallelTextFieldStates = Construction.Expense.ExpenseTargetAreas
                .Select(x => new ExpenseTargetAreaEntity(x.ExpenseTargetAreaId,
                                                         x.ExpenseTargetAreaName,
                                                         x))
                .ToList();

            //本体の金抜きで初期化して設定する。
            Expense.SetExpenseTargetAreas(new ExpenseTargetAreaEntity(Construction.Expense.CombinedArea.ExpenseTargetAreaId,
                                                                      Construction.Expense.CombinedArea.ExpenseTargetAreaName,
                                                                      Construction.Expense.CombinedArea),
                                                                      expenseParallelTextFieldStates,
                                                                      Expense.IsAutoSelectMainArea.Value,
                                                                      Expense.UserSelectMainAreaId.Value,
                                                                      CoreContext.StackManager,
                                                                      true);

            //金抜対象エリアを再初期化して、一覧に値を設定する
            InitializeExpenseTargetArea();

            //現場閉め補正設定を更新する
            SiteClosingCorrectionState = Construction.SiteClosingCorrectionState.Clone();

            //金抜集計を行い、一覧を更新する
            Expense.CalculateAll();
            // CalculateAll must run before this call, because item view models are rebuilt from
            // each area's CombinedItems. The settings clone taken just above is what
            // CheckSiteClosingCorrectionChanged later compares against.
            LoadExpenseItems();
        }

        /// <summary>
        /// 他のデータと一緒に金抜きを読込み、工種設定に誘導する
        /// </summary>
        private void ImportExpenseAndSetupExpenseKind()
        {
            // After importing, the selected area's status decides the next mode. NotSetting means
            // there is nothing to configure, so the panel stays on the results instead of opening
            // the kind-setting sub-panel.
            ImportBodyExpense();

            //対象にエリアが無いのなら、金抜き設定画面には誘導しない。
            if (this.RpSelectedExpenseTargetArea.Value.RpExpenseTargetAreaStatusType.Value == ExpenseTargetAreaStatusType.NotSetting)
            {
                this.RpOperationMode.Value = SimulationOperationMode.Result;
                return;
            }

            //金抜設定へ誘導する
            SetupExpenseKindSetting();
        }

        /// <summary>
        /// Follows the simulation expense's combine type: a change recalculates and reloads.
        /// </summary>
        private void InitializeEventHandler()
        {
            RpCombineType = Expense.CombineType.ToReactivePropertyAsSynchronized(x => x.Value, ReactivePropertyMode.DistinctUntilChanged);
            RpCombineType.Subscribe(CombineTypeChanged);
        }

        /// <summary>
        /// 金抜集計方法が変更された時のハンドラ
        /// </summary>
        /// <param name="combineType"></param>
        private void CombineTypeChanged(CombineType combineType)
        {
            //金抜集計を行う
            Expense.CalculateAll();

            //配信者から集計された、新しいパラメータを受け取る
            LoadExpenseItems();
        }

        /// <summary>
        /// 金抜対象エリアに含まれる合計単価変更値が変更された時に発火するハンドラ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExpenseTargetArea_AggregateItemPriceChanged(object sender, EventArgs e)
        {
            //金抜集計を行う
            Expense.CalculateAll();

            //配信者から集計された、新しいパラメータを受け取る
            LoadExpenseItems();
        }

        /// <summary>
        /// 対象エリアに含まれる合計単価のPriceプロパティの変更を配信者へ伝達し、配信者から情報の再取得を行う
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExpenseItem_PriceChanged(object sender, EventArgs e)
        {
            //呼出元の項目を含むエリアに、変更後の値を伝達する
            var expenseItem = (ExpenseItemViewModel)sender;
            // The owning area is found by reference among the current item view models. Only the
            // edited item is passed, with its unit price kept, and the area entity recomputes from
            // it before the full recalculation below.
            this.ExpenseTargetAreas
                .FirstOrDefault(x => x.ExpenseItems.Contains(expenseItem))
                .Entity
                .CalculateNewParameter(new ExpenseItemEntity[] { expenseItem.ToEntity(true) });

            //金抜集計を行う
            Expense.CalculateAll();

            //配信者から集計された、新しいパラメータを受け取る
            LoadExpenseItems();
        }

        /// <summary>
        /// 工事価格が変更された時のハンドラ
        /// </summary>
        private void ConstructionPrice_PriceChanged(object sender, EventArgs e)
        {
            // The sender is always a construction-price row, because LoadExpenseItems attaches
            // this handler only to items of that constitution type.
            var senderExpenseItem = (ExpenseItemViewModel)sender;
            var targetArea = this.ExpenseTargetAreas.First(x => x.ExpenseItems.Contains(senderExpenseItem));
            // The index is kept because LoadExpenseItems later replaces every item view model in
            // the area while keeping the area view models. The error flag must therefore be set on
            // the rebuilt row, which is found through this index.
            var areaIndex = this.ExpenseTargetAreas.IndexOf(targetArea);

            //工事価格調整項目だけを抽出した項目。
            var adjustmentItems = targetArea.ExpenseItems.Where(x => x.ConstructionPriceAdjustmentSequence > 0);

            // エリアが1つだけで、単一エリア集計を行う
            var execErrorDetect = false;
            // The branch counts area entities, not the displayed list, which may also hold the
            // combined area. With a single entity, even the combined view uses the single-area
            // rules, and a count of zero is rejected.
            if (Expense.ExpenseTargetAreas.Count == 1)
            {
                execErrorDetect = SingleAreaCalculateNewParameter(targetArea.Entity);
            }
            // エリアが複数あり、統合エリアまたは単独エリアの集計で、処理を変更する
            else if (Expense.ExpenseTargetAreas.Count > 1)
            {
                // 統合エリアの集計
                if (targetArea.IsCombinedArea)
                {
                    execErrorDetect = CombinedExpenseArea_CalculateNewParameter(targetArea.Entity);
                }
                // 単独エリアの集計
                else
                {
                    execErrorDetect = SingleAreaCalculateNewParameter(targetArea.Entity);
                }
            }
            else
            {
                throw new NotSupportedException();
            }

            // 金抜集計を行う
            Expense.CalculateAll();

            // 配信者から集計された、新しいパラメータを受け取る
            LoadExpenseItems();

            // 工事価格調整で変更額を吸収できなかった時は、工事価格の項目をエラーとする
            if (execErrorDetect)
            {
                // This is set after LoadExpenseItems because that call recreates the rows, so a
                // flag set earlier would sit on a discarded view model. The flag is raised when
                // the adjustment items could not absorb a decrease.
                this.ExpenseTargetAreas[areaIndex].ExpenseItems
                    .First(x => x.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice)
                    .IsConstructionPriceAdjustmentError.Value = true;
            }

            /// <summary>
            /// 単一エリアに対して、再計算を行い、結果をエリアに配信する。
            /// </summary>
            /// <param name="area">エリア</param>
            /// <returns>工事価格調整でエラーが発生したかどうか</returns>
            bool SingleAreaCalculateNewParameter(ExpenseTargetAreaEntity area)
            {

                // 工事価格調整シーケンスの最小値を検索し、合致する調整項目を取得する
                var targetAdjustmentItemConstructionPriceAdjustmentSequence = adjustmentItems.Select(x => x.ConstructionPriceAdjustmentSequence).DefaultIfEmpty().Min();
                // adjustmentItems is a deferred query over the area's current rows and is
                // evaluated again at every use. All uses here run before LoadExpenseItems clears
                // those rows. The item with the lowest sequence number is the one that absorbs
                // increases.
                var targetAdjustmentItem = adjustmentItems.FirstOrDefault(x => x.ConstructionPriceAdjustmentSequence == targetAdjustmentItemConstructionPriceAdjustmentSequence);

                // 工種に工事価格調整がされているか、否かで変更する
                if (adjustmentItems.Any())
                {
                    // 工事価格に変更するエリアのエンティティを新規で作成する。
                    var sourceExpenseItems = new List<ExpenseItemEntity>();
                    // The edited construction-price row always goes first, followed by any
                    // adjusted rows. On an increase, the whole difference goes to the
                    // lowest-sequence item with no upper limit: raising the construction price
                    // from 10,000 to 10,500 turns an adjustment item of 800 into 1,300. An
                    // unchanged price sends an empty array, and an area without adjustment items
                    // receives only the edited row.
                    sourceExpenseItems.Add(senderExpenseItem.ToEntity(true));

                    // 工事価格が増額変更された場合
                    // 最初の調整項目に増額分を加える
                    if (senderExpenseItem.Price.Value > senderExpenseItem.SourcePrice)
                    {
                        //単価、金額の増額分 => 差分
                        var increased = senderExpenseItem.Price.Value - senderExpenseItem.SourcePrice;

                        //対象調整項目の金額に増額分を加える。
                        var newPriceDecimal = targetAdjustmentItem.SourcePrice + increased;

                        //新規でエンティティを作成する
                        sourceExpenseItems.Add(targetAdjustmentItem.ToEntity(newPriceDecimal));

                        //金抜集計の配信
                        area.CalculateNewParameter(sourceExpenseItems.ToArray());
                    }

                    // 工事価格が減額変更された場合。
                    // 調整項目をシーケンス順に、下限値まで減額する
                    else if (senderExpenseItem.Price.Value < senderExpenseItem.SourcePrice)
                    {
                        // 工事価格の減額分
                        var decrease = senderExpenseItem.SourcePrice - senderExpenseItem.Price.Value;

                        // シーケンス順に調整項目から減額分を差し引く
                        for (var i = 1; i < adjustmentItems.Select(x => x.ConstructionPriceAdjustmentSequence).Max() + 1; i++)
                        {
                            // 減額分が0円になったら、ループを抜ける
                            if (decrease == decimal.Zero)
                            {
                                // Sequences are walked from 1 up to the highest one present, and
                                // each item takes as much of the decrease as its minimum limit
                                // allows. The walk ends as soon as nothing is left to spread.
                                break;
                            }

                            // 対象項目。
                            var targetItem = adjustmentItems.First(x => x.ConstructionPriceAdjustmentSequence == i);

                            // 下限値を取る
                            var longMinLimit = decimal.ToInt64(targetItem.SourcePrice * (decimal)targetItem.ConstructionPriceAdjustmentMinimumLimit);

                            // 調整後の金額。
                            var newItemSourcePrice = 0M;

                            // 差し引きしても、まだ大丈夫
                            if (targetItem.SourcePrice - decrease > longMinLimit)
                            {
                                // 小数点は切り捨てない。
                                newItemSourcePrice = targetItem.SourcePrice - decrease;
                                // The item stays above its floor after taking the whole remainder,
                                // so the remainder is cleared. Fractions are kept here, while the
                                // floor itself was truncated to a whole amount by decimal.ToInt64.
                                decrease = 0M;
                            }
                            else
                            {
                                // 下限値まで減額する。
                                newItemSourcePrice = longMinLimit;

                                // 差し引けた分を減額分から除く
                                var old = targetItem.SourcePrice - longMinLimit;
                                // Example with a decrease of 150: sequence 1 at 1,000 with limit
                                // 0.9 has a floor of 900, so it drops to 900 and 50 remains.
                                // Sequence 2 at 500 with limit 0.8 has a floor of 400, and 450 is
                                // above it, so it becomes 450 and the decrease is fully absorbed.
                                // Anything still left after the last sequence makes the area
                                // receive an empty array and the method report an error.
                                decrease -= old;
                            }

                            //新規でエンティティを作成する
                            sourceExpenseItems.Add(targetItem.ToEntity(newItemSourcePrice));
                        }

                        // 減額分を吸収しきれない時は、項目数0で配信し、エラーとする
                        if (decrease != 0)
                        {
                            // 値を項目数0で配信する
                            area.CalculateNewParameter(new ExpenseItemEntity[0]);

                            // エラー
                            return true;
                        }
                        else
                        {
                            // 金抜集計の配信
                            area.CalculateNewParameter(sourceExpenseItems.ToArray());
                        }
                    }
                    // 変化なく合致している場合
                    else
                    {
                        // 値を項目数0で配信する
                        area.CalculateNewParameter(new ExpenseItemEntity[0]);
                    }
                }
                // 工事価格調整がなし場合、単一行だけの金抜書きとして取り扱う
                else
                {
                    // 単一行だけの、金抜印刷とする
                    area.CalculateNewParameter(new ExpenseItemEntity[] { senderExpenseItem.ToEntity(true) });
                }

                // エラーなし
                return false;
            }

            /// <summary>
            /// 統合エリアに対して、再計算を行い、結果をエリアに配信する。
            /// </summary>
            /// <param name="area">エリア</param>
            /// <returns>工事価格調整でエラーが発生したかどうか</returns>
            bool CombinedExpenseArea_CalculateNewParameter(ExpenseTargetAreaEntity area)
            {
                // 工事価格調整シーケンスの最小値を検索し、合致する調整項目を取得する
                var targetAdjustmentItemConstructionPriceAdjustmentSequence = adjustmentItems.Select(x => x.ConstructionPriceAdjustmentSequence).DefaultIfEmpty().Min();
                // The combined area differs from the single-area rules only on decreases. Just the
                // lowest-sequence item absorbs a decrease, and its floor is zero rather than its
                // minimum limit.
                var targetAdjustmentItem = adjustmentItems.FirstOrDefault(x => x.ConstructionPriceAdjustmentSequence == targetAdjustmentItemConstructionPriceAdjustmentSequence);

                // 工種に工事価格調整がされているか、否かで変更する
                if (adjustmentItems.Any())
                {
                    // 工事価格に変更するエリアのエンティティを新規で作成する。
                    var sourceExpenseItems = new List<ExpenseItemEntity>();
                    sourceExpenseItems.Add(senderExpenseItem.ToEntity(true));

                    // 工事価格が増額変更された場合
                    if (senderExpenseItem.Price.Value > senderExpenseItem.SourcePrice)
                    {
                        //単価、金額の増額分 => 差分
                        var increased = senderExpenseItem.Price.Value - senderExpenseItem.SourcePrice;

                        //対象調整項目の金額に増額分を加える。
                        var newPriceDecimal = targetAdjustmentItem.SourcePrice + increased;

                        //新規でエンティティを作成する
                        sourceExpenseItems.Add(targetAdjustmentItem.ToEntity(newPriceDecimal));

                        //金抜集計の配信
                        area.CalculateNewParameter(sourceExpenseItems.ToArray());
                    }

                    // 工事価格が減額変更された場合
                    else if (senderExpenseItem.Price.Value < senderExpenseItem.SourcePrice)
                    {
                        // 工事価格の減額分
                        var decrease = senderExpenseItem.SourcePrice - senderExpenseItem.Price.Value;

                        // 対象調整項目がマイナスにならない範囲で減額する
                        if (targetAdjustmentItem.SourcePrice - decrease >= decimal.Zero)
                        {
                            // Example: an adjustment item of 300 that absorbs a decrease of 200
                            // becomes 100. A decrease of 400 would take it below zero, so the area
                            // gets an empty array and an error is reported. Reaching exactly zero
                            // is allowed.
                            var newPriceDecimal = targetAdjustmentItem.SourcePrice - decrease;

                            //新規でエンティティを作成する
                            sourceExpenseItems.Add(targetAdjustmentItem.ToEntity(newPriceDecimal));

                            //金抜集計の配信
                            area.CalculateNewParameter(sourceExpenseItems.ToArray());
                        }
                        else
                        {
                            // 値を項目数0で配信する
                            area.CalculateNewParameter(new ExpenseItemEntity[0]);

                            // エラー
                            return true;
                        }
                    }
                    // 変化なく合致している場合
                    else
                    {
                        // 値を項目数0で配信する
                        area.CalculateNewParameter(new ExpenseItemEntity[0]);
                    }
                }
                // 工事価格調整がなし場合、単一行だけの金抜書きとして取り扱う
                else
                {
                    // Without adjustment items, the edited row is passed alone, just as in the
                    // single-area case.
                    area.CalculateNewParameter(new ExpenseItemEntity[] { senderExpenseItem.ToEntity(true) });
                }

                // エラーなし
                return false;
            }
        }

        /// <summary>
        /// 金抜項目を読み込む
        /// </summary>
        public void LoadExpenseItems()
        {
            // This is called after every recalculation. The area view models stay, and only their
            // item lists are rebuilt, so an item view model captured before this call no longer
            // belongs to ExpenseTargetAreas.
            foreach (var x in ExpenseTargetAreas)
            {
                //エリアの集計結果から、金抜項目を作り直す
                x.ExpenseItems.Clear();
                x.ExpenseItems.AddRange(x.Entity.CombinedItems.Select(item => new ExpenseItemViewModel(item)));

                //メインエリアかどうか
                x.RpIsMainArea.Value = Expense.ExpenseTargetAreas.Count() > 1 && Expense.MainArea == x.Entity;

                //金額変更時のハンドラを設定する
                foreach (var item in x.ExpenseItems)
                {
                    // Each rebuilt row gets one price handler chosen by its type.
                    // Construction-price rows go through adjustment spreading, and every other row
                    // is recalculated on its own. The main-area flag set above is true only when
                    // more than one area entity exists.
                    if (item.ConstructionCostConstitutionType == ConstructionCostConstitutionType.ConstructionPrice)
                    {
                        item.PriceChanged += ConstructionPrice_PriceChanged;
                    }
                    else
                    {
                        item.PriceChanged += ExpenseItem_PriceChanged;
                    }
                }
            }
        }

        /// <summary>
        /// 金抜対象エリアを読み込む
        /// </summary>
        private void InitializeExpenseTargetArea()
        {
            //選択中の金抜エリアがあれば、IDを保持する
            var selectedId = this.RpSelectedExpenseTargetArea.Value?.Entity.ExpenseTargetAreaId ?? -1;

            //金抜き対象をクリアする
            this.ExpenseTargetAreas.Clear();

            //統合エリアを表示する必要があるかどうか
            //   - 集計方法が根拠ベース以外の場合に表示する
            if (Expense.CombineType.Value != CombineType.ArgumentBased)
            {
                // The selected area's id is captured before clearing, or -1 when nothing is
                // selected, so the same area can be selected again afterwards, with the first
                // entry as the fallback. The combined area, listed first and never marked as main,
                // appears only when aggregation is not argument-based.
                this.ExpenseTargetAreas.Add(new SimulationExpenseTargetAreaViewModel(Expense.CombinedArea, false)
                {
                    IsCombinedArea = true
                });
            }

            //根拠ベースの集計におけるエリアを表示する。
            this.ExpenseTargetAreas.AddRange(Expense.ExpenseTargetAreas.Select(x => new SimulationExpenseTargetAreaViewModel(x, Expense.ExpenseTargetAreas.Count() > 1 && x == Expense.MainArea)));

            //選択エリアの再選択か、対象が空の場合の初期エリアを取得する
            this.RpSelectedExpenseTargetArea.Value = this.ExpenseTargetAreas.FirstOrDefault(x => x.Entity.ExpenseTargetAreaId == selectedId) ?? this.ExpenseTargetAreas.FirstOrDefault();

            //合計単価の再集計のために、ハンドラを付け替える
            foreach (var x in this.ExpenseTargetAreas)
            {
                // The area view models are new instances after the clear, so the aggregate price
                // handler must be attached again every time this runs.
                x.AggregateItemPriceChanged += ExpenseTargetArea_AggregateItemPriceChanged;
            }
        }

        /// <summary>
        /// 現場閉め補正設定変更チェック
        /// </summary>
        private void CheckSiteClosingCorrectionChanged()
        {

            // There is nothing to check when an import is already requested or when the selected
            // area has no setting.
            if (RpOperationMode.Value == SimulationOperationMode.NeedImporting ||
                RpSelectedExpenseTargetArea.Value.RpExpenseTargetAreaStatusType.Value == ExpenseTargetAreaStatusType.NotSetting)
            {
                return;
            }
            var nowSetting = Construction.SiteClosingCorrectionState;
            // Only these three values are compared with the clone taken at the last import. Any
            // difference switches the panel to NeedImporting.
            if (nowSetting.IsTarget.Value != SiteClosingCorrectionState.IsTarget.Value ||
                nowSetting.CurrentSiteClosingSection.Value != SiteClosingCorrectionState.CurrentSiteClosingSection.Value ||
                nowSetting.CurrentAccomlishOrder.Value != SiteClosingCorrectionState.CurrentAccomlishOrder.Value)
            {
                RpOperationMode.Value = SimulationOperationMode.NeedImporting;
            }
        }

        /// <summary>
        /// 集計項目のロード
        /// </summary>
        public void LoadAggregateItems()
        {
            // In this class, this runs only on return from the kind-setting sub-panel. Each area
            // view model reloads its own aggregate items.
            foreach (var x in ExpenseTargetAreas)
            {
                x.LoadAggregateItems();
            }
        }
    }
}
