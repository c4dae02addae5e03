/*
 * Binds the detail-quantity rounding settings of a machine-operation stack item to the property
 * panel. There is one flag for individual rounding, plus a rounding position and a rounding method
 * for each of four cost categories: loss, wear cost, labor cost and other. Values flow from the
 * round-setting entity into the reactive properties, with the change handlers detached during the
 * copy. Panel edits flow back through undo/redo transactions that write to the entity and refresh
 * the title total price. A notifier reloads all values when the round setting changes elsewhere,
 * and Dispose detaches both the handlers and that subscription.
 */
using Prism.Regions;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.UndoRedo;
using Privizo.Function.DaikaHyouSentaku.View;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Privizo.Function.PropertyPanel.Kikai.ViewModel
{
    /// <summary>
    /// 機械運転（運びを伴う）画面⇒プロパティ画面のViewModel
    /// </summary>
    internal class TokubetuKikaiPropertyViewModel : BaseCommonBranchViewModel
    {
        #region バインディングプロパティ

        /// <summary>
        /// 明細数量端数丸め有効
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHasuuMeisaiSuuryo { get; set; } = new ReactivePropertySlim<bool>(false);

        #region 損料用
        /// <summary>
        /// 明細数量端数丸め（損料用）の丸め位置
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Sonryo { get; set; } = new ReactivePropertySlim<int>(0);

        /// <summary>
        /// 明細数量端数丸め（損料用）の丸め方
        /// </summary>
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Sonryo { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>(HasuuSuuryoMarumeType.NONE);
        #endregion

        #region 損耗費用用
        /// <summary>
        /// 明細数量端数丸め（損耗費用用）の丸め位置
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Sonmou { get; set; } = new ReactivePropertySlim<int>(0);

        /// <summary>
        /// 明細数量端数丸め（損耗費用用）の丸め方
        /// </summary>
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Sonmou { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>(HasuuSuuryoMarumeType.NONE);

        #endregion

        #region 労務費用用
        /// <summary>
        /// 明細数量端数丸め（労務費用用）の丸め位置
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Roumu { get; set; } = new ReactivePropertySlim<int>(0);

        /// <summary>
        /// 明細数量端数丸め（労務費用用）の丸め方
        /// </summary>
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Roumu { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>(HasuuSuuryoMarumeType.NONE);
        #endregion

        #region その他
        /// <summary>
        /// 明細数量端数丸め（その他用）の丸め位置
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Sonota { get; set; } = new ReactivePropertySlim<int>(0);

        /// <summary>
        /// 明細数量端数丸め（その他用）の丸め方
        /// </summary>
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Sonota { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>(HasuuSuuryoMarumeType.NONE);

        #endregion

        /// <summary>
        /// 単価表名フォームにバインドする値
        /// </summary>
        public string PriceTableType { get; }
        #endregion

        #region 処理メソッド

        /// <summary>
        /// Builds the special machine-operation stack node view model for the currently selected
        /// node and exposes it as StackNodeVM. The rounding values are then loaded and the handlers
        /// wired, and only after that is the reload notification subscribed, so a notification
        /// never reaches a half-built panel.
        /// </summary>
        public TokubetuKikaiPropertyViewModel()
        {
            var stackNodeViewModel = new SpecialMachineOperationStackNodeViewModel(SelectedBaseStackNode, false);
            StackNodeVM = stackNodeViewModel;

            // RoundSetting casts the base RoundSettings to the machine-operation entity, so this
            // throws InvalidCastException if the selected node carries any other round-setting
            // type.
            InitializeRounding();

            RoundSettingNotifier.Received += RoundSettingNotifier_Received;

            // The price table type comes from the node view model built above and is shown as its
            // display name; it is read once here and not refreshed by later round-setting
            // notifications.
            PriceTableType = stackNodeViewModel.PriceTableType.GetDisplayName();
        }


        /// <summary>
        /// Every notification re-reads all nine values from the entity rather than applying a
        /// single change.
        /// </summary>
        protected override void RoundSettingNotifier_Received(object sender, EventArgs e) => InitializeRounding();

        /// <summary>
        /// 丸め処理
        /// </summary>
        protected override void InitializeRounding()
        {
            // Detaching first keeps the nine assignments in SetValues from firing the change
            // handlers. Otherwise loading would open an undo transaction per property and record
            // values that came from the entity itself. Pairing remove with add also keeps each
            // handler attached only once, however often this runs.
            RemoveEvents();

            SetValues();

            AddEvents();

            base.InitializeRounding();
        }


        /// <summary>
        /// 各画面表示用のVMに値を設定
        /// </summary>
        private void SetValues()
        {
            // The flag is copied as is; the four categories below each copy a position and a
            // converted method.
            RpIsHasuuMeisaiSuuryo.Value = RoundSetting.IsIndividualRoundSettingDetailsQuantity.Value;

            RpMeisaiSuuryoMarumeRoundPosition_Sonryo.Value = RoundSetting.DetailsQuantityLossRoundSetting.RoundLength.Value;
            // The entity stores its own round-method type, so it is converted to
            // HasuuSuuryoMarumeType for the panel. MeisaiSuuryo_PropertyChanged converts it back
            // with ToRoundMethodType.
            RpMeisaiSuuryoMarumeRoundType_Sonryo.Value = HasuuSuuryoMarumeConverter.ToHasuuSuuryoMarumeType(RoundSetting.DetailsQuantityLossRoundSetting.RoundMethod.Value);

            RpMeisaiSuuryoMarumeRoundPosition_Sonmou.Value = RoundSetting.DetailsQuantityWearCostRoundSetting.RoundLength.Value;
            RpMeisaiSuuryoMarumeRoundType_Sonmou.Value = HasuuSuuryoMarumeConverter.ToHasuuSuuryoMarumeType(RoundSetting.DetailsQuantityWearCostRoundSetting.RoundMethod.Value);

            RpMeisaiSuuryoMarumeRoundPosition_Roumu.Value = RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundLength.Value;
            RpMeisaiSuuryoMarumeRoundType_Roumu.Value = HasuuSuuryoMarumeConverter.ToHasuuSuuryoMarumeType(RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundMethod.Value);

            RpMeisaiSuuryoMarumeRoundPosition_Sonota.Value = RoundSetting.DetailsQuantityOtherRoundSetting.RoundLength.Value;
            RpMeisaiSuuryoMarumeRoundType_Sonota.Value = HasuuSuuryoMarumeConverter.ToHasuuSuuryoMarumeType(RoundSetting.DetailsQuantityOtherRoundSetting.RoundMethod.Value);
        }

        /// <summary>
        /// イベント登録
        /// </summary>
        private void AddEvents()
        {
            // The flag has its own handler, while the eight position and method properties share
            // one. Any single edit therefore rewrites all four category settings in one undo step.
            RpIsHasuuMeisaiSuuryo.PropertyChanged += RpIsHasuuMeisaiSuuryo_PropertyChanged;
            RpMeisaiSuuryoMarumeRoundPosition_Sonryo.PropertyChanged += MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundType_Sonryo.PropertyChanged += MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundPosition_Sonmou.PropertyChanged += MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundType_Sonmou.PropertyChanged += MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundPosition_Roumu.PropertyChanged += MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundType_Roumu.PropertyChanged += MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundPosition_Sonota.PropertyChanged += MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundType_Sonota.PropertyChanged += MeisaiSuuryo_PropertyChanged; ;
        }

        /// <summary>
        /// イベント削除
        /// </summary>
        private void RemoveEvents()
        {
            RpIsHasuuMeisaiSuuryo.PropertyChanged -= RpIsHasuuMeisaiSuuryo_PropertyChanged;
            RpMeisaiSuuryoMarumeRoundPosition_Sonryo.PropertyChanged -= MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundType_Sonryo.PropertyChanged -= MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundPosition_Sonmou.PropertyChanged -= MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundType_Sonmou.PropertyChanged -= MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundPosition_Roumu.PropertyChanged -= MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundType_Roumu.PropertyChanged -= MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundPosition_Sonota.PropertyChanged -= MeisaiSuuryo_PropertyChanged; ;
            RpMeisaiSuuryoMarumeRoundType_Sonota.PropertyChanged -= MeisaiSuuryo_PropertyChanged; ;

        }

        /// <summary>
        /// 丸め情報
        /// </summary>
        private MachineOperationStackRoundSettingEntity RoundSetting => (RoundSettings as MachineOperationStackRoundSettingEntity) ?? throw new InvalidCastException("機械運転端数設定にキャストできない");

        #region イベント
        /// <summary>
        /// IsHasuuMeisaiSuuryoのバインドターゲット変更時のイベント
        /// IsIndividualRoundSettingDetailsQuantityに値を反映させる
        /// </summary>
        private void RpIsHasuuMeisaiSuuryo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //操作セットでまとめてUndo/Redoができるように操作セットを開始する
            var transactionGuid = UndoRedo.StartTransactionMode();

            // The previous flag value is captured here for Undo, and the new one for Redo.
            var beforeIsIndiviualRoundSettingDetailsQuantityValue = RoundSetting.IsIndividualRoundSettingDetailsQuantity.Clone().Value;
            var afterIsHasuuMeisaiSuuryoValue = RpIsHasuuMeisaiSuuryo.Value;


            //　Undo/Redo用アクション登録
            UndoRedo.AddUndo(
                //Redoアクション
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    RoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = afterIsHasuuMeisaiSuuryoValue;

                    // Each action recalculates the displayed total because the rounding flag
                    // affects the priced quantities.
                    UpdateTitleTotalPrice();
                }),
                //Undoアクション
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    // Restores the value captured before the edit, regardless of what the panel
                    // shows.
                    RoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = beforeIsIndiviualRoundSettingDetailsQuantityValue;

                    UpdateTitleTotalPrice();
                })
                );

            //操作セットを終了
            UndoRedo.ExitTransactionMode(transactionGuid, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        /// <summary>
        /// 明細数量端数丸め（○○用）でのバインドターゲット変更時のイベント
        /// DetailsQuantityLossRoundSettingやDetailsQuantityWearCostRoundSettingに値を反映させる
        /// </summary>
        private void MeisaiSuuryo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            //操作セットでまとめてUndo/Redoができるように操作セットを開始する
            var transactionGuid = UndoRedo.StartTransactionMode();

            //Undo用に変更前のデータを保持
            var beforeLossRoundRoundLengthValue = RoundSetting.DetailsQuantityLossRoundSetting.RoundLength.Clone().Value;
            // All eight values are snapshotted, not just the one that changed, because Redo
            // rewrites every category from the panel. For example, if only the labor position
            // changes from 0 to 1, Undo writes all four categories back and only labor actually
            // differs.
            var beforeLossRoundRoundMethodValue = RoundSetting.DetailsQuantityLossRoundSetting.RoundMethod.Clone().Value;

            var beforeWearCostRoundLengthValue = RoundSetting.DetailsQuantityWearCostRoundSetting.RoundLength.Clone().Value;
            var beforeWearCostRoundMethodValue = RoundSetting.DetailsQuantityWearCostRoundSetting.RoundMethod.Clone().Value;

            var beforeRoundLaborCostLengthValue = RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundLength.Clone().Value;
            var beforeRoundLaborCostMethodValue = RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundMethod.Clone().Value;

            var beforeRoundOtherLengthValue = RoundSetting.DetailsQuantityOtherRoundSetting.RoundLength.Clone().Value;
            var beforeRoundOtherMethodValue = RoundSetting.DetailsQuantityOtherRoundSetting.RoundMethod.Clone().Value;

            var afterSonryoPosition = RpMeisaiSuuryoMarumeRoundPosition_Sonryo.Value;
            var afterSonryoType = RpMeisaiSuuryoMarumeRoundType_Sonryo.Value;
            var afterSonmouPosition = RpMeisaiSuuryoMarumeRoundPosition_Sonmou.Value;
            var afterSonmouType = RpMeisaiSuuryoMarumeRoundType_Sonmou.Value;
            var afterRoumuPosition = RpMeisaiSuuryoMarumeRoundPosition_Roumu.Value;
            var afterRoumuType = RpMeisaiSuuryoMarumeRoundType_Roumu.Value;
            var afterSonotaPosition = RpMeisaiSuuryoMarumeRoundPosition_Sonota.Value;
            var afterSonotaType = RpMeisaiSuuryoMarumeRoundType_Sonota.Value;


            //　Undo/Redo用アクション登録
            UndoRedo.AddUndo(
                //Redoアクション
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    // Position and method are written together through SetValues, with the panel
                    // method converted back to the entity's round-method type.
                    RoundSetting.DetailsQuantityLossRoundSetting.SetValues(afterSonryoPosition, HasuuSuuryoMarumeConverter.ToRoundMethodType(afterSonryoType));
                    RoundSetting.DetailsQuantityWearCostRoundSetting.SetValues(afterSonmouPosition, HasuuSuuryoMarumeConverter.ToRoundMethodType(afterSonmouType));
                    RoundSetting.DetailsQuantityLaborCostRoundSetting.SetValues(afterRoumuPosition, HasuuSuuryoMarumeConverter.ToRoundMethodType(afterRoumuType));
                    RoundSetting.DetailsQuantityOtherRoundSetting.SetValues(afterSonotaPosition, HasuuSuuryoMarumeConverter.ToRoundMethodType(afterSonotaType));

                    UpdateTitleTotalPrice();
                }),

                //Undoアクション
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    // The captured values are already in the entity's types, so Undo needs no
                    // conversion.
                    RoundSetting.DetailsQuantityLossRoundSetting.SetValues(beforeLossRoundRoundLengthValue, beforeLossRoundRoundMethodValue);
                    RoundSetting.DetailsQuantityWearCostRoundSetting.SetValues(beforeWearCostRoundLengthValue, beforeWearCostRoundMethodValue);
                    RoundSetting.DetailsQuantityLaborCostRoundSetting.SetValues(beforeRoundLaborCostLengthValue, beforeRoundLaborCostMethodValue);
                    RoundSetting.DetailsQuantityOtherRoundSetting.SetValues(beforeRoundOtherLengthValue, beforeRoundOtherMethodValue);

                    UpdateTitleTotalPrice();
                })
               );

            //操作セットを終了
            UndoRedo.ExitTransactionMode(transactionGuid, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));

            // Runs once more after the transaction is closed, outside the recorded actions.
            UpdateTitleTotalPrice();
        }
        #endregion


        #region Dispose
        /// <summary>
        /// When disposing, the handlers and the notifier subscription are removed before base
        /// cleanup. The notifier keeps a delegate to this instance, so without that removal a later
        /// notification would still run InitializeRounding on a disposed panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                RemoveEvents();

                RoundSettingNotifier.Received -= RoundSettingNotifier_Received;
            }

            base.Dispose(disposing);
        }
        #endregion

        #endregion
    }
}
