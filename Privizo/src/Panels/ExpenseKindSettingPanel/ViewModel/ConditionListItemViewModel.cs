/*
 * One selectable row of a condition list that copies its selection and typed number into the
 * backing condition entity and has the gross-calculation manager recalculate. Selecting a row
 * marks totals uncalculated. For input-type rows it then writes the number as text, forces a
 * calculation, copies the entity's error message back and finally runs the selection callback.
 * Deselecting an input row puts back the default value and clears the error. While the row is
 * selected, each change of the typed value goes through UpdateForTextInput, which recalculates and
 * then runs the change callback.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Panels.ExpenseKindSettingPanel.Entities;
using Privizo.Panels.ExpenseKindSettingPanel.Managers;
using Privizo.Panels.ExpenseKindSettingPanel.Types;
using System;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Privizo.Panels.ExpenseKindSettingPanel.ViewModel
{
	/// <summary>条件項目リストの各行のビューモデル</summary>
	public sealed class ConditionListItemViewModel : BindableBase, IDisposable
	{
		/// <summary>設定費目条件拡張エンティティ</summary>
		public ExpenseKindConditionExtensionEntity Condition { get; private set; }
		/// <summary>条件コード</summary>
		public string ConditionCode { get; private set; }
		/// <summary>ノード</summary>
		public long Node { get; private set; }
		/// <summary>親ノード</summary>
		public long ParentNode { get; private set; }
		/// <summary>条件項目コード</summary>
		public string ConditionItemCode { get; private set; }
		/// <summary>条件項目名</summary>
		public string ConditionTitle { get; private set; }
		/// <summary>条件項目名（表示用）</summary>
		public string ConditionTitleAlias { get; private set; }
		/// <summary>入力タイプ</summary>
		public ExpenseKindConditionInputType InputType { get; private set; }
		/// <summary>アイテムの入力欄を編集できるか</summary>
		public bool? IsEditItemVisible { get; }
		/// <summary>条件にエラーがあるか</summary>
		public bool HasError { get => Condition.HasError; }
		/// <summary>アイテムの表示レベル（ツリー用）</summary>
		public int Level { get; private set; }
		/// <summary>アイテムが子アイテムを持つか</summary>
		public bool HasChild { get; private set; }
		/// <summary>アイテムを選択しているか</summary>
		public ReactiveProperty<bool> RpIsSelected { get; private set; }
		/// <summary>アイテムを表示状態にするか</summary>
		public ReactiveProperty<bool> RpIsVisible { get; private set; }
		/// <summary>アイテムを有効にするか</summary>
		public ReactiveProperty<bool> RpIsEnabled { get; private set; }
		/// <summary>おすすめ条件か</summary>
		public ReactiveProperty<bool> RpRecommend { get; private set; }
		/// <summary>デフォルトの入力値</summary>
		public ReactiveProperty<string> RpDefaultInputValue { get; private set; }
		/// <summary>プレースホルダ値</summary>
		public ReactiveProperty<string> RpPlaceHolderValue { get; private set; }
		/// <summary>入力可能状態</summary>
		public ReactiveProperty<string> RpInputCheck { get; private set; }
		/// <summary>テキストで入力した値</summary>
		public ReactiveProperty<double?> RpInputValue { get; private set; }
		/// <summary>入力した値によるエラーメッセージ</summary>
		public ReactiveProperty<string> RpInputValueErrorMessage { get; }

		/// <summary>
		/// Called with this row after it becomes selected. When it is null, the call is skipped.
		/// </summary>
		private System.Action<ConditionListItemViewModel> SelectedConditionChangedAction { get; set; }
		/// <summary>
		/// Called after a selected row's value has changed and been recalculated, but not during
		/// initialization.
		/// </summary>
		private System.Action InputValueChangedAction { get; set; }

		/// <summary>
		/// Released by Dispose, which tolerates a null value.
		/// </summary>
		public System.Reactive.Disposables.CompositeDisposable Disposable { get; private set; }
		public ExpenseKindConditionGrossCalculationManager ConditionGrossCalculationManager { get; private set; }


		/// <summary>
		/// A row at the given level; its flags and values follow the condition's elements, and the
		/// typed value starts from the condition's value, or else its default.
		/// </summary>
		public ConditionListItemViewModel(ExpenseKindConditionGrossCalculationManager manager, ExpenseKindConditionExtensionEntity condition, int level,
			System.Action<ConditionListItemViewModel> selectedConditionChangedAction, System.Action inputValueChangedAction)
		{
			Disposable = new CompositeDisposable();
			ConditionGrossCalculationManager = manager;
			Condition = condition;
			ConditionCode = condition.ConditionCode;
			Node = condition.Node;
			ParentNode = condition.ParentNode;
			ConditionItemCode = condition.ConditionItemCode;
			ConditionTitle = condition.ConditionTitle;
			ConditionTitleAlias = condition.ConditionTitleAlias;
			InputType = condition.InputType;
			IsEditItemVisible = condition.InputType.Type == ExpenseKindConditionInputType.Types.Input;
			Level = level;
			HasChild = condition.HasChild;
			SelectedConditionChangedAction = selectedConditionChangedAction;
			InputValueChangedAction = inputValueChangedAction;
			RpIsSelected = new ReactiveProperty<bool>(condition.IsSelected.Value).AddTo(Disposable);
			RpIsVisible = condition.IsVisible.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(Disposable);
			RpIsEnabled = condition.IsEnabled.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(Disposable);
			RpRecommend = condition.Recommend.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(Disposable);
			RpDefaultInputValue = condition.DefaultInputValue.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(Disposable);
			RpPlaceHolderValue = condition.PlaceHolderValue.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(Disposable);
			RpInputCheck = condition.InputCheck.ToReactivePropertyAsSynchronized(x => x.Value).AddTo(Disposable);
			var value = string.IsNullOrEmpty(condition.ConditionItemValue.Value) ? condition.DefaultInputValue.Value : condition.ConditionItemValue.Value;
			RpInputValue = new ReactiveProperty<double?>(double.TryParse(value, out double inputValue) ? inputValue : (double?)null).AddTo(Disposable);
			RpInputValueErrorMessage = new ReactiveProperty<string>(condition.InputValueErrorMassage).AddTo(Disposable);
			RpIsSelected.PropertyChanged += RpIsSelected_PropertyChanged;
			RpInputValue.PropertyChanged += RpInputValue_PropertyChanged;
		}

		private void RpIsSelected_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			Condition.IsSelected.Value = RpIsSelected.Value;
			// This runs on both selection and deselection, so totals count as stale after any
			// change, even when no calculation is forced here.
			ConditionGrossCalculationManager.SetUncalculated();
			if (RpIsSelected.Value) {
				if (Condition.InputType.Type == ExpenseKindConditionInputType.Types.Input) {
					// A null value becomes an empty string, and a number is formatted in the
					// current culture.
					Condition.ConditionItemValue.Value = RpInputValue.Value.ToString();
					ConditionGrossCalculationManager.ForceCalculate();
					RpInputValueErrorMessage.Value = Condition.InputValueErrorMassage;
				}
				SelectedConditionChangedAction?.Invoke(this);
			} else {
				if (Condition.InputType.Type == ExpenseKindConditionInputType.Types.Input) {
					// The handler is detached around the reset, so assigning the default does not
					// enter UpdateForTextInput. It is attached again afterwards.
					RpInputValue.PropertyChanged -= RpInputValue_PropertyChanged;
					// A default of "10" puts back 10, while an empty or non-numeric default leaves
					// the field null.
					RpInputValue.Value = double.TryParse(RpDefaultInputValue.Value, out double defaultValue) ? defaultValue : (double?)null;
					RpInputValueErrorMessage.Value = string.Empty;
					RpInputValue.PropertyChanged += RpInputValue_PropertyChanged;
				}
			}
		}

		private void RpInputValue_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			UpdateForTextInput();
		}

		/// <summary>入力欄の状態を更新する</summary>
		private void UpdateForTextInput(bool isInitializing = false)
		{
			// Only a selected row passes its value into the calculation. With isInitializing set
			// to true, the recalculation still happens but the change callback is skipped.
			if (RpIsSelected.Value) {
				Condition.ConditionItemValue.Value = RpInputValue.Value.ToString();
				ConditionGrossCalculationManager.ForceCalculate();
				RpInputValueErrorMessage.Value = Condition.InputValueErrorMassage;
				if (!isInitializing) {
					InputValueChangedAction?.Invoke();
				}
			}
		}

		public void Dispose()
		{
			Disposable?.Dispose();
		}
	}
}
