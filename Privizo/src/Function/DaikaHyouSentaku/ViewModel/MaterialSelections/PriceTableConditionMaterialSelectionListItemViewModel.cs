/*
 * Wraps one conditional material selection entry for list binding. The main constructor keeps the
 * extension entity and derives whether remarks are shown and whether the entry is an estimated
 * unit price. The other constructors either wrap a basic unit price stack entity first or copy
 * another item. Each item owns its own popup command and popup view model, which is filled from
 * the item when the command runs.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core.Entities.Stack;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.MaterialSelections;
using Privizo.Function.KisoTankaSentaku.ViewModel;
using Privizo.Types;
using System;

namespace Privizo.Function.DaikaHyouSentaku.ViewModel.MaterialSelections
{
	/// <summary>
	/// 代価表条件付き材料選択のアイテムのビューモデルクラス
	/// </summary>
	public class PriceTableConditionMaterialSelectionListItemViewModel : BindableBase
	{
		/// <summary>
		/// リストアイテムが保持する値を取得
		/// </summary>
		public PriceTableConditionMaterialSelectionExtensionEntity Value { get; }

		/// <summary>
		/// 詳細ポップアップを開く際使用するコマンドを取得
		/// </summary>
		public ReactiveCommand RcOpenedInformationPopup { get; } = new ReactiveCommand();

		/// <summary>
		/// 詳細ポップアップバインド用クラスを取得
		/// </summary>
		public InformationPopupViewModel InformationPopupViewModelObj { get; private set; } = new InformationPopupViewModel();
		
		/// <summary>
		/// データが存在したら表示させるための可視状態を取得
		/// </summary>
		public bool IsRemarksVisible { get;}

		/// <summary>
		/// 実勢単価かどうかを取得
		/// </summary>
		public bool IsEstimateUnitPrice { get; }

		/// <summary>
		/// 代価表条件付き材料選択リストアイテムのビューモデルオブジェクトを初期化します
		/// </summary>
		public PriceTableConditionMaterialSelectionListItemViewModel(
			PriceTableConditionMaterialSelectionExtensionEntity value)
		{
			//引数検査
			Value = value ?? throw new ArgumentNullException();

			// ビューで使用するプロパティの構成
			IsRemarksVisible = !string.IsNullOrWhiteSpace(Value.Remarks);
			// The remarks line above hides null, empty and white-space-only remarks; only the
			// EstimatedUnitPrice type sets the estimate flag.
			IsEstimateUnitPrice = Value.UnitPriceType == UnitPriceType.EstimatedUnitPrice;

			RcOpenedInformationPopup.Subscribe(OpenedInformationPopup);
		}		

		/// <summary>
		/// 代価表条件付き材料選択リストアイテムのビューモデルオブジェクトを初期化します
		/// </summary>
		/// <param name="value">表示するデータを取得</param>
		public PriceTableConditionMaterialSelectionListItemViewModel(
			BasicUnitPriceStackEntity value)
			:
			this(new PriceTableConditionMaterialSelectionExtensionEntity(value))
		{
		}

		/// <summary>
		/// 代価表条件付き材料選択リストアイテムのビューモデルオブジェクトを初期化します
		/// </summary>
		/// <param name="value">表示するデータを取得</param>
		public PriceTableConditionMaterialSelectionListItemViewModel(
			PriceTableConditionMaterialSelectionListItemViewModel value)
		{
			//引数検査
			if (value == null) throw new ArgumentNullException();

			// The copy shares the same Value entity as the source item and reuses its derived
			// flags, but gets its own command and popup view model.
			Value = value.Value;
			IsRemarksVisible = value.IsRemarksVisible;
			IsEstimateUnitPrice = value.IsEstimateUnitPrice;

			// ビューで使用するプロパティの構成
			RcOpenedInformationPopup.Subscribe(OpenedInformationPopup);
		}

		/// <summary>
		/// ボタンが押された時
		/// </summary>
		private void OpenedInformationPopup()
		{
			// Passes this item itself, so the popup sees the current Value entity and flags.
			InformationPopupViewModelObj.GetInformation(this);
		}
	}
}
