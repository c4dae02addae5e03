/*
 * Binds one condition entity to the UI and writes the user's choices into the ConditionManager.
 * Selecting the item registers the condition and records its value according to InputType (a plain
 * selection, a typed number or a referenced material), then notifies SelectedItemChangedAction.
 * Deselecting resets the input to its default and unregisters the condition. Editing the number or
 * the reference of a selected item re-runs the whole selection path and then calls
 * MoveToNextConditionByInputAction. The isInitializing path of those update methods records the
 * value without either callback.
 */
using System;
using Reactive.Bindings.Extensions;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Conditions;
using Privizo.Function.DaikaHyouSentaku.Model.Managers.Conditions;
using Privizo.Types;


namespace Privizo.Function.DaikaHyouSentaku.ViewModel.Conditions
{
    /// <summary>
    /// 大価表条件一覧の項目のViewModel.
    /// </summary>
    public class PriceTableConditionListItemViewModel : BindableBase, System.IDisposable
    {
        /// <summary>
        /// disposedValue.
        /// </summary>
        private bool disposedValue = false;

        #region プロパティ

        /// <summary>
        /// 条件管理者.
        /// </summary>
        public ConditionManager ConditionManager { get; }

        /// <summary>
        /// 値.
        /// </summary>
        public PriceTableConditionEntity Value { get; }

        /// <summary>
        /// 深さ.
        /// </summary>
        public int Level { get; }

        /// <summary>
        /// 選択状態.
        /// </summary>
        public ReactiveProperty<bool> RpIsSelected { get; }

        /// <summary>
        /// 推奨表示・非表示.
        /// </summary>
        public ReactiveProperty<bool> RpRecommend { get; }

        /// <summary>
        /// 表示状態.
        /// </summary>
        public ReactiveProperty<bool> RpIsVisible { get; }

        /// <summary>
        /// 有効状態.
        /// </summary>
        public ReactiveProperty<bool> RpIsEnabled { get; }

        /// <summary>
        /// 編集項目表示状態.
        /// </summary>
        /// <remarks>
        /// 条件入力区分が"指定条件選択"の場合はnull。
        /// </remarks>
        public bool? IsEditItemVisible { get; }

        /// <summary>
        /// 条件入力値(テキスト入力用).
        /// </summary>
        public ReactiveProperty<double?> RpTextInputValue { get; }

        /// <summary>
        /// 条件入力値のウォーターマーク(テキスト入力用).
        /// </summary>
        public ReactiveProperty<string> RpWatermarkTextInputValue { get; }

        /// <summary>
        /// 条件入力値(文言選択用).
        /// </summary>
        public ReactiveProperty<Model.Entities.MaterialSelections.SelectedMaterialEntity> RpInputValue { get; }

        /// <summary>
        /// 条件入力値のエラーメッセージ(文言選択用).
        /// </summary>
        public ReactiveProperty<string> RpInputValueErrorMessage { get; }

        /// <summary>
        /// 選択項目変更時アクション.
        /// </summary>
        private Action<PriceTableConditionListItemViewModel> SelectedItemChangedAction { get; set; }

        /// <summary>
        /// 条件の値確定後に次の条件を解除するアクション.
        /// </summary>
        private Action<PriceTableConditionListItemViewModel> MoveToNextConditionByInputAction { get; set; }

        #endregion

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="conditionManager">条件管理者.</param>
        /// <param name="value">条件.</param>
        /// <param name="level">深さ.</param>
        /// <param name="selectedItemChangedAction">選択項目変更時アクション.</param>
        /// <param name="moveToNextConditionByInputAction">条件の値確定後に次の条件を解除するアクション.</param>
        public PriceTableConditionListItemViewModel(
            ConditionManager conditionManager,
            PriceTableConditionEntity value,
            int level,
            Action<PriceTableConditionListItemViewModel> selectedItemChangedAction,
            Action<PriceTableConditionListItemViewModel> moveToNextConditionByInputAction)
        {
            this.ConditionManager = conditionManager;
            this.Value = value;
            this.Level = level;
            this.SelectedItemChangedAction = selectedItemChangedAction;
            this.MoveToNextConditionByInputAction = moveToNextConditionByInputAction;
            this.IsEditItemVisible = value.InputType == ConditionInputType.Selection ? (bool?)null : value.InputType == ConditionInputType.Input;
            this.RpIsSelected = new ReactiveProperty<bool>(value.IsSelected.Value);
            this.RpRecommend = value.Recommend.ToReactivePropertyAsSynchronized(x => x.Value);
            this.RpIsVisible = value.IsVisible.ToReactivePropertyAsSynchronized(x => x.Value);
            this.RpIsEnabled = value.IsEnabled.ToReactivePropertyAsSynchronized(x => x.Value);
            var input = string.IsNullOrEmpty(value.ConditionItemValue.Value) ? value.DefaultInputValue.Value : value.ConditionItemValue.Value;
            this.RpTextInputValue = new ReactiveProperty<double?>(double.TryParse(input, out double v) ? v : (double?)null);
            this.RpWatermarkTextInputValue = value.PlaceHolderValue.ToReactivePropertyAsSynchronized(x => x.Value);
            this.RpInputValue = new ReactiveProperty<Model.Entities.MaterialSelections.SelectedMaterialEntity>(value.SelectedMaterial);
            this.RpInputValueErrorMessage = new ReactiveProperty<string>(value.InputValueErrorMassage ?? string.Empty);

            // 選択済みの入力条件は、その値を条件管理者に記録する
            switch (value.InputType)
            {
                case ConditionInputType.Input:
                    this.UpdateForTextInput(true);
                    break;
                case ConditionInputType.Reference:
                    this.UpdateForReference(true);
                    break;
            }

            this.RpIsSelected.PropertyChanged += this.RpIsSelected_PropertyChanged;
            this.RpTextInputValue.PropertyChanged += this.RpTextInputValue_PropertyChanged;
            this.RpInputValue.PropertyChanged += this.RpInputValue_PropertyChanged;
        }

        #region プロパティ変更通知イベント

        /// <summary>
        /// 「RpIsSelected」プロパティ変更通知イベント.
        /// </summary>
        /// <param name="sender">イベント発行元.</param>
        /// <param name="e">イベント引数.</param>
        private void RpIsSelected_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdateSelect();
        }

        /// <summary>
        /// 「RpTextInputValue」プロパティ変更通知イベント.
        /// </summary>
        /// <param name="sender">イベント発行元.</param>
        /// <param name="e">イベント引数.</param>
        private void RpTextInputValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdateForTextInput();
        }

        /// <summary>
        /// 「InputValue」プロパティ変更通知イベント.
        /// </summary>
        /// <param name="sender">イベント発行元.</param>
        /// <param name="e">イベント引数.</param>
        private void RpInputValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.UpdateForReference();
        }

        #endregion

        /// <summary>
        /// 選択状態を更新する.
        /// </summary>
        /// <remarks>
        /// プロパティ「RpIsSelected」変更通知からのみ呼び出すこと
        /// </remarks>
        private void UpdateSelect()
        {
            // Selection registers the condition first, then records a value that depends on
            // InputType.
            if (this.RpIsSelected.Value)
            {
                ConditionManager.SelectCondition(this.Value);
                switch (this.Value.InputType)
                {
                    // A plain selection passes no user value, so only the choice itself is
                    // recorded.
                    case ConditionInputType.Selection:
                        ConditionManager.SetSelectionValue(this.Value);
                        break;
                    case ConditionInputType.Input:
                        // The nullable number goes in as text: an empty input (null) becomes an
                        // empty string, and a number's text follows the current culture.
                        ConditionManager.SetInputValue(this.Value, this.RpTextInputValue.Value.ToString(), true);
                        // The message is read back from the entity, so it reflects whatever the
                        // preceding Set call left in InputValueErrorMassage.
                        RpInputValueErrorMessage.Value = this.Value.InputValueErrorMassage;
                        break;
                    case ConditionInputType.Reference:
                        ConditionManager.SetReferenceValue(this.Value, this.RpInputValue.Value);
                        // As with typed input, the message comes from the entity after the
                        // reference is recorded.
                        RpInputValueErrorMessage.Value = this.Value.InputValueErrorMassage;
                        break;
                    default:
                        break;
                }

                // The callback runs only on selection and only after the manager is updated; a
                // deselection never calls it.
                this.SelectedItemChangedAction?.Invoke(this);
            }
            else
            {
                switch (this.Value.InputType)
                {
                    case ConditionInputType.Input:
                        // The handler is detached around the reset, so restoring the default does
                        // not raise the edit path.
                        this.RpTextInputValue.PropertyChanged -= this.RpTextInputValue_PropertyChanged;
                        // The default text is parsed as a number, so a default of 12.5 is restored
                        // as 12.5, while null, empty or non-numeric text leaves the value null.
                        this.RpTextInputValue.Value = double.TryParse(this.Value.DefaultInputValue.Value, out double v) ? v : (double?)null;
                        this.RpTextInputValue.PropertyChanged += this.RpTextInputValue_PropertyChanged;
                        break;
                    case ConditionInputType.Reference:
                        this.RpInputValue.PropertyChanged -= this.RpInputValue_PropertyChanged;
                        // A reference input is cleared to null rather than restored to a default.
                        this.RpInputValue.Value = null;
                        this.RpInputValue.PropertyChanged += this.RpInputValue_PropertyChanged;
                        break;
                    default:
                        break;
                }

                // Selection-type items reach here with nothing to reset; every type clears its
                // error message before the manager unregisters the condition.
                this.RpInputValueErrorMessage.Value = string.Empty;
                ConditionManager.DeselectCondition(this.Value);
            }
        }

        /// <summary>
        /// テキスト条件入力の際の更新処理.
        /// </summary>
        /// <param name="isInitializing">初期化中か.</param>
        private void UpdateForTextInput(bool isInitializing = false)
        {
            // Edits on an unselected item stay in the property but are not sent to the manager.
            if (this.RpIsSelected.Value)
            {
                if (isInitializing)
                {
                    // During initialization the value is recorded exactly as in UpdateSelect's
                    // typed-input branch, but without SelectCondition or either callback.
                    ConditionManager.SetInputValue(this.Value, this.RpTextInputValue.Value.ToString(), true);
                    RpInputValueErrorMessage.Value = this.Value.InputValueErrorMassage;
                }
                else
                {
                    // A live edit re-runs UpdateSelect, so SelectCondition and
                    // SelectedItemChangedAction fire again before MoveToNextConditionByInputAction
                    // runs.
                    UpdateSelect();
                    MoveToNextConditionByInputAction?.Invoke(this);
                }
            }
        }

        /// <summary>
        /// 参照条件入力の際の更新処理.
        /// </summary>
        /// <param name="isInitializing">初期化中か.</param>
        private void UpdateForReference(bool isInitializing = false)
        {
            if (this.RpIsSelected.Value)
            {
                if (isInitializing)
                {
                    // Same as the typed-input initialization, with the referenced material
                    // recorded through SetReferenceValue.
                    ConditionManager.SetReferenceValue(this.Value, this.RpInputValue.Value);
                    RpInputValueErrorMessage.Value = this.Value.InputValueErrorMassage;
                }
                else
                {
                    // As with typed input, the whole selection path runs before
                    // MoveToNextConditionByInputAction.
                    UpdateSelect();
                    MoveToNextConditionByInputAction?.Invoke(this);
                }
            }
        }

        #region IDisposable Support

        /// <summary>
        /// IDisposable Support.
        /// </summary>
        /// <param name="disposing">disposing.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes a second Dispose a no-op.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    // Callbacks are dropped first, so nothing outside is notified while the item
                    // is torn down.
                    this.SelectedItemChangedAction = null;
                    this.MoveToNextConditionByInputAction = null;
                    // All three handlers are detached, including the RpIsSelected one that drives
                    // UpdateSelect.
                    this.RpTextInputValue.PropertyChanged -= this.RpTextInputValue_PropertyChanged;
                    this.RpInputValue.PropertyChanged -= this.RpInputValue_PropertyChanged;
                    this.RpIsSelected.PropertyChanged -= this.RpIsSelected_PropertyChanged;
                    RpWatermarkTextInputValue.Dispose();
                    RpRecommend.Dispose();
                    RpIsVisible.Dispose();
                    RpIsEnabled.Dispose();
                }

                // The flag is set even when disposing is false.
                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        #endregion
    }
}
