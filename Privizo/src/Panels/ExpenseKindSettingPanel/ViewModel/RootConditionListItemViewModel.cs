/*
 * Holds the state of one top-level condition entry: the conditions picked under it, its visible
 * and enabled flags, an error flag and the display values bound to the screen. Update derives both
 * the error flag and the display text from SelectedConditions, so those outputs change only when
 * Update runs. UnselectConditions clears every picked condition and marks the shared gross
 * calculation manager as uncalculated, but it leaves RpHasError and RpDisplayValues as they were
 * until Update is called again. Dispose releases everything gathered in Disposable.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Prism.Mvvm;

using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Managers;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using Privizo.Types;

namespace Privizo.Panels.ExpenseKindSettingPanel.ViewModel
{
    public sealed class RootConditionListItemViewModel : BindableBase, IDisposable
    {
        /// <summary>
        /// Collects the subscriptions tied to this item; Dispose disposes it through a
        /// null-conditional call, so an unset collection is skipped.
        /// </summary>
        public System.Reactive.Disposables.CompositeDisposable Disposable { get; }

        public ExpenseKindConditionGrossCalculationManager ConditionGrossCalculationManager { get; }
        public ExpenseKindConditionExtensionEntity Condition { get; }

        public string ConditionCode { get; }
        public long Node { get; }
        public string ConditionItemCode { get; }
        public string ConditionTitle { get; }
        public string ConditionTitleAlias { get; }

        public ReactiveProperty<string> RpConditionSelectionFactor { get; }
        public long DisplayOrder { get; }
        public int Level { get; }
        public bool HasChild { get; }

        #region ReactiveProperty

        public ReactiveProperty<bool> RpHasError { get; }
        public ReactiveProperty<bool> RpIsVisible { get; }
        public ReactiveProperty<bool> RpIsEnabled { get; }

        public ReactiveProperty<IEnumerable<DisplayValueEntity>> RpDisplayValues { get; }

        #endregion ReactiveProperty

        #region Selection Methods

        /// <summary>
        /// Order matters: both SetHasError and SetDisplayValues treat the last item as the end of
        /// the selected chain.
        /// </summary>
        public ObservableCollection<ExpenseKindConditionExtensionEntity> SelectedConditions { get; }

        #endregion Selection Methods

        #region Constructor

        /// <summary>
        /// A root condition: its visible and enabled flags follow the condition's elements, and the
        /// error flag and display values wait for Update.
        /// </summary>
        public RootConditionListItemViewModel(ExpenseKindConditionGrossCalculationManager manager, ExpenseKindConditionExtensionEntity condition)
            : this(condition.ConditionTitle, condition.ConditionTitleAlias)
        {
            ConditionGrossCalculationManager = manager;
            Condition = condition;
            ConditionCode = condition.ConditionCode;
            Node = condition.Node;
            ConditionItemCode = condition.ConditionItemCode;
            DisplayOrder = condition.DisplayOrder;
            HasChild = condition.HasChild;
            RpIsVisible = condition.IsVisible.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(Disposable);
            RpIsEnabled = condition.IsEnabled.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(Disposable);
        }

        /// <summary>
        /// An entry shown by its names alone (the current accomplish of the site closing correction).
        /// </summary>
        public RootConditionListItemViewModel(string title, string alias)
        {
            Disposable = new System.Reactive.Disposables.CompositeDisposable();
            ConditionTitle = title;
            ConditionTitleAlias = alias;
            SelectedConditions = new ObservableCollection<ExpenseKindConditionExtensionEntity>();
            RpConditionSelectionFactor = new ReactiveProperty<string>(string.Empty).AddTo(Disposable);
            RpHasError = new ReactiveProperty<bool>().AddTo(Disposable);
            RpIsVisible = new ReactiveProperty<bool>(true).AddTo(Disposable);
            RpIsEnabled = new ReactiveProperty<bool>(true).AddTo(Disposable);
            RpDisplayValues = new ReactiveProperty<IEnumerable<DisplayValueEntity>>().AddTo(Disposable);
        }

        #endregion Constructor

        #region Update

        /// <summary>
        /// Neither step reads the other's output; both read SelectedConditions and the condition
        /// flags at the time of the call.
        /// </summary>
        internal void Update()
        {
            // error状態を再設定
            SetHasError();

            // 表示値を再設定
            SetDisplayValues();
        }

        /// <summary>
        /// Walks a ToArray snapshot because removing items from an ObservableCollection while
        /// enumerating it directly throws InvalidOperationException.
        /// </summary>
        internal void UnselectConditions()
        {
            foreach (var condition in SelectedConditions.ToArray())
            {
                condition.IsSelected.Value = false;
                condition.InputValueErrorMassage = string.Empty;
                SelectedConditions.Remove(condition);
            }
            // Runs even when nothing was selected, so the manager is always marked uncalculated
            // after this call.
            ConditionGrossCalculationManager.SetUncalculated();
        }

        /// <summary>
        /// Checks run in order and the first match sets the error: hidden or disabled, then nothing
        /// picked, then any picked condition in error, then a last pick that still has children.
        /// Example: visible, enabled, two picks, neither in error, the last has HasChild true, so
        /// RpHasError becomes true.
        /// </summary>
        private void SetHasError()
        {
            // Visible, IsEnabledがfalseだとError
            if (!RpIsVisible.Value || !RpIsEnabled.Value)
            {
                RpHasError.Value = true;
                return;
            }

            // 何も選択されていない状態だとError
            if (SelectedConditions.Count == 0)
            {
                RpHasError.Value = true;
                return;
            }

            // 自身のまたはchildrenのerror有りならばError
            if (SelectedConditions.Any(x => x.HasError))
            {
                RpHasError.Value = true;
                return;
            }

            // 終端のchildが子を持つ場合
            if (SelectedConditions.Last().HasChild)
            {
                RpHasError.Value = true;
                return;
            }

            // 上記以外はError無し
            RpHasError.Value = false;
        }

        /// <summary>
        /// Builds one DisplayValueEntity per selected condition, in selection order, carrying its
        /// recommend, learning and selection-factor values.
        /// </summary>
        void SetDisplayValues()
        {
            if (SelectedConditions.Count == 0)
            {
                // An empty selection gives null display values, not an empty sequence, and an
                // empty factor label.
                RpDisplayValues.Value = null;
                RpConditionSelectionFactor.Value = string.Empty;
                return;
            }

            var displayValues = new List<DisplayValueEntity>();

            foreach (var condition in SelectedConditions)
            {
                var recomend = condition.Recommend.Value;
                var isAppliedLearning = condition.IsAppliedLearning.Value;
                var conditionSelectionFactor = condition.ConditionSelectionFactor.Value;

                // Falls back to ConditionTitle when the alias is null or empty.
                var conditionTitleAlias = string.IsNullOrEmpty(condition.ConditionTitleAlias) ? condition.ConditionTitle : condition.ConditionTitleAlias;
                // Input-type conditions show the typed value. With a "{0}" placeholder in the
                // text, the value is spliced in place of the placeholder. Without one, the text
                // and the value are joined by Environment.NewLine.
                if (condition.InputType.Type == ExpenseKindConditionInputType.Types.Input)
                {
                    // Input Condition has input value.
                    if (!string.IsNullOrEmpty(conditionTitleAlias) && conditionTitleAlias.Contains("{0}"))
                    {
                        // Include place holder.
                        // Replace place holder value with condition input value.
                        string displayData = conditionTitleAlias;
                        // Replace swaps every "{0}" and pads the value with spaces. Example: "Over
                        // {0} yen" with value 5000 becomes "Over  5000  yen".
                        displayData = displayData.Replace("{0}", " " + condition.ConditionItemValue.Value + " ");
                        displayValues.Add(new DisplayValueEntity(recomend, isAppliedLearning, displayData, conditionSelectionFactor));
                    }
                    else
                    {
                        // Not include place holder.
                        // Add input value after condition title.
                        string displayData = conditionTitleAlias + Environment.NewLine + condition.ConditionItemValue.Value;
                        displayValues.Add(new DisplayValueEntity(recomend, isAppliedLearning, displayData, conditionSelectionFactor));
                    }
                }
                else
                {
                    // Selecrion Condition is not input value.
                    displayValues.Add(new DisplayValueEntity(recomend, isAppliedLearning, conditionTitleAlias, conditionSelectionFactor));
                }
            }

            RpDisplayValues.Value = displayValues.ToArray();
            // The factor label comes from the last selected condition only.
            RpConditionSelectionFactor.Value = displayValues.Any() ? displayValues.Last().ConditionSelectionFactor.GetDisplayName() : string.Empty;
        }

        #endregion Update

        #region Dispose

        public void Dispose()
        {
            Disposable?.Dispose();
        }
        #endregion Dispose

        #region HelpMethods

        public override string ToString()
        {
            // Example output: "(A01-3)Title Error=False".
            return $"({ConditionCode}-{Node}){ConditionTitle} Error={RpHasError.Value}";
        }

        #endregion HelpMethods
    }
}
