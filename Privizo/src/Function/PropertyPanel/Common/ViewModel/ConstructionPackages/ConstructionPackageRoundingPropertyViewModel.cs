/*
 * Shows and edits the rounding settings of each cost item in the selected construction package
 * stack, one item at a time. The constructor reads the stack's round-setting list, wraps each
 * setting in a RoundingItem keyed by ConstructionPackageRoundingType, and then selects P.
 * SetViewValues copies the chosen setting into the Rp properties while the change handlers are
 * detached, so loading records nothing. Each of the nine handlers opens an undo transaction, saves
 * the prior and new values of one field, and registers an action pair. One action writes the new
 * value to the entity and the other writes back the saved value; each then rebuilds that item's
 * summary string and calls UpdateLowerAndUpper. RpSelectItemType is the state shared by all of them
 * and decides which setting a change edits.
 */
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.StackRoundSetting;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Function.HasuuSettei.Model;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Privizo.Function.PropertyPanel.Common.ViewModel.ConstructionPackages
{
    /// <summary>
    /// Binds to the property panel. Items feeds the per-item buttons, RcRoundingButton switches the
    /// edited item, and Refresh and UpdateLowerAndUpper connect the panel with its owner in both
    /// directions.
    /// </summary>
    internal class ConstructionPackageRoundingPropertyViewModel : PropertyPanelViewModelBase, IDisposable
    {
        /// <summary>
        /// Holds the round settings of the selected stack and is read once in the constructor.
        /// Every lookup here uses First on the key from
        /// ConstructionPackageRoundingKeyAttributeCommon.GetKey. A missing key throws
        /// InvalidOperationException, and if a key appears twice only the first matching setting is
        /// ever shown or edited.
        /// </summary>
        private IEnumerable<ConstructionPackageDetailsStackRoundSettingEntity> RoundSettings { get; set; }

        /// <summary>
        /// Set only in SetViewValues, from GetDisplayName of the selected type.
        /// </summary>
        public ReactivePropertySlim<string> RpSelectedItemName { get; set; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// Mirrors IsIndividualRoundSetting of the selected setting.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsHasuu { get; set; } = new ReactivePropertySlim<bool>(false);

        /// <summary>
        /// Mirrors IsYenStop of the selected setting and enables the yen-stop group.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnableEndome { get; set; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// Holds YenStopLength in its HasuuEndomeType form. SetViewValues converts it with
        /// ToHasuuEndomeType, and the handler converts it back with ToYenStopLengthType.
        /// </summary>
        public ReactivePropertySlim<HasuuEndomeType> RpEndomeRoundPosition { get; set; } = new ReactivePropertySlim<HasuuEndomeType>(default(HasuuEndomeType));
        /// <summary>
        /// Holds YenStopMethod in its HasuuMarumeType form. The same enum and the same pair of
        /// conversions also serve the significant-digit method and the plain-rounding method.
        /// </summary>
        public ReactivePropertySlim<HasuuMarumeType> RpEndomeRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// Mirrors IsSignificantDigits of the selected setting.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsEnableYuukouketa { get; set; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// Copied to and from SignificantDigitsLength as a plain int, with no conversion.
        /// </summary>
        public ReactivePropertySlim<int> RpYuukouketaRoundPosition { get; set; } = new ReactivePropertySlim<int>(0);
        public ReactivePropertySlim<HasuuMarumeType> RpYuukouketaRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        /// <summary>
        /// Copied to and from RoundLength as a plain int, with no conversion.
        /// </summary>
        public ReactivePropertySlim<int> RpMarumeRoundPosition { get; set; } = new ReactivePropertySlim<int>(0);
        public ReactivePropertySlim<HasuuMarumeType> RpMarumeRoundType { get; set; } = new ReactivePropertySlim<HasuuMarumeType>(HasuuMarumeType.NONE);

        // 部材
        public Dictionary<ConstructionPackageRoundingType, RoundingItem> Items { get; private set; } = new Dictionary<ConstructionPackageRoundingType, RoundingItem>();

        /// <summary>
        /// 積み上げ用丸め面
        /// </summary>
        public ReactiveCommand<ConstructionPackageRoundingType> RcRoundingButton { get; } = new ReactiveCommand<ConstructionPackageRoundingType>();

        /// <summary>
        /// Names the cost item the panel edits. It starts at P and changes only in SetViewValues.
        /// Handlers read it at the moment a change fires, so an edit always lands on the item shown
        /// at that moment.
        /// </summary>
        private ReactivePropertySlim<ConstructionPackageRoundingType> RpSelectItemType { get; set; } = new ReactivePropertySlim<ConstructionPackageRoundingType>(ConstructionPackageRoundingType.P);
        /// <summary>
        /// Runs after every do and undo action so the owner can refresh whatever depends on the
        /// rounding. Its default is a no-op, so a panel without an owner still works. Dispose sets
        /// it to null, and every action calls it through ?.Invoke for that reason.
        /// </summary>
        public Action UpdateLowerAndUpper { get; set; } = () => { };

        public ConstructionPackageRoundingPropertyViewModel()
        {
            // In the designer no construction is loaded, so nothing is built. Items stays empty,
            // RoundSettings stays null and no handler is ever attached.
            if (!DesignerProperties.GetIsInDesignMode(new System.Windows.DependencyObject()))
            {
                // Reads the stack selected at construction time. RoundSettings is fixed here, so
                // the panel stays on that stack even if the selection changes later.
                var stackEntity = App.RpConstructionManager.Value.Construction.StackNodes.GetStack(App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value);

                var stackType = stackEntity.StackType.Value;
                // Only the three package stack types carry round settings. ConstructionPackage and
                // OriginalConstructionPackage share one entity class, so they share a case.
                switch (stackType)
                {
                    case StackType.ConstructionPackage:
                    case StackType.OriginalConstructionPackage:
                        RoundSettings = (stackEntity as ConstructionPackageStackEntity).RoundSettings;
                        break;
                    case StackType.SpecialConstructionPackage:
                        RoundSettings = (stackEntity as SpecialConstructionPackageStackEntity).RoundSettings;
                        break;
                    default:
                        // Any other stack type aborts construction, so the panel must only be
                        // created while a package stack is selected.
                        throw new NotSupportedException("想定されていない積上タイプです");
                }

                // Every defined enum value gets an item, so each new rounding type needs a
                // matching setting in every package stack.
                var values = Enum.GetValues(typeof(ConstructionPackageRoundingType)).OfType<ConstructionPackageRoundingType>().ToArray();

                for (int i = 0; i < values.Length; i++)
                {
                    var type = values[i];
                    // Fails here if the stack lacks a setting for the type's key. Items.Add also
                    // throws ArgumentException if the same enum value is returned twice.
                    var item = new RoundingItem(RoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(type)));
                    Items.Add(type, item);
                }

                // The button's parameter is the type to show, and it goes straight to
                // SetViewValues.
                RcRoundingButton.Subscribe(OnRoundingButton);


                // Shows P first. This is also the first call to AddEvents, so handlers are live
                // only from here on and the initial load records no undo entry.
                OnRoundingButton(ConstructionPackageRoundingType.P);
            }
        }

        /// <summary>
        /// 丸め面ボタンイベント
        /// </summary>
        /// <param name="param"></param>
        void OnRoundingButton(ConstructionPackageRoundingType param)
        {
            // Switching items goes through SetViewValues, which detaches the handlers while it
            // loads, so a button click never records an undo entry.
            SetViewValues(param);
        }

        /// <summary>
        /// Runs when the user changes RpIsHasuu. All nine handlers follow the same order: open a
        /// transaction, find the setting for RpSelectItemType, save the old value, register the
        /// action pair with reason None, then close the transaction with reason StackRoundSetting
        /// and a view made of the current document view type and the Stack view.
        /// </summary>
        private void RpIsHasuu_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The returned guid must be passed to ExitTransactionMode below so the same
            // transaction is closed.
            var guid = UndoRedo.StartTransactionMode();

            // Looked up on each change rather than cached, so it always follows the item on
            // screen.
            var target = RoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(RpSelectItemType.Value));

            // 変更前の値を退避
            var beforeIsIndividualRoundSettingValue = target.Clone().IsIndividualRoundSetting.Value;
            var afterIsIndividualRoundSettingValue = RpIsHasuu.Value;
            // Captured now, so a later undo or redo rebuilds this item's string even after the
            // panel has moved to another item.
            var setRoundSettingStringTargetItem = Items[RpSelectItemType.Value];

            // 変更前設定値
            UndoRedo.AddUndo(
               new RecordableAction(
                   () =>
                   {
                       // Writes the value chosen at edit time to the entity, then rebuilds the
                       // summary and notifies the owner. The rebuild must follow the write, or the
                       // summary would still describe the old setting.
                       target.IsIndividualRoundSetting.Value = afterIsIndividualRoundSettingValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               new RecordableAction(
                   () =>
                   {
                       // Writes back the value saved before the change. For example, if the user
                       // ticks the box from false to true, undo sets false and rebuilds the
                       // summary to match.
                       target.IsIndividualRoundSetting.Value = beforeIsIndividualRoundSettingValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               AddUndoStackReasonType.None,
               null
               );

            // Closes the transaction opened above, so the action pair is grouped under the
            // StackRoundSetting reason.
            UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView(
                                App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }
        /// <summary>
        /// Runs when the user toggles yen stop and edits IsYenStop in the same way as
        /// RpIsHasuu_PropertyChanged.
        /// </summary>
        private void RpIsEnableEndome_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var guid = UndoRedo.StartTransactionMode();

            var target = RoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(RpSelectItemType.Value));

            // 変更前の値を退避
            var beforeConstitutionItemRoundSettingIsYenStopValue = target.Clone().ConstitutionItemRoundSetting.IsYenStop.Value;
            var afterIsEnableEndomeValue = RpIsEnableEndome.Value;
            var setRoundSettingStringTargetItem = Items[RpSelectItemType.Value];

            // 変更前設定値
            UndoRedo.AddUndo(
               new RecordableAction(
                   () =>
                   {
                       target.ConstitutionItemRoundSetting.IsYenStop.Value = afterIsEnableEndomeValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               new RecordableAction(
                   () =>
                   {
                       target.ConstitutionItemRoundSetting.IsYenStop.Value = beforeConstitutionItemRoundSettingIsYenStopValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               AddUndoStackReasonType.None,
               null
               );

            UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView(
                                App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        /// <summary>
        /// Runs when the user picks a yen-stop position and edits YenStopLength.
        /// </summary>
        private void RpEndomeRoundPosition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var guid = UndoRedo.StartTransactionMode();

            var target = RoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(RpSelectItemType.Value));

            // 変更前の値を退避
            var beforeConstitutionItemRoundSettingYenStopLengthValue = target.Clone().ConstitutionItemRoundSetting.YenStopLength.Value;
            var afterEndomeRoundPositionValue = RpEndomeRoundPosition.Value;
            var setRoundSettingStringTargetItem = Items[RpSelectItemType.Value];

            // 変更前設定値
            UndoRedo.AddUndo(
               new RecordableAction(
                   () =>
                   {
                       // Converted on write with ToYenStopLengthType and read back with
                       // ToHasuuEndomeType. The two conversions must map each value back to
                       // itself, or a reloaded panel would show a different position from the one
                       // stored.
                       target.ConstitutionItemRoundSetting.YenStopLength.Value = afterEndomeRoundPositionValue.ToYenStopLengthType();
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               new RecordableAction(
                   () =>
                   {
                       // The saved value came straight from the entity, so it is restored without
                       // conversion.
                       target.ConstitutionItemRoundSetting.YenStopLength.Value = beforeConstitutionItemRoundSettingYenStopLengthValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               AddUndoStackReasonType.None,
               null
               );

            UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView(
                                App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        /// <summary>
        /// Runs when the user picks a yen-stop rounding method and edits YenStopMethod.
        /// </summary>
        private void RpEndomeRoundType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var guid = UndoRedo.StartTransactionMode();

            var target = RoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(RpSelectItemType.Value));

            // 変更前の値を退避
            var beforeConstitutionItemRoundSettingYenStopMethodValue = target.Clone().ConstitutionItemRoundSetting.YenStopMethod.Value;
            var afterEndomeRoundTypeValue = RpEndomeRoundType.Value;
            var setRoundSettingStringTargetItem = Items[RpSelectItemType.Value];

            // 変更前設定値
            UndoRedo.AddUndo(
               new RecordableAction(
                   () =>
                   {
                       // The counterpart of ToHasuuMarumeType in SetViewValues, and that round
                       // trip must also preserve every value.
                       target.ConstitutionItemRoundSetting.YenStopMethod.Value = afterEndomeRoundTypeValue.ToRoundMethodType();
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               new RecordableAction(
                   () =>
                   {
                       target.ConstitutionItemRoundSetting.YenStopMethod.Value = beforeConstitutionItemRoundSettingYenStopMethodValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               AddUndoStackReasonType.None,
               null
               );

            UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView(
                                App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }


        /// <summary>
        /// Runs when the user toggles significant digits and edits IsSignificantDigits.
        /// </summary>
        private void RpIsEnableYuukouketa_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var guid = UndoRedo.StartTransactionMode();

            var target = RoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(RpSelectItemType.Value));

            // 変更前の値を退避
            var beforeConstitutionItemRoundSettingIsSignificantDigitsValue = target.Clone().ConstitutionItemRoundSetting.IsSignificantDigits.Value;
            var afterIsEnableYuukouketaValue = RpIsEnableYuukouketa.Value;
            var setRoundSettingStringTargetItem = Items[RpSelectItemType.Value];

            // 変更前設定値
            UndoRedo.AddUndo(
               new RecordableAction(
                   () =>
                   {
                       target.ConstitutionItemRoundSetting.IsSignificantDigits.Value = afterIsEnableYuukouketaValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               new RecordableAction(
                   () =>
                   {
                       target.ConstitutionItemRoundSetting.IsSignificantDigits.Value = beforeConstitutionItemRoundSettingIsSignificantDigitsValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               AddUndoStackReasonType.None,
               null
               );

            UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView(
                                App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        /// <summary>
        /// Runs when the user changes the significant-digit count and edits
        /// SignificantDigitsLength.
        /// </summary>
        private void RpYuukouketaRoundPosition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var guid = UndoRedo.StartTransactionMode();

            var target = RoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(RpSelectItemType.Value));

            // 変更前の値を退避
            var beforeConstitutionItemRoundSettingSignificantDigitsLengthValue = target.Clone().ConstitutionItemRoundSetting.SignificantDigitsLength.Value;
            var afterYuukouketaRoundPositionValue = RpYuukouketaRoundPosition.Value;
            var setRoundSettingStringTargetItem = Items[RpSelectItemType.Value];

            // 変更前設定値
            UndoRedo.AddUndo(
               new RecordableAction(
                   () =>
                   {
                       // No range check is applied here, so any int the panel holds, including
                       // zero or a negative number, is stored as is.
                       target.ConstitutionItemRoundSetting.SignificantDigitsLength.Value = afterYuukouketaRoundPositionValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               new RecordableAction(
                   () =>
                   {
                       target.ConstitutionItemRoundSetting.SignificantDigitsLength.Value = beforeConstitutionItemRoundSettingSignificantDigitsLengthValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               AddUndoStackReasonType.None,
               null
               );

            UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView(
                                App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        /// <summary>
        /// Runs when the user picks a significant-digit method and edits SignificantDigitsMethod.
        /// </summary>
        private void RpYuukouketaRoundType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var guid = UndoRedo.StartTransactionMode();

            var target = RoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(RpSelectItemType.Value));

            // 変更前の値を退避
            var beforeConstitutionItemRoundSettingSignificantDigitsMethodValue = target.Clone().ConstitutionItemRoundSetting.SignificantDigitsMethod.Value;
            var afterYuukouketaRoundTypeValue = RpYuukouketaRoundType.Value;
            var setRoundSettingStringTargetItem = Items[RpSelectItemType.Value];

            // 変更前設定値
            UndoRedo.AddUndo(
               new RecordableAction(
                   () =>
                   {
                       target.ConstitutionItemRoundSetting.SignificantDigitsMethod.Value = afterYuukouketaRoundTypeValue.ToRoundMethodType();
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               new RecordableAction(
                   () =>
                   {
                       target.ConstitutionItemRoundSetting.SignificantDigitsMethod.Value = beforeConstitutionItemRoundSettingSignificantDigitsMethodValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               AddUndoStackReasonType.None,
               null
               );

            UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView(
                                App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }


        /// <summary>
        /// Runs when the user changes the plain-rounding position and edits RoundLength.
        /// </summary>
        private void RpMarumeRoundPosition_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var guid = UndoRedo.StartTransactionMode();

            var target = RoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(RpSelectItemType.Value));

            // 変更前の値を退避
            var beforeConstitutionItemRoundSettingRoundLengthValue = target.Clone().ConstitutionItemRoundSetting.RoundLength.Value;
            var afterMarumeRoundPositionValue = RpMarumeRoundPosition.Value;
            var setRoundSettingStringTargetItem = Items[RpSelectItemType.Value];

            // 変更前設定値
            UndoRedo.AddUndo(
               new RecordableAction(
                   () =>
                   {
                       // Stored unchecked, like the significant-digit count.
                       target.ConstitutionItemRoundSetting.RoundLength.Value = afterMarumeRoundPositionValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               new RecordableAction(
                   () =>
                   {
                       target.ConstitutionItemRoundSetting.RoundLength.Value = beforeConstitutionItemRoundSettingRoundLengthValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               AddUndoStackReasonType.None,
               null
               );

            UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView(
                                App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        /// <summary>
        /// Runs when the user picks a plain-rounding method and edits RoundMethod.
        /// </summary>
        private void RpMarumeRoundType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var guid = UndoRedo.StartTransactionMode();

            var target = RoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(RpSelectItemType.Value));

            // 変更前の値を退避
            var beforeConstitutionItemRoundSettingRoundMethodValue = target.Clone().ConstitutionItemRoundSetting.RoundMethod.Value;
            var afterMarumeRoundTypeValue = RpMarumeRoundType.Value;
            var setRoundSettingStringTargetItem = Items[RpSelectItemType.Value];

            // 変更前設定値
            UndoRedo.AddUndo(
               new RecordableAction(
                   () =>
                   {
                       target.ConstitutionItemRoundSetting.RoundMethod.Value = afterMarumeRoundTypeValue.ToRoundMethodType();
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               new RecordableAction(
                   () =>
                   {
                       target.ConstitutionItemRoundSetting.RoundMethod.Value = beforeConstitutionItemRoundSettingRoundMethodValue;
                       setRoundSettingStringTargetItem.SetRoundSettingString();
                       UpdateLowerAndUpper?.Invoke();
                   }),
               AddUndoStackReasonType.None,
               null
               );

            UndoRedo.ExitTransactionMode(guid, AddUndoStackReasonType.StackRoundSetting, new UndoRedoStackView(
                                App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack));
        }

        /// <summary>
        /// Re-reads the entities after they have changed outside this panel's handlers. It rebuilds
        /// every item's summary and reloads the current item into the Rp properties; the handlers
        /// are detached during the reload, so it records nothing.
        /// </summary>
        public void Refresh()
        {
            // Every item is rebuilt, not only the selected one, because the outside change may
            // have touched any setting.
            foreach (var item in Items)
            {
                item.Value.SetRoundSettingString();
            }
            // Keeps the current selection rather than returning to P.
            SetViewValues(RpSelectItemType.Value);
        }

        /// <summary>
        /// Loads one cost item into the panel. Handlers are detached for the whole load and
        /// attached again at the end.
        /// </summary>
        private void SetViewValues(ConstructionPackageRoundingType constitutionItem)
        {
            // Must come first. ReactivePropertySlim raises PropertyChanged whenever a value
            // differs from the one shown before, so each assignment below would otherwise record
            // an undo entry the user never made.
            RemoveEvents();

            // Throws InvalidOperationException when no setting has this type's key.
            var item = RoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(constitutionItem));

            // Set before the handlers are reattached, so the next user edit targets this item.
            RpSelectItemType.Value = constitutionItem;
            RpSelectedItemName.Value = constitutionItem.GetDisplayName();

            RpIsHasuu.Value = item.IsIndividualRoundSetting.Value;

            // 丸め面＞円止め
            RpIsEnableEndome.Value = item.ConstitutionItemRoundSetting.IsYenStop.Value;
            // Entity values are converted to the panel's enums. The handlers apply the opposite
            // conversions on write.
            RpEndomeRoundPosition.Value = item.ConstitutionItemRoundSetting.YenStopLength.Value.ToHasuuEndomeType();
            RpEndomeRoundType.Value = item.ConstitutionItemRoundSetting.YenStopMethod.Value.ToHasuuMarumeType();

            // 丸め面＞有効桁
            RpIsEnableYuukouketa.Value = item.ConstitutionItemRoundSetting.IsSignificantDigits.Value;
            // The two int fields are copied without conversion.
            RpYuukouketaRoundPosition.Value = item.ConstitutionItemRoundSetting.SignificantDigitsLength.Value;
            RpYuukouketaRoundType.Value = item.ConstitutionItemRoundSetting.SignificantDigitsMethod.Value.ToHasuuMarumeType();

            // 丸め面＞丸め
            RpMarumeRoundPosition.Value = item.ConstitutionItemRoundSetting.RoundLength.Value;
            RpMarumeRoundType.Value = item.ConstitutionItemRoundSetting.RoundMethod.Value.ToHasuuMarumeType();

            // セレクト状態を設定
            foreach (var keyValue in Items)
            {
                // Compared by key rather than by enum value. With unique keys exactly one flag
                // ends true; choosing P, for example, clears the flag on every other item.
                keyValue.Value.RpIsSelected.Value = ConstructionPackageRoundingKeyAttributeCommon.GetKey(keyValue.Key) == ConstructionPackageRoundingKeyAttributeCommon.GetKey(constitutionItem);
            }
            // Reattached only after every property holds the new item's values.
            AddEvents();
        }


        /// <summary>
        /// Called only right after RemoveEvents, so each handler is attached at most once. A second
        /// call without a removal would make one change record two undo entries.
        /// </summary>
        private void AddEvents()
        {
            RpIsHasuu.PropertyChanged += RpIsHasuu_PropertyChanged;
            RpIsEnableEndome.PropertyChanged += RpIsEnableEndome_PropertyChanged;
            RpEndomeRoundPosition.PropertyChanged += RpEndomeRoundPosition_PropertyChanged;
            RpEndomeRoundType.PropertyChanged += RpEndomeRoundType_PropertyChanged;
            RpIsEnableYuukouketa.PropertyChanged += RpIsEnableYuukouketa_PropertyChanged;
            RpYuukouketaRoundPosition.PropertyChanged += RpYuukouketaRoundPosition_PropertyChanged;
            RpYuukouketaRoundType.PropertyChanged += RpYuukouketaRoundType_PropertyChanged;
            RpMarumeRoundPosition.PropertyChanged += RpMarumeRoundPosition_PropertyChanged;
            RpMarumeRoundType.PropertyChanged += RpMarumeRoundType_PropertyChanged;
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so this can run before the first
        /// AddEvents and again in Dispose without error.
        /// </summary>
        private void RemoveEvents()
        {
            RpIsHasuu.PropertyChanged -= RpIsHasuu_PropertyChanged;
            RpIsEnableEndome.PropertyChanged -= RpIsEnableEndome_PropertyChanged;
            RpEndomeRoundPosition.PropertyChanged -= RpEndomeRoundPosition_PropertyChanged;
            RpEndomeRoundType.PropertyChanged -= RpEndomeRoundType_PropertyChanged;
            RpIsEnableYuukouketa.PropertyChanged -= RpIsEnableYuukouketa_PropertyChanged;
            RpYuukouketaRoundPosition.PropertyChanged -= RpYuukouketaRoundPosition_PropertyChanged;
            RpYuukouketaRoundType.PropertyChanged -= RpYuukouketaRoundType_PropertyChanged;
            RpMarumeRoundPosition.PropertyChanged -= RpMarumeRoundPosition_PropertyChanged;
            RpMarumeRoundType.PropertyChanged -= RpMarumeRoundType_PropertyChanged;
        }

        /// <summary>
        /// Declared with new, so it hides the base Dispose and does not call it. Because the class
        /// lists IDisposable itself, a call through IDisposable reaches this method. A call through
        /// a PropertyPanelViewModelBase reference runs the base Dispose instead.
        /// </summary>
        public new void Dispose()
        {
            // Detached first, so no change can record an undo entry while the items are torn down.
            RemoveEvents();
            foreach (var item in Items)
            {
                item.Value.Dispose();
            }

            Items.Clear();
            // Action pairs already registered still hold this instance and read this field only
            // when they run. Their ?.Invoke makes an undo after disposal skip the notification
            // instead of throwing.
            UpdateLowerAndUpper = null;
        }

    }
}
