/*
 * Two undoable details-quantity rounding settings (the on/off flag, and the decimal position with
 * rounding method) are shown and edited for an original unit-rate item, together with its
 * formatted update date, price table name and a condition-setting button. The constructor builds
 * the stack node view model from the selected node, then calls InitializeRounding, which copies
 * the rounding entity's values into the reactive properties while their change handlers are
 * detached. Each user change then runs one handler, which records an undo/redo pair inside a
 * transaction and refreshes the title total. When RoundSettingNotifier fires, the values are
 * reloaded the same way, and Dispose detaches every handler.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Common;
using Privizo.Core.Entities;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.ComponentModel;
using System.Linq;

namespace Privizo.Function.PropertyPanel.Bugakari.ViewModel
{
    internal class OriginalBugakariPropertyViewModel : BaseCommonBranchViewModel
    {
        /// <summary>
        /// 更新日
        /// </summary>
        public string UpdateDate { get; }

        /// <summary>
        /// 条件設定ボタン
        /// </summary>
        public ReactiveCommand RcJyoukenButton { get; } = new ReactiveCommand();

        /// <summary>
        /// 基準年度
        /// </summary>
        public string KijyunNendo { get; } = string.Empty;

        /// <summary>
        /// 条件設定ビューモデル
        /// </summary>
        public GenJyoukenViewModel GenJyoukenViewModel { get; } = new GenJyoukenViewModel(Enumerable.Empty<ConditionEntity>());

        /// <summary>
        /// エラー文言
        /// </summary>
        public ReactiveProperty<string> RpConditionLinkErrorMessage { get; } = new ReactiveProperty<string>(string.Empty);

        /// <summary>
        /// 労務単価表
        /// </summary>
        public string PriceTableType { get; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OriginalBugakariPropertyViewModel()
        {
            // Adding the three properties to Disposable ties their lifetime to this view model's
            // disposal.
            RpIsHasuuMeisaiSuuryo.AddTo(Disposable);
            RpMeisaiSuuryoMarumeRoundPosition.AddTo(Disposable);
            RpMeisaiSuuryoMarumeRoundType.AddTo(Disposable);

            // The node view model is built from SelectedBaseStackNode, and it supplies both
            // UpdateDate and PriceTableType below.
            var stackNodeVM = new YardstickStackNodeViewModel(SelectedBaseStackNode, false);
            StackNodeVM = stackNodeVM;
            UpdateDate = stackNodeVM.UpdateDate.ToString("yyyy年MM月dd日");
            // Each press of the condition button calls OpenConditionSettingDialog.
            RcJyoukenButton.Subscribe(OpenConditionSettingDialog);

            // This runs before the notifier subscription, so the first load never overlaps a
            // notifier reload.
            InitializeRounding();

            RoundSettingNotifier.Received += RoundSettingNotifier_Received;
            PriceTableType = stackNodeVM.PriceTableType.GetDisplayName();
        }

        /// <summary>
        /// A change of round settings made elsewhere reloads the panel without recording an undo
        /// entry.
        /// </summary>
        protected override void RoundSettingNotifier_Received(object sender, EventArgs e)
        {
            InitializeRounding();
        }

        protected override void InitializeRounding()
        {
            // Handlers are detached first so that writing the model values in SetValues does not
            // fire the change handlers and record spurious undo transactions. Detaching first also
            // keeps repeated calls from subscribing the same handler twice.
            RemoveEvents();
            SetValues();
            AddEvents();

            base.InitializeRounding();
        }

        private void SetValues()
        {
            // The rounding method is converted from the entity's method type into the panel's
            // HasuuSuuryoMarumeType.
            RpIsHasuuMeisaiSuuryo.Value = YardstickStackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Value;
            RpMeisaiSuuryoMarumeRoundPosition.Value = YardstickStackRoundSetting.DetailsQuantityRoundSetting.RoundLength.Value;
            RpMeisaiSuuryoMarumeRoundType.Value = HasuuSuuryoMarumeConverter.ToHasuuSuuryoMarumeType(YardstickStackRoundSetting.DetailsQuantityRoundSetting.RoundMethod.Value);
        }

        private void AddEvents()
        {
            RpIsHasuuMeisaiSuuryo.PropertyChanged += RpIsHasuuMeisaiSuuryo_PropertyChanged;
            RpMeisaiSuuryoMarumeRoundPosition.PropertyChanged += MeisaiSuuryo_PropertyChanged;
            RpMeisaiSuuryoMarumeRoundType.PropertyChanged += MeisaiSuuryo_PropertyChanged;
        }

        private void RemoveEvents()
        {
            RpIsHasuuMeisaiSuuryo.PropertyChanged -= RpIsHasuuMeisaiSuuryo_PropertyChanged;
            RpMeisaiSuuryoMarumeRoundPosition.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
            RpMeisaiSuuryoMarumeRoundType.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
        }

        /// <summary>
        /// RoundSettings is resolved on every access and must be a
        /// YardstickStackRoundSettingEntity. A null value or a value of another type throws
        /// InvalidCastException.
        /// </summary>
        private Core.Entities.StackRoundSetting.YardstickStackRoundSettingEntity YardstickStackRoundSetting => (RoundSettings as Core.Entities.StackRoundSetting.YardstickStackRoundSettingEntity) ?? throw new InvalidCastException("歩掛端数設定にキャスト不可");

        /// <summary>
        /// 明細数量をラウンドする
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHasuuMeisaiSuuryo { get; set; } = new ReactivePropertySlim<bool>(false, ReactivePropertyMode.Default);

        /// <summary>
        /// 明細数量の丸め小数位置
        /// </summary>
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition { get; set; } = new ReactivePropertySlim<int>(0, ReactivePropertyMode.Default);

        /// <summary>
        /// 明細数量の丸め方
        /// </summary>
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>(HasuuSuuryoMarumeType.NONE, ReactivePropertyMode.Default);

        /// <summary>
        /// 明細数量をラウンドするのチェック変更があった場合の処理
        /// </summary>
        private void RpIsHasuuMeisaiSuuryo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The transaction id returned here must be passed to ExitTransactionMode so that the
            // single AddUndo below is grouped as one step.
            var id = Core.UndoRedo.UndoRedo.StartTransactionMode();

            // The current model value is captured now, before any change is applied, so the undo
            // action can restore it.
            var beforeIsIndividualRoundSettingDetailsQuantityValue = YardstickStackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Clone().Value;
            var afterIsHasuuMeisaiSuuryoValue = RpIsHasuuMeisaiSuuryo.Value;
            // The first action writes the checkbox value captured when the change was made, and
            // the second restores the value captured before it. Both then recompute the title
            // total so the displayed price follows the rounding change.
            Core.UndoRedo.UndoRedo.AddUndo(() =>
            {
                YardstickStackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = afterIsHasuuMeisaiSuuryoValue;

                UpdateTitleTotalPrice();
            }, () =>
            {
                YardstickStackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = beforeIsIndividualRoundSettingDetailsQuantityValue;

                UpdateTitleTotalPrice();
            });

            // The entry is tagged as a round-setting change, together with the current document
            // view type and the Stack view.
            Core.UndoRedo.UndoRedo.ExitTransactionMode(id, AddUndoStackReasonType.StackRoundSetting,
                new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        /// <summary>
        /// 明細数量の丸めのドロップダウン変更があった時の処理
        /// </summary>
        private void MeisaiSuuryo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The position and method properties share this handler, so changing either one
            // records both values as a single transaction.
            var id = Core.UndoRedo.UndoRedo.StartTransactionMode();

            // Both values are captured before the change, so undo restores the full pair even
            // though only one of them was edited.
            var beforeRoundLengthValue = YardstickStackRoundSetting.DetailsQuantityRoundSetting.RoundLength.Clone().Value;
            var beforeRoundMethodValue = YardstickStackRoundSetting.DetailsQuantityRoundSetting.RoundMethod.Clone().Value;
            var afterRoundLengthValue = RpMeisaiSuuryoMarumeRoundPosition.Value;
            var afterRoundTypeValue = RpMeisaiSuuryoMarumeRoundType.Value;
            Core.UndoRedo.UndoRedo.AddUndo(() =>
            {
                // The dropdown type is converted back to the entity's rounding method, and
                // SetValues writes the position and the method together.
                YardstickStackRoundSetting.DetailsQuantityRoundSetting.SetValues(afterRoundLengthValue, HasuuSuuryoMarumeConverter.ToRoundMethodType(afterRoundTypeValue));

                UpdateTitleTotalPrice();
            }, () =>
            {
                YardstickStackRoundSetting.DetailsQuantityRoundSetting.SetValues(beforeRoundLengthValue, beforeRoundMethodValue);

                UpdateTitleTotalPrice();
            });

            Core.UndoRedo.UndoRedo.ExitTransactionMode(id, AddUndoStackReasonType.StackRoundSetting,
                new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Without these removals the notifier would keep calling into this disposed
                // instance.
                RemoveEvents();
                RoundSettingNotifier.Received -= RoundSettingNotifier_Received;
            }

            base.Dispose(disposing);
        }
    }
}
