/*
 * Two undoable details-quantity rounding settings (the on/off flag, and the decimal position with
 * rounding method) are edited here for a special unit-rate item, together with its price table
 * name. The constructor builds a special node view model from the selected node and loads the
 * values through InitializeRounding. InitializeRounding detaches the change handlers while copying
 * model values into the reactive properties, so that loading records no undo entry. Each later
 * edit records an undo/redo pair in one transaction and recomputes the title total.
 * RoundSettingNotifier triggers the same reload, and Dispose removes every subscription.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Common;
using Privizo.Function.PropertyPanel.Bugakari.ViewModel;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.ComponentModel;

namespace Privizo.Function.PropertyPanel.Bugakari.ViewModel
{
    internal class TokubetuBugakarPropertyiViewModel : BaseCommonBranchViewModel
    {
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
        /// コンストラクタ
        /// </summary>
        public TokubetuBugakarPropertyiViewModel()
        {
            // These properties are disposed along with the Disposable collection.
            RpIsHasuuMeisaiSuuryo.AddTo(Disposable);
            RpMeisaiSuuryoMarumeRoundPosition.AddTo(Disposable);
            RpMeisaiSuuryoMarumeRoundType.AddTo(Disposable);

            // The special node view model is stored as StackNodeVM and provides the price table
            // type read below.
            var stackNodeVM = new SpecialYardstickStackNodeViewModel(SelectedBaseStackNode, false);
            StackNodeVM = stackNodeVM;

            // The initial values load before the notifier subscription, so the notifier cannot
            // trigger a reload during construction.
            InitializeRounding();

            RoundSettingNotifier.Received += RoundSettingNotifier_Received;
            PriceTableType = stackNodeVM.PriceTableType.GetDisplayName();
        }

        public string PriceTableType { get; }

        /// <summary>
        /// External changes to round settings refresh the panel without creating undo history.
        /// </summary>
        protected override void RoundSettingNotifier_Received(object sender, EventArgs e)
        {
            InitializeRounding();
        }

        protected override void InitializeRounding()
        {
            // The order matters. Handlers are removed, values are set, and only then are handlers
            // restored; otherwise SetValues would fire the edit handlers and record undo steps.
            // Removing first also keeps repeated reloads from stacking duplicate subscriptions.
            RemoveEvents();
            SetValues();
            AddEvents();

            base.InitializeRounding();
        }

        private void SetValues()
        {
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
        /// The round settings must be a YardstickStackRoundSettingEntity. Anything else, including
        /// null, throws InvalidCastException on each access.
        /// </summary>
        private Core.Entities.StackRoundSetting.YardstickStackRoundSettingEntity YardstickStackRoundSetting => (RoundSettings as Core.Entities.StackRoundSetting.YardstickStackRoundSettingEntity) ?? throw new InvalidCastException("歩掛端数設定にキャスト不可");

        /// <summary>
        /// 明細数量をラウンドするのチェック変更があった場合の処理
        /// </summary>
        private void RpIsHasuuMeisaiSuuryo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every StartTransactionMode is paired with an ExitTransactionMode that uses the same
            // id, so the change forms one undo step.
            var id = Core.UndoRedo.UndoRedo.StartTransactionMode();

            var beforeIsIndividualRoundSettingDetailsQuantityValue = YardstickStackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Clone().Value;
            var afterIsHasuuMeisaiSuuryoValue = RpIsHasuuMeisaiSuuryo.Value;
            // The redo action applies the checkbox value captured when the change was made. The
            // undo action restores the value captured before it. Both refresh the title total.
            Core.UndoRedo.UndoRedo.AddUndo(() =>
            {
                YardstickStackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = afterIsHasuuMeisaiSuuryoValue;

                UpdateTitleTotalPrice();
            }, () =>
            {
                YardstickStackRoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = beforeIsIndividualRoundSettingDetailsQuantityValue;

                UpdateTitleTotalPrice();
            });

            Core.UndoRedo.UndoRedo.ExitTransactionMode(id, AddUndoStackReasonType.StackRoundSetting,
                new Core.UndoRedo.UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        /// <summary>
        /// 明細数量の丸めのドロップダウン変更があった時の処理
        /// </summary>
        private void MeisaiSuuryo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // This handler serves both the position and the method dropdowns, and it always
            // records the pair together.
            var id = Core.UndoRedo.UndoRedo.StartTransactionMode();

            // Both original values are saved, so undo restores the position and the method in one
            // SetValues call.
            var beforeRoundLengthValue = YardstickStackRoundSetting.DetailsQuantityRoundSetting.RoundLength.Clone().Value;
            var beforeRoundMethodValue = YardstickStackRoundSetting.DetailsQuantityRoundSetting.RoundMethod.Clone().Value;
            var afterRoundLengthValue = RpMeisaiSuuryoMarumeRoundPosition.Value;
            var afterRoundTypeValue = RpMeisaiSuuryoMarumeRoundType.Value;
            Core.UndoRedo.UndoRedo.AddUndo(() =>
            {
                // The panel's rounding type is mapped to the entity's method type before the
                // position and method are written as a pair.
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
                // Detaching here keeps the notifier and the reactive properties from invoking
                // handlers on a disposed instance.
                RemoveEvents();
                RoundSettingNotifier.Received -= RoundSettingNotifier_Received;
            }

            base.Dispose(disposing);
        }
    }
}
