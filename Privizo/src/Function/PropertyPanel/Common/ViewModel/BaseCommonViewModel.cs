/*
 * Holds the selected estimate item for a property panel and exposes commands and reactive enabled
 * flags for the view to bind to. ResetSelectedStack must run first: it looks up the node for the
 * construction's selected stack id and caches both the node and its stack, and the Update and
 * action methods then read that cached node. The Update methods recompute each flag from the
 * node's stack, either through DocumentRegistrationUtility or through the stack tree. The action
 * methods pass the node, its id or StackNodeVM to singleton commands. The price methods run
 * StackManager calculations for the selected id and then fire RoundSettingNotifier, and Dispose
 * detaches the condition-link handler and releases the notifier, the subscriptions and
 * StackNodeVM.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.UndoRedo;
using Privizo.Entities;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.Notifiers;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;

namespace Privizo.Function.PropertyPanel.Common.ViewModel
{
    /// <summary>
    /// 共通プロパティパネルのビューモデル・基底クラス
    /// </summary>
    internal abstract class BaseCommonViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// 計算表ビューモデル
        /// </summary>
        public StackNodeViewModel StackNodeVM { get; protected set; }

        /// <summary> 
        /// 積上(スタック)ノード
        /// </summary>
        protected BaseStackEntity SelectedStack { get; private set; }

        /// <summary>
        /// スタックの積上ノードモデル
        /// </summary>
        protected StackNodeEntity SelectedBaseStackNode { get; set; }

        /// <summary>
        /// Disposibleな処理が格納されます
        /// </summary>
        protected CompositeDisposable Disposable { get; }

        /// <summary>
        /// 自動金額端数処理通知
        /// </summary>
        protected RoundSettingNotifier RoundSettingNotifier { get; }

        /// <summary>
        /// Created once per instance and exposed to derived classes alongside the round-setting
        /// notifier.
        /// </summary>
        protected ConditionLinkNotifer ConditionLinkNotifer { get; } = new ConditionLinkNotifer();

        /// <summary>
        /// 標記要領コード設定ボタンコマンド
        /// </summary>
        public ReactiveCommand RcHyoukiyouCodeButton { get; } = new();

        /// <summary>
        /// 現場特別歩掛りテーブルに置き換え コマンド
        /// </summary>
        public ReactiveCommand RcReplaceToSpecialStack { get; } = new();

        /// <summary>
        /// 現場特別歩掛りテーブルに置き換えの有効/無効
        /// </summary>
        protected ReactivePropertySlim<bool> RpIsEnabledReplaceToSpecialStack { get; } = new();


        /// <summary>
        /// 現場特別単価テーブルに置換 コマンド
        /// </summary>
        public ReactiveCommand RcReplaceToSpecialUnitPriceStack { get; } = new();

        /// <summary>
        /// 現場特別単価テーブルに置換の有効/無効
        /// </summary>
        protected ReactivePropertySlim<bool> RpIsEnabledReplaceToSpecialUnitPriceStack { get; } = new();

        /// <summary>
        /// 他候補について修正 コマンド
        /// </summary>
        public ReactiveCommand RcUpdateAnotherCandidate { get; } = new();

        /// <summary>
        /// 他候補について修正の有効/無効
        /// </summary>
        protected ReactivePropertySlim<bool> RpIsEnabledUpdateAnotherCandidate { get; } = new();

        /// <summary>
        /// 結果を差し戻す コマンド
        /// </summary>
        public ReactiveCommand RcReturnStack { get; } = new();

        /// <summary>
        /// 結果を差し戻すの有効/無効
        /// </summary>
        protected ReactivePropertySlim<bool> RpIsEnabledReturnStack { get; } = new();

        /// <summary>
        /// 登録 コマンド
        /// </summary>
        public ReactiveCommand RcAddDatabase { get; } = new();

        /// <summary>
        /// 登録の有効/無効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledAddDatabase { get; } = new();

        /// <summary>
        /// 条件リンク データベースへ登録 コマンド
        /// </summary>
        public ReactiveCommand RcConditionLink { get; } = new();

        /// <summary>
        /// 条件リンク データベースへ登録の有効/無効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnabledConditionLink { get; } = new();
                
        /// <summary>
        /// 条件リンクのリンク数
        /// </summary>
        public ReactivePropertySlim<int> RpConditionLinkCount { get; } = new(1);

        /// <summary>
        /// 条件リンク設定ボタンの表示文字列
        /// </summary>
        public ReactivePropertySlim<string> RpConditionLinkButtonText { get; } = new("");

        /// <summary>
        /// Takes the construction's selected stack, wires the menu commands and follows the price
        /// table's condition link.
        /// </summary>
        protected BaseCommonViewModel()
        {
            Disposable = new CompositeDisposable();
            RoundSettingNotifier = new RoundSettingNotifier();
            ResetSelectedStack();

            RcHyoukiyouCodeButton.Subscribe(OpenHyoukiyouCodeDialog).AddTo(Disposable);
            RcReplaceToSpecialStack.Subscribe(ReplaceToSpecialStack).AddTo(Disposable);
            RcReplaceToSpecialUnitPriceStack.Subscribe(ReplaceToSpecialUnitPriceStack).AddTo(Disposable);
            RcUpdateAnotherCandidate.Subscribe(ShowReplaceOtherCandidatesWindow).AddTo(Disposable);
            RcReturnStack.Subscribe(ReturnData).AddTo(Disposable);
            RcAddDatabase.Subscribe(AddDatabase).AddTo(Disposable);
            RcConditionLink.Subscribe(OpenConditionLinkDialog).AddTo(Disposable);

            if (SelectedBaseStackNode.Stack is PriceTableStackEntity p)
            {
                p.ConditionLinkStackId.PropertyChanged += UpdateEnableConditionLink;
            }
            UpdateEnableConditionLink(this, EventArgs.Empty);
        }

        /// <summary>
        /// 左端の積上ビュー＆右端の積上ビューでの選択積上を更新
        /// </summary>
        protected void ResetSelectedStack()
        {
            // The node is looked up first because SelectedStack on the next line is taken from
            // this node, so the two always refer to the same item after this method returns.
            SelectedBaseStackNode = CoreContext.Construction.StackNodes.GetStackNode(CoreContext.Construction.RpSelectedStackId.Value);
            // The as-cast yields null both when the node's stack is missing and when it is not a
            // BaseStackEntity, and either case throws, so a successful call never leaves
            // SelectedStack null.
            SelectedStack = SelectedBaseStackNode.Stack as BaseStackEntity ?? throw new InvalidCastException("積上にキャスト不可");
        }

        /// <summary>
        /// 現場特別歩掛りテーブルに置き換え ボタンの有効/無効を更新
        /// </summary>
        public void UpdateEnabledReplaceToSpecialStack()
        {
            // Three outcomes: a stack that is not a package-detail stack (or no selected node at
            // all, since the pattern then fails) enables the button, an estimate-area unit price
            // stack depends on its child, and any other package-detail stack disables it.
            if(SelectedBaseStackNode?.Stack is IConstructionPackageDetailStack stack)
            {
                if(stack is IConstructionPackageDetailEstimateAreaUnitPriceStack calcstupicstack)
                {
                    // Enabled only when the first child exists and is not UnknownStackEntity; with
                    // children [Unknown, X] the first is Unknown, so the button is disabled even
                    // though X follows.
                    RpIsEnabledReplaceToSpecialStack.Value = GetEstimateAreaChildStack(calcstupicstack) is not (null or UnknownStackEntity);
                }
                else
                {
                    RpIsEnabledReplaceToSpecialStack.Value = false;
                }
            }
            else
            {
                RpIsEnabledReplaceToSpecialStack.Value = true;
            }            
        }

        /// <summary>
        /// 現場特別単価テーブルに置き換え ボタンの有効/無効を更新
        /// </summary>
        private void UpdateEnabledReplaceToSpecialUnitPriceStack()
        {
            // Decided only from the stack type value; this assumes ResetSelectedStack has run,
            // because with no node the member access throws.
            this.RpIsEnabledReplaceToSpecialUnitPriceStack.Value = DocumentRegistrationUtility.IsConvertSpecialUnitPriceEnabled(this.SelectedBaseStackNode.Stack.StackType.Value);
        }

        /// <summary>
        /// 現場特別歩掛/単価テーブルに置換 ボタンが押されたときのメソッド
        /// UndoRedo対応
        /// </summary>
        private void ReplaceToSpecialStack()
        {
            // Opens an undo transaction before any change, so everything the replacer does is
            // recorded as one undo step that is closed on the last line.
            Guid? undoGuid = UndoRedo.StartTransactionMode();

            // The display and selected ids are captured here, before replacement, because the
            // replacement may change them and the undo view needs both the before and after
            // values.
            var displayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
            var selectedStackId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

            // Keyed on SelectedStack rather than the node, so this also depends on
            // ResetSelectedStack having been called.
            var r = new SpecialNodeReplacer(SelectedStack.StackId, SpecialStackReplaceReasonType.Operation, null, false);
            _ = r.ReplacedStackIds;

            // The undo view records the current document view type, the stack view as target, the
            // ids captured before replacement and the ids read again now, after it.
            UndoRedo.ExitTransactionMode(undoGuid, AddUndoStackReasonType.SpecialStack, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, global::Privizo.Types.DocumentViewType.Stack, displayStackId, selectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
        }        

        /// <summary>
        ///  他候補について修正の有効/無効を更新
        /// </summary>
        public void UpdateAnotherCandidate()
        {
            this.RpIsEnabledUpdateAnotherCandidate.Value = DocumentRegistrationUtility.IsUpdateAnotherCandidate(this.SelectedBaseStackNode.Stack);
        }

        /// <summary>
        /// 現場特別単価テーブルに置換 ボタンが押されたときのメソッド
        /// UndoRedo対応
        /// </summary>
        private void ReplaceToSpecialUnitPriceStack()
        {
            // The node itself is handed over, so the command works on whatever ResetSelectedStack
            // cached last.
            ConvertSpecialUnitPriceCommandSingleton.Instance.Execute(this.SelectedBaseStackNode);
        }

        /// <summary>
        /// 他候補について修正ボタンを押したときのメソッド
        /// </summary>
        private void ShowReplaceOtherCandidatesWindow()
        {
            // The enabled flag is refreshed right after the command returns, because the command
            // may change whether another candidate still applies to this node.
            UpdateAnotherCandidateCommandSingleton.Instance.Execute(this.SelectedBaseStackNode);

            // ボタンの活性を更新する。
            UpdateAnotherCandidate();
        }



        /// <summary>
        /// 下単価上単価を計算して
        /// プロパティパネルを更新する
        /// </summary>
        public void UpdateLowerAndUpper()
        {
            StackManager stackManager = App.RpConstructionManager.Value.StackManager;
            StackIdElement stackId = SelectedBaseStackNode.Stack.StackId;

            // Lower and upper prices are computed for the selected id in one call, and only after
            // that is the notifier fired, so listeners see finished values.
            stackManager.CalculateLowerAndUpper(stackId, false);
            this.RoundSettingNotifier.Notify();
        }

        /// <summary>
        /// 上単価を計算して
        /// プロパティパネルを更新する
        /// </summary>
        protected void UpdateUpper()
        {
            StackManager stackManager = App.RpConstructionManager.Value.StackManager;
            StackIdElement stackId = SelectedBaseStackNode.Stack.StackId;

            // Recalculates only the upper price; the lower price is left as it was.
            stackManager.CalculateUpper(stackId, false);
            this.RoundSettingNotifier.Notify();
        }

        /// <summary>
        /// 調査単価と上単価を計算して
        /// プロパティパネルを更新する
        /// </summary>
        protected void UpdateTitleUnitPrice()
        {
            StackManager stackManager = App.RpConstructionManager.Value.StackManager;
            StackIdElement stackId = SelectedBaseStackNode.Stack.StackId;

            // The survey unit price is computed before the upper price, in the order the summary
            // names them, and the notifier fires after both.
            stackManager.CalculateSurveyUnitPrice(stackId, false);
            stackManager.CalculateUpper(stackId, false);
            this.RoundSettingNotifier.Notify();
        }

        /// <summary>
        /// 下単価を計算して
        /// プロパティパネルを更新する
        /// </summary>
        protected void UpdateTitleTotalPrice()
        {
            StackManager stackManager = App.RpConstructionManager.Value.StackManager;
            StackIdElement stackId = SelectedBaseStackNode.Stack.StackId;

            // Recalculates only the lower price before notifying, mirroring UpdateUpper for the
            // other side.
            stackManager.CalculateLower(stackId, false);
            this.RoundSettingNotifier.Notify();
        }

        /// <summary>
        /// 計算用の積上ノードビューモデルを作成
        /// </summary>
        /// <param name="stackId">積上ID</param>
        protected static StackNodeViewModel CreateStackNodeViewModelForCalculation(StackIdElement stackId)
        {
            // Rejects a null id up front with an ArgumentNullException that carries no parameter
            // name.
            if (stackId is null)
            {
                throw new ArgumentNullException();
            }
            // Static, so it never touches this instance's selection and builds a fresh view model
            // from the node for the given id.
            return StackNodeViewModelFactory.Create(CoreContext.Construction.StackNodes.GetStackNode(stackId), false);
        }

        /// <summary>
        /// 積上結果を差し戻す 
        /// </summary>
        protected void ReturnData()
        {
            // Null-conditional guard: does nothing when there is no node, no stack or no id.
            if(SelectedBaseStackNode?.Stack?.StackId is not null)   
            {
                SpecialStackReturnSourceStackCommandSingleton.Instance.Execute(SelectedBaseStackNode.Stack.StackId);
            }
        }

        /// <summary>
        /// レコードを登録 
        /// </summary>
        protected void AddDatabase()
        {
            // Read once into a local so that the null check and the call use the same reference;
            // after Dispose this is null and the method does nothing.
            StackNodeViewModel vm = StackNodeVM;
            if (vm is not null)
            {
                OriginalDataRegistrationCommandSingleton.Instance.Execute(vm);
            }
        }

        /// <summary>
        /// 条件リンクの有効/無効とリンク数を更新
        /// </summary>
        public void UpdateEnableConditionLink(object sender, EventArgs e)
        {
            // Only price table stacks carry condition links; any other stack, or no selection,
            // gets count 0 and a disabled button.
            if (SelectedBaseStackNode?.Stack is PriceTableStackEntity p)
            {
                if (p.IsConditionLink())
                {
                    IEnumerable<PriceTableStackEntity> stacks = CoreContext.StackManager.Construction.StackNodes.Select(x => x.Stack).OfType<PriceTableStackEntity>();
                    // The group key is the stack's own id when it is the link source, otherwise
                    // the source id it points to.
                    Guid linkId = p.IsConditionLinkSource.Value ? p.StackId.Value : p.ConditionLinkStackId.Value;
                    // Counts every price table in the construction whose link id matches and
                    // subtracts one; with 3 matching tables this shows 2, and with none the Max
                    // clamps -1 to 0.
                    RpConditionLinkCount.Value = Math.Max(0, stacks.Count(x => x.ConditionLinkStackId.Value == linkId) - 1);
                }
                else
                {
                    RpConditionLinkCount.Value = 0;
                }

                // Computed for every price table, whether or not it is currently linked.
                RpIsEnabledConditionLink.Value = DocumentRegistrationUtility.IsEnableOpenConditionLinkDialog(p);
            }
            else
            {
                RpConditionLinkCount.Value = 0;
                RpIsEnabledConditionLink.Value = false;
            }
            // Built after both branches, so the button text always shows the count just set, for
            // example "リンク数:2".
            RpConditionLinkButtonText.Value = $"リンク数:{RpConditionLinkCount.Value}";
        }

        /// <summary>
        /// 項ユニットが持つ子候補の歩掛積上を取得
        /// </summary>
        /// <param name="parent"></param>
        private IBaseStack GetEstimateAreaChildStack(IConstructionPackageDetailEstimateAreaUnitPriceStack parent)
        {
            // IISと積上ノードの子にあるものを取得する。
            IEnumerable<BaseStackEntity> stacks = CoreContext.Construction.StackNodes.GetChildStacks(parent.StackId);

            // Only the first child is returned; with no children FirstOrDefault gives null, which
            // the caller treats as disabled.
            return stacks.FirstOrDefault();
        }

        /// <summary>
        /// エンティティクラスを継承したすべてのクラスから呼び出される
        /// オーバーライドされた場合は元の処理を呼び出すこと
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches UpdateEnableConditionLink from the ConditionLinkStackId of the price
                // table currently held in the node.
                if (this.SelectedBaseStackNode?.Stack is PriceTableStackEntity p)
                {
                    p.ConditionLinkStackId.PropertyChanged -= UpdateEnableConditionLink;
                }
                this.RoundSettingNotifier.Dispose();
                this.Disposable.Dispose();
                // StackNodeVM is disposed and then set to null, so later calls to AddDatabase or
                // the dialog methods see null and skip their work.
                StackNodeVM?.Dispose();
                StackNodeVM = null;
            }
        }

        /// <summary>
        /// リソースを解放する
        /// </summary>
        public void Dispose()
        {
            // Forwards disposing=true so that managed members are released; derived classes extend
            // Dispose(bool) and call the base version.
            Dispose(true);
        }

        /// <summary>
        /// 表記要領コード設定ボタンを押したときのメソッド
        /// </summary>
        private void OpenHyoukiyouCodeDialog()
        {
            // モードレスダイアログを表示する
            OpenNotationCodeDialogCommandSingleton.Instance.Execute(this.SelectedBaseStackNode.Stack.StackId);
        }

        /// <summary>
        /// 結果を差し戻す を有効にするか否かを更新
        /// </summary>
        public void UpdateEnableReturnStack()
        {
            // Disabled when nothing is selected; otherwise the decision uses the whole
            // construction together with the selected stack.
            if (SelectedBaseStackNode?.Stack is not null)
            {
                RpIsEnabledReturnStack.Value = DocumentRegistrationUtility.IsRestorableSpecialStack(CoreContext.Construction, SelectedBaseStackNode.Stack);
            }
            else
            {
                RpIsEnabledReturnStack.Value = false;
            }
        }

        /// <summary>
        /// 条件リンク設定ダイアログを開く
        /// </summary>
        protected void OpenConditionSettingDialog()
        {
            // Runs only when the view model is a price table view model; for any other kind the
            // call does nothing.
            if (this.StackNodeVM is PriceTableStackNodeViewModel p)
            {
                ReconfigureConditionCommandSingleton.Instance.Execute(p);
            }
        }

        /// <summary>
        /// 条件リンク設定ダイアログを開く
        /// </summary>
        protected void OpenConditionLinkDialog()
        {
            // Unlike OpenConditionSettingDialog, this accepts any non-null StackNodeVM, not only
            // price table view models.
            StackNodeViewModel vm = this.StackNodeVM;
            if (vm is not null)
            {
                ConditionLinkSettingCommandSingleton.Instance.Execute(vm);
            }
        }
    }
}
