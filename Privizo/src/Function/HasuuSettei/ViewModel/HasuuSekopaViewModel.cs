/*
 * Edits the rounding settings of each construction package category on a cloned copy of the
 * construction's package round settings, and writes them back only when asked. SetValues builds
 * one display item per category from the clone and then shows category P. Eight bound reactive
 * properties, grouped into Reference, hold the shown category's values, and any change to them is
 * written straight back into that category's clone entry. IsChanged compares the items with the
 * live settings. ReflectRoundSetting copies the clone into the live settings and into every stack
 * entry not set individually, recording each write as an undoable step.
 */
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core.Entities.RoundSetting;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.UndoRedo;
using static Privizo.Core.UndoRedo.UndoRedoHistoryAction;
using Privizo.Function.HasuuSettei.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Privizo.Types;

namespace Privizo.Function.HasuuSettei.ViewModel
{
    internal class HasuuSekopaViewModel : HasuuSetteiChildViewModelBase
    {

        #region property

        public ReactiveProperty<string> RpSelectedItemName { get; } = new ReactiveProperty<string>();

        public ReactiveProperty<bool> RpIsEnableEndome { get; } = new ReactiveProperty<bool>();
        public ReactiveProperty<HasuuEndomeType> RpEndomeRoundPosition { get; } = new ReactiveProperty<HasuuEndomeType>();
        public ReactiveProperty<HasuuMarumeType> RpEndomeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        public ReactiveProperty<bool> RpIsEnableYuukouketa { get; } = new ReactiveProperty<bool>();
        public ReactiveProperty<int> RpYuukouketaRoundPosition { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<HasuuMarumeType> RpYuukouketaRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        public ReactiveProperty<int> RpMarumeRoundPosition { get; } = new ReactiveProperty<int>();
        public ReactiveProperty<HasuuMarumeType> RpMarumeRoundType { get; } = new ReactiveProperty<HasuuMarumeType>();

        /// <summary>
        /// Working copy taken in the constructor. All edits from the view land here, while the live
        /// settings are read only by IsChanged and written only by ReflectRoundSetting.
        /// </summary>
        private IEnumerable<ConstructionPackageRoundSettingEntity> ConstructionPackageRoundSettings { get; }

        /// <summary>
        /// One item per ConstructionPackageRoundingType value, filled by SetValues. Dictionary.Add
        /// throws on a duplicate key, so SetValues must run only once per instance.
        /// </summary>
        public Dictionary<ConstructionPackageRoundingType, ConstructionPackageRoundingItem> Items { get; private set; }
            = new Dictionary<ConstructionPackageRoundingType, ConstructionPackageRoundingItem>();

        /// <summary>
        /// Category whose values the eight properties currently show. Rounding_PropertyChanged
        /// writes into the clone entry for this category, so it must change only while the handlers
        /// are detached.
        /// </summary>
        private ReactiveProperty<ConstructionPackageRoundingType> RpSelectItemType { get; }
            = new ReactiveProperty<ConstructionPackageRoundingType>(ConstructionPackageRoundingType.P);

        /// <summary>
        /// The command parameter is the category to show, so one button per category can share this
        /// command.
        /// </summary>
        public ReactiveCommand<ConstructionPackageRoundingType> RcRoundingButton { get; } = new ReactiveCommand<ConstructionPackageRoundingType>();
        #endregion

        public HasuuSekopaViewModel(HasuuBunruiNode node) : base(node)
        {
            // Clone is taken before Reference and SetValues, because SetValues reads from it to
            // build the items and the first view.
            ConstructionPackageRoundSettings = App.RpConstructionManager.Value.Construction.RoundSetting.ConstructionPackages.Clone();

            // Groups the eight properties in the order Endome, Yuukouketa, Marume. SetViewValues
            // uses this group to load a setting into all of them at once.
            this.Reference = new ReferencePriceGroup(
                RpIsEnableEndome, RpEndomeRoundPosition, RpEndomeRoundType,
                RpIsEnableYuukouketa, RpYuukouketaRoundPosition, RpYuukouketaRoundType,
                RpMarumeRoundPosition, RpMarumeRoundType
            );

            RcRoundingButton.Subscribe(OnRoundingButton);
            // Must follow the Reference assignment, because SetValues ends in SetViewValues, which
            // calls Reference.SetValues.
            SetValues();
        }

        protected override void SetValues()
        {
            var types = Enum.GetValues(typeof(ConstructionPackageRoundingType)).OfType<ConstructionPackageRoundingType>().ToArray();
            foreach (var type in types)
            {
                // Items are matched to clone entries by key. First throws if any enum value has no
                // entry with its key in the clone.
                Items.Add(type, new ConstructionPackageRoundingItem(ConstructionPackageRoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(type))));
            }
            // Shows category P and attaches the change handlers for the first time.
            OnRoundingButton(ConstructionPackageRoundingType.P);
        }

        /// <summary>全体の処理</summary>
        public override void ReflectRoundSetting()
        {
            {
                var targets = App.RpConstructionManager.Value.Construction.RoundSetting.ConstructionPackages;
                foreach (var roundSetting in ConstructionPackageRoundSettings)
                {
                    // Entries are paired by key rather than by position. The snapshot is taken
                    // before the redo action is ever run, so undo restores the live values as they
                    // were when reflecting began.
                    var target = targets.First(x => x.ConstitutionItemKey.Value == roundSetting.ConstitutionItemKey.Value);
                    var beforeValue = target.Clone();
                    // The redo action reads the clone entry when it runs, so it uses whatever
                    // values that entry holds at that moment. The undo action uses the fixed
                    // snapshot.
                    UndoRedo.AddUndo(
                        () =>
                        {
                            target.ConstitutionItemRoundSetting.SetValues(
                                   roundSetting.ConstitutionItemRoundSetting.IsYenStop.Value,
                                   roundSetting.ConstitutionItemRoundSetting.YenStopLength.Value,
                                   roundSetting.ConstitutionItemRoundSetting.YenStopMethod.Value,
                                   roundSetting.ConstitutionItemRoundSetting.IsSignificantDigits.Value,
                                   roundSetting.ConstitutionItemRoundSetting.SignificantDigitsLength.Value,
                                   roundSetting.ConstitutionItemRoundSetting.SignificantDigitsMethod.Value,
                                   roundSetting.ConstitutionItemRoundSetting.RoundLength.Value,
                                   roundSetting.ConstitutionItemRoundSetting.RoundMethod.Value
                               );
                        },
                        () =>
                        {
                            target.ConstitutionItemRoundSetting.SetValues(
                                   beforeValue.ConstitutionItemRoundSetting.IsYenStop.Value,
                                   beforeValue.ConstitutionItemRoundSetting.YenStopLength.Value,
                                   beforeValue.ConstitutionItemRoundSetting.YenStopMethod.Value,
                                   beforeValue.ConstitutionItemRoundSetting.IsSignificantDigits.Value,
                                   beforeValue.ConstitutionItemRoundSetting.SignificantDigitsLength.Value,
                                   beforeValue.ConstitutionItemRoundSetting.SignificantDigitsMethod.Value,
                                   beforeValue.ConstitutionItemRoundSetting.RoundLength.Value,
                                   beforeValue.ConstitutionItemRoundSetting.RoundMethod.Value
                               );
                        }
                    );
                }

                // The predicate returns true for every stack, so the lambda is applied to each
                // stack that ReflectValues hands over.
                ReflectValues<IConstructionPackageStackCore>(
                    s => true,
                    stack =>
                    {
                        var targetRoundSettings = stack.RoundSettings;

                        foreach (var roundSetting in ConstructionPackageRoundSettings)
                        {
                            // First throws if a stack lacks an entry with a key present in the
                            // clone.
                            var stackRoundSetting = targetRoundSettings.First(x => x.ConstitutionItemKey.Value == roundSetting.ConstitutionItemKey.Value);

                            // Entries flagged as individually set keep their own values. They get
                            // no undo step either.
                            if (stackRoundSetting.IsIndividualRoundSetting.Value == false)
                            {
                                // Snapshot per stack entry, taken here so that undo restores that
                                // entry's own earlier values rather than the construction-level
                                // ones.
                                var beforeValue = stackRoundSetting.Clone();

                                UndoRedo.AddUndo(
                                    () =>
                                    {
                                        stackRoundSetting.ConstitutionItemRoundSetting.SetValues(
                                            roundSetting.ConstitutionItemRoundSetting.IsYenStop.Value,
                                            roundSetting.ConstitutionItemRoundSetting.YenStopLength.Value,
                                            roundSetting.ConstitutionItemRoundSetting.YenStopMethod.Value,
                                            roundSetting.ConstitutionItemRoundSetting.IsSignificantDigits.Value,
                                            roundSetting.ConstitutionItemRoundSetting.SignificantDigitsLength.Value,
                                            roundSetting.ConstitutionItemRoundSetting.SignificantDigitsMethod.Value,
                                            roundSetting.ConstitutionItemRoundSetting.RoundLength.Value,
                                            roundSetting.ConstitutionItemRoundSetting.RoundMethod.Value
                                        );
                                    },
                                    () =>
                                    {
                                        stackRoundSetting.ConstitutionItemRoundSetting.SetValues(
                                             beforeValue.ConstitutionItemRoundSetting.IsYenStop.Value,
                                             beforeValue.ConstitutionItemRoundSetting.YenStopLength.Value,
                                             beforeValue.ConstitutionItemRoundSetting.YenStopMethod.Value,
                                             beforeValue.ConstitutionItemRoundSetting.IsSignificantDigits.Value,
                                             beforeValue.ConstitutionItemRoundSetting.SignificantDigitsLength.Value,
                                             beforeValue.ConstitutionItemRoundSetting.SignificantDigitsMethod.Value,
                                             beforeValue.ConstitutionItemRoundSetting.RoundLength.Value,
                                             beforeValue.ConstitutionItemRoundSetting.RoundMethod.Value
                                         );
                                    }
                                );
                            }
                        }
                    }
                );
            }
        }

        public override bool IsChanged()
        {
            var targets = App.RpConstructionManager.Value.Construction.RoundSetting.ConstructionPackages;
            // Returns true as soon as one item differs from the live entry with the same key. With
            // all items unchanged, or with no items at all, it returns false.
            return Items.Any(x => x.Value.IsChanged(targets.First(y => y.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(x.Key))));
        }

        private void OnRoundingButton(ConstructionPackageRoundingType param)
        {
            SetViewValues(param);
        }

        /// <summary>
        /// Runs for a change to any of the eight properties. It rewrites all eight fields of the
        /// selected category's clone entry each time, so every property must already hold that
        /// category's values.
        /// </summary>
        private void Rounding_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var targetRoundSetting = ConstructionPackageRoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(RpSelectItemType.Value)).ConstitutionItemRoundSetting;

            targetRoundSetting.IsYenStop.Value = RpIsEnableEndome.Value;
            // Position and method values are converted from the view enums to the setting types.
            // The two length values taken from integer properties are copied unchanged.
            targetRoundSetting.YenStopLength.Value = RpEndomeRoundPosition.Value.ToYenStopLengthType();
            targetRoundSetting.YenStopMethod.Value = RpEndomeRoundType.Value.ToRoundMethodType();

            targetRoundSetting.IsSignificantDigits.Value = RpIsEnableYuukouketa.Value;
            targetRoundSetting.SignificantDigitsLength.Value = RpYuukouketaRoundPosition.Value;
            targetRoundSetting.SignificantDigitsMethod.Value = RpYuukouketaRoundType.Value.ToRoundMethodType();

            targetRoundSetting.RoundLength.Value = RpMarumeRoundPosition.Value;
            targetRoundSetting.RoundMethod.Value = RpMarumeRoundType.Value.ToRoundMethodType();

            // Refreshes the selected item's summary text so the list shows the edit at once.
            Items[RpSelectItemType.Value].SetRoundSettingString();
        }

        private void SetViewValues(ConstructionPackageRoundingType constitutionItem)
        {
            // Handlers are detached first. Otherwise RpSelectItemType would already point at the
            // new category while Reference.SetValues loads the properties one by one, and the
            // first property set would write the old category's remaining seven values into the
            // new category's entry.
            RemoveEvents();

            var targetRoundSetting = ConstructionPackageRoundSettings.First(x => x.ConstitutionItemKey.Value == ConstructionPackageRoundingKeyAttributeCommon.GetKey(constitutionItem));

            // Set before the handlers are reattached, so later edits go to this category's entry.
            RpSelectItemType.Value = constitutionItem;

            RpSelectedItemName.Value = constitutionItem.GetDisplayName();

            Reference.SetValues(targetRoundSetting.ConstitutionItemRoundSetting);

            foreach (var kvp in Items)
            {
                // Selection is decided by comparing keys, so every item whose key equals the
                // chosen category's key is marked selected and all others are cleared.
                kvp.Value.RpIsSelected.Value = ConstructionPackageRoundingKeyAttributeCommon.GetKey(kvp.Key) == ConstructionPackageRoundingKeyAttributeCommon.GetKey(constitutionItem);
            }
            // Reattached only after all eight properties and the selection hold the new category's
            // values.
            AddEvents();
        }

        /// <summary>
        /// Adding twice would make each change run the handler twice. SetViewValues always calls
        /// RemoveEvents first, which keeps at most one subscription per property.
        /// </summary>
        private void AddEvents()
        {
            RpIsEnableEndome.PropertyChanged += Rounding_PropertyChanged;
            RpEndomeRoundPosition.PropertyChanged += Rounding_PropertyChanged;
            RpEndomeRoundType.PropertyChanged += Rounding_PropertyChanged;
            RpIsEnableYuukouketa.PropertyChanged += Rounding_PropertyChanged;
            RpYuukouketaRoundPosition.PropertyChanged += Rounding_PropertyChanged;
            RpYuukouketaRoundType.PropertyChanged += Rounding_PropertyChanged;
            RpMarumeRoundPosition.PropertyChanged += Rounding_PropertyChanged;
            RpMarumeRoundType.PropertyChanged += Rounding_PropertyChanged;
        }

        /// <summary>
        /// Removing a handler that is not attached does nothing, so this is also safe to call
        /// before the first AddEvents.
        /// </summary>
        private void RemoveEvents()
        {
            RpIsEnableEndome.PropertyChanged -= Rounding_PropertyChanged;
            RpEndomeRoundPosition.PropertyChanged -= Rounding_PropertyChanged;
            RpEndomeRoundType.PropertyChanged -= Rounding_PropertyChanged;
            RpIsEnableYuukouketa.PropertyChanged -= Rounding_PropertyChanged;
            RpYuukouketaRoundPosition.PropertyChanged -= Rounding_PropertyChanged;
            RpYuukouketaRoundType.PropertyChanged -= Rounding_PropertyChanged;
            RpMarumeRoundPosition.PropertyChanged -= Rounding_PropertyChanged;
            RpMarumeRoundType.PropertyChanged -= Rounding_PropertyChanged;
        }




        #region IDisposable Support
        private bool disposedValue = false;

        private ReferencePriceGroup Reference { get; }

        protected override void Dispose(bool disposing)
        {
            // The flag makes the cleanup run once even if Dispose is called repeatedly. The base
            // Dispose is still called on every call.
            if (!disposedValue)
            {
                if (disposing)
                {
                    // Detaching here stops late property changes from writing into the clone after
                    // disposal.
                    RemoveEvents();
                    Items.Clear();
                }

                disposedValue = true;
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
