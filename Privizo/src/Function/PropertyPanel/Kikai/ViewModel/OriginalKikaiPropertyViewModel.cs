/*
 * Backs the property panel of one machine-operation stack node. The constructor wraps the selected
 * node, formats its update date and price table type for display, then copies the node's round
 * setting entity into reactive properties for binding. Edits to those properties run change
 * handlers that record an undo/redo pair in a transaction, and those delegates write the panel
 * values back to the entity and refresh the title total. When the notifier reports that round
 * settings changed, the properties are reloaded with the handlers detached, so a reload records
 * nothing. Dispose detaches both the property handlers and the notifier subscription.
 */
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.UndoRedo;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Privizo.Core.Entities.StackRoundSetting;

namespace Privizo.Function.PropertyPanel.Kikai.ViewModel
{
    /// <summary>
    /// Relies on the base class for SelectedBaseStackNode, RoundSettings, UndoRedo,
    /// RoundSettingNotifier and UpdateTitleTotalPrice, and overrides its rounding hooks.
    /// </summary>
    internal class OriginalKikaiPropertyViewModel : BaseCommonBranchViewModel
    {
        public OriginalKikaiPropertyViewModel() : base()
        {
            // The wrapper is built once here, so UpdateDate and PriceTableType are fixed at
            // construction and are not refreshed when the notifier fires.
            var stackNodeVM = new MachineOperationStackNodeViewModel(SelectedBaseStackNode, false);
            StackNodeVM = stackNodeVM;

            // Year, then month and day zero-padded to two digits, each followed by its kanji
            // suffix.
            this.UpdateDate = stackNodeVM.UpdateDate.ToString("yyyy年MM月dd日");

            RcJyoukenButton.Subscribe(OpenConditionSettingDialog);

            // Must run before the notifier subscription so the properties hold entity values
            // before any external change can trigger a reload.
            InitializeRounding();
            // 端数設定の変更を検知
            RoundSettingNotifier.Received += RoundSettingNotifier_Received;

            this.PriceTableType = stackNodeVM.PriceTableType.Value.GetDisplayName();
        }

        public string UpdateDate { get; }
        public ReactiveCommand RcJyoukenButton { get; } = new ReactiveCommand();

        public string KijyunNendo { get; } = string.Empty;

        public GenJyoukenViewModel GenJyoukenViewModel { get; } = new GenJyoukenViewModel(Enumerable.Empty<Core.Entities.ConditionEntity>());

        public ReactivePropertySlim<string> RpConditionLinkErrorMessage { get; } = new ReactivePropertySlim<string>(string.Empty);


        public string PriceTableType { get; }



        /// <summary>
        /// Any round-setting change reported by the notifier discards what the panel shows and
        /// reloads every property from the entity.
        /// </summary>
        protected override void RoundSettingNotifier_Received(object sender, EventArgs e)
        {
            InitializeRounding();
        }

        /// <summary>
        /// Order matters: setting a ReactivePropertySlim value raises PropertyChanged, so with
        /// handlers attached each assignment in SetValues would open a new undo transaction and
        /// write back to the entity. Detaching first, then reattaching, keeps a reload silent.
        /// </summary>
        protected override void InitializeRounding()
        {
            RemoveEvents();

            SetValues();

            AddEvents();

            base.InitializeRounding();
        }

        /// <summary>
        /// Copies the flag, the four round positions and the four round methods from the entity,
        /// converting each RoundMethod to the HasuuSuuryoMarumeType the panel binds to.
        /// </summary>
        private void SetValues()
        {
            this.RpIsHasuuMeisaiSuuryo.Value = this.RoundSetting.IsIndividualRoundSettingDetailsQuantity.Value;

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonryo.Value = this.RoundSetting.DetailsQuantityLossRoundSetting.RoundLength.Value;
            this.RpMeisaiSuuryoMarumeRoundType_Sonryo.Value = HasuuSuuryoMarumeConverter.ToHasuuSuuryoMarumeType(this.RoundSetting.DetailsQuantityLossRoundSetting.RoundMethod.Value);
            this.RpMeisaiSuuryoMarumeRoundPosition_Sonmou.Value = this.RoundSetting.DetailsQuantityWearCostRoundSetting.RoundLength.Value;
            this.RpMeisaiSuuryoMarumeRoundType_Sonmou.Value = HasuuSuuryoMarumeConverter.ToHasuuSuuryoMarumeType(this.RoundSetting.DetailsQuantityWearCostRoundSetting.RoundMethod.Value);
            this.RpMeisaiSuuryoMarumeRoundPosition_Roumu.Value = this.RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundLength.Value;
            this.RpMeisaiSuuryoMarumeRoundType_Roumu.Value = HasuuSuuryoMarumeConverter.ToHasuuSuuryoMarumeType(this.RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundMethod.Value);
            this.RpMeisaiSuuryoMarumeRoundPosition_Sonota.Value = this.RoundSetting.DetailsQuantityOtherRoundSetting.RoundLength.Value;
            this.RpMeisaiSuuryoMarumeRoundType_Sonota.Value = HasuuSuuryoMarumeConverter.ToHasuuSuuryoMarumeType(this.RoundSetting.DetailsQuantityOtherRoundSetting.RoundMethod.Value);
        }

        /// <summary>
        /// All eight position and type properties share one handler, so changing any one of them
        /// saves all four categories together.
        /// </summary>
        private void AddEvents()
        {
            RpIsHasuuMeisaiSuuryo.PropertyChanged += RpIsHasuuMeisaiSuuryo_PropertyChanged;

            // 数量
            this.RpMeisaiSuuryoMarumeRoundPosition_Sonryo.PropertyChanged += MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonryo.PropertyChanged += MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonmou.PropertyChanged += MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonmou.PropertyChanged += MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Roumu.PropertyChanged += MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Roumu.PropertyChanged += MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonota.PropertyChanged += MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonota.PropertyChanged += MeisaiSuuryo_PropertyChanged;
        }

        /// <summary>
        /// Removing a delegate that is not subscribed does nothing, so this is harmless on the
        /// first call from the constructor. Pairing it with AddEvents on every reload keeps each
        /// handler subscribed once; otherwise each reload would add another subscription and one
        /// edit would record several undo entries.
        /// </summary>
        private void RemoveEvents()
        {
            RpIsHasuuMeisaiSuuryo.PropertyChanged -= RpIsHasuuMeisaiSuuryo_PropertyChanged;

            // 数量
            this.RpMeisaiSuuryoMarumeRoundPosition_Sonryo.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonryo.PropertyChanged -= MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonmou.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonmou.PropertyChanged -= MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Roumu.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Roumu.PropertyChanged -= MeisaiSuuryo_PropertyChanged;

            this.RpMeisaiSuuryoMarumeRoundPosition_Sonota.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
            this.RpMeisaiSuuryoMarumeRoundType_Sonota.PropertyChanged -= MeisaiSuuryo_PropertyChanged;
        }

        /// <summary>
        /// Throws InvalidCastException when RoundSettings is null or is not the machine-operation
        /// type, so every read or write of the settings through this property fails loudly instead
        /// of yielding null.
        /// </summary>
        private MachineOperationStackRoundSettingEntity RoundSetting => this.RoundSettings as MachineOperationStackRoundSettingEntity
            ?? throw new InvalidCastException("機械運転端数設定にキャスト不可");

        /// <summary>
        /// Handlers attach to the instances held when AddEvents runs; replacing an instance through
        /// its setter leaves the new one without a handler until the next reload.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHasuuMeisaiSuuryo { get; set; } = new ReactivePropertySlim<bool>();
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Sonryo { get; set; } = new ReactivePropertySlim<int>();
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Sonryo { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>();
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Sonmou { get; set; } = new ReactivePropertySlim<int>();
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Sonmou { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>();
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Roumu { get; set; } = new ReactivePropertySlim<int>();
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Roumu { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>();
        public ReactivePropertySlim<int> RpMeisaiSuuryoMarumeRoundPosition_Sonota { get; set; } = new ReactivePropertySlim<int>();
        public ReactivePropertySlim<HasuuSuuryoMarumeType> RpMeisaiSuuryoMarumeRoundType_Sonota { get; set; } = new ReactivePropertySlim<HasuuSuuryoMarumeType>();

        /// <summary>
        /// Records one undoable change of the individual-rounding flag. The first delegate writes
        /// the panel value to the entity and the second restores the snapshot taken below; both
        /// then refresh the title total.
        /// </summary>
        private void RpIsHasuuMeisaiSuuryo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The returned id is handed back to ExitTransactionMode to close this same
            // transaction.
            var id = UndoRedo.StartTransactionMode();

            // Taken from a clone before anything is written, so the undo closure keeps the
            // pre-edit value, not a live reference to the entity.
            var beforeIsIndividualRoundSettingDetailsQuantityValue = this.RoundSetting.IsIndividualRoundSettingDetailsQuantity.Clone().Value;
            var afterIsHasuuMeisaiSuuryoValue = this.RpIsHasuuMeisaiSuuryo.Value;

            UndoRedo.AddUndo(
                () =>
                {
                    this.RoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = afterIsHasuuMeisaiSuuryoValue;
                    this.UpdateTitleTotalPrice();
                },
                () =>
                {
                    this.RoundSetting.IsIndividualRoundSettingDetailsQuantity.Value = beforeIsIndividualRoundSettingDetailsQuantityValue;
                    this.UpdateTitleTotalPrice();
                });

            // Closes the transaction tagged as a stack round-setting change, with a view built
            // from the current document view type and the stack view.
            UndoRedo.ExitTransactionMode(
                id,
                AddUndoStackReasonType.StackRoundSetting,
                new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }


        /// <summary>
        /// Snapshots all eight entity values, then records a pair that writes all four categories
        /// from the panel or restores all eight. Example: changing only the wear-cost position from
        /// 2 to 3 makes the first delegate rewrite every category, the three untouched ones with
        /// their current values, while the second delegate puts back 2 along with the other seven
        /// old values.
        /// </summary>
        private void MeisaiSuuryo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var id = UndoRedo.StartTransactionMode();

            var beforeLossRoundRoundLengthValue = this.RoundSetting.DetailsQuantityLossRoundSetting.RoundLength.Clone().Value;
            var beforeLossRoundRoundMethodValue = this.RoundSetting.DetailsQuantityLossRoundSetting.RoundMethod.Clone().Value;
            var beforeWearCostRoundLengthValue = this.RoundSetting.DetailsQuantityWearCostRoundSetting.RoundLength.Clone().Value;
            var beforeWearCostRoundMethodValue = this.RoundSetting.DetailsQuantityWearCostRoundSetting.RoundMethod.Clone().Value;
            var beforeRoundLaborCostLengthValue = this.RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundLength.Clone().Value;
            var beforeRoundLaborCostMethodValue = this.RoundSetting.DetailsQuantityLaborCostRoundSetting.RoundMethod.Clone().Value;
            var beforeRoundOtherLengthValue = this.RoundSetting.DetailsQuantityOtherRoundSetting.RoundLength.Clone().Value;
            var beforeRoundOtherMethodValue = this.RoundSetting.DetailsQuantityOtherRoundSetting.RoundMethod.Clone().Value;

            var afterSonryoPosition = this.RpMeisaiSuuryoMarumeRoundPosition_Sonryo.Value;
            var afterSonryoType = this.RpMeisaiSuuryoMarumeRoundType_Sonryo.Value;
            var afterSonmouPosition = this.RpMeisaiSuuryoMarumeRoundPosition_Sonmou.Value;
            var afterSonmouType = this.RpMeisaiSuuryoMarumeRoundType_Sonmou.Value;
            var afterRoumuPosition = this.RpMeisaiSuuryoMarumeRoundPosition_Roumu.Value;
            var afterRoumuType = this.RpMeisaiSuuryoMarumeRoundType_Roumu.Value;
            var afterSonotaPosition = this.RpMeisaiSuuryoMarumeRoundPosition_Sonota.Value;
            var afterSonotaType = this.RpMeisaiSuuryoMarumeRoundType_Sonota.Value;

            UndoRedo.AddUndo(
                () =>
                {
                    // Round types are converted back to RoundMethod here; the snapshot values are
                    // already RoundMethod, so the restore delegate needs no conversion.
                    this.RoundSetting.DetailsQuantityLossRoundSetting.SetValues(afterSonryoPosition, HasuuSuuryoMarumeConverter.ToRoundMethodType(afterSonryoType));
                    this.RoundSetting.DetailsQuantityWearCostRoundSetting.SetValues(afterSonmouPosition, HasuuSuuryoMarumeConverter.ToRoundMethodType(afterSonmouType));
                    this.RoundSetting.DetailsQuantityLaborCostRoundSetting.SetValues(afterRoumuPosition, HasuuSuuryoMarumeConverter.ToRoundMethodType(afterRoumuType));
                    this.RoundSetting.DetailsQuantityOtherRoundSetting.SetValues(afterSonotaPosition, HasuuSuuryoMarumeConverter.ToRoundMethodType(afterSonotaType));
                    this.UpdateTitleTotalPrice();
                },
                () =>
                {
                    this.RoundSetting.DetailsQuantityLossRoundSetting.SetValues(beforeLossRoundRoundLengthValue, beforeLossRoundRoundMethodValue);
                    this.RoundSetting.DetailsQuantityWearCostRoundSetting.SetValues(beforeWearCostRoundLengthValue, beforeWearCostRoundMethodValue);
                    this.RoundSetting.DetailsQuantityLaborCostRoundSetting.SetValues(beforeRoundLaborCostLengthValue, beforeRoundLaborCostMethodValue);
                    this.RoundSetting.DetailsQuantityOtherRoundSetting.SetValues(beforeRoundOtherLengthValue, beforeRoundOtherMethodValue);
                    this.UpdateTitleTotalPrice();
                });

            UndoRedo.ExitTransactionMode(
                id,
                AddUndoStackReasonType.StackRoundSetting,
                new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        /// <summary>
        /// Detaching the notifier handler matters because the notifier would otherwise keep this
        /// instance reachable and keep reloading a disposed panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.RemoveEvents();

                // 端数設定の変更を解除
                RoundSettingNotifier.Received -= RoundSettingNotifier_Received;
            }

            base.Dispose(disposing);
        }
    }
}
