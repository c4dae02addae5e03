/*
 * Backs one button in the correction table. When a cell value is assigned, the button becomes
 * visible for cells of type Cell and enabled when the value parses as a number. Pressing it hands
 * the cell to the PressCell callback supplied by the owner. In the designer it skips all wiring
 * and shows a fixed header cell instead. Dispose detaches the cell handler and drops the callback.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.Popup.Bases.ViewModel;
using Privizo.Function.Popup.Correction.Model;
using Privizo.Types;
using static Privizo.Types.CellType;

namespace Privizo.Function.Popup.Correction.ViewModel.Items.Tables
{
	/// <summary>
	/// 補正表ボタン表示ViewModel
	/// </summary>
	internal class CorrectionCellViewModel : PopupViewModelBase, IDisposable
	{
		/// <summary>
		/// 補正セル値
		/// </summary>
		public ReactiveProperty<CorrectionCellValue> RpCell { get; } = new ReactiveProperty<CorrectionCellValue>();

		/// <summary>
		/// ボタン表示
		/// </summary>
		public ReactiveProperty<bool> RpIsButtonView { get; } = new ReactiveProperty<bool>(false);

		/// <summary>
		/// ボタン使用可否
		/// </summary>
		public ReactiveProperty<bool> RpIsButtonEnable { get; } = new ReactiveProperty<bool>(false);

		/// <summary>
		/// セル押下コマンド
		/// </summary>
		public ReactiveCommand RcCmdCellPress { get; } = new ReactiveCommand();

		/// <summary>
		/// アクション情報
		/// </summary>
		public Action<CorrectionCellValue> PressCell { get; set; }

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CorrectionCellViewModel()
		{
			// A new DependencyObject is enough to ask whether the code runs in a designer, where
			// the change handler and command are not wired.
			if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				this.RpCell.PropertyChanged += this.RpCell_PropertyChanged;
				this.RcCmdCellPress.Subscribe(this.RcCellPressed);
			}
			else
			{
				// デザインタイム
				this.SetDesignDummyData();
			}
		}

		/// <summary>
		/// Returns the selected stack when it is a StackEntity. For a package detail stack it
		/// returns its first child if that child is a StackEntity, and null in every other case.
		/// </summary>
		public override BaseStackEntity GetTargetStack()
		{
			var targetStack = CoreContext.Construction.StackNodes.GetStack(CoreContext.Construction.RpSelectedStackId.Value);
			if (targetStack is StackEntity)
			{
				return targetStack as StackEntity;
			}
			if (targetStack is IConstructionPackageDetailStack)
			{
				return CoreContext.Construction.StackNodes.GetChildStacks(targetStack.StackId)
					.FirstOrDefault() as StackEntity;
			}
			return null;
		}

		/// <summary>
		/// 補正セルが更新された時の処理
		/// </summary>
		/// <param name="sender">イベントソースオブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		private void RpCell_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Header and other non-Cell types stay hidden. This handler only ever sets the flags
			// to true and never turns them back off.
			if (this.RpCell.Value.CellType == EnumCellType.Cell)
			{
				this.RpIsButtonView.Value = true;

				decimal parseValue;
				// A cell whose value does not parse as a decimal, such as a text label, is shown
				// but stays disabled.
				if (decimal.TryParse(this.RpCell.Value.CellValue, out parseValue))
				{
					this.RpIsButtonEnable.Value = true;
				}
			}
		}

		/// <summary>
		/// 補正ボタン押下時の処理
		/// </summary>
		private void RcCellPressed()
		{
			// Only Cell-type cells reach PressCell, which must be assigned before the command runs
			// because it is invoked without a null check.
			if (this.RpCell.Value.CellType == EnumCellType.Cell)
			{
				this.PressCell(this.RpCell.Value);
			}
		}

		/// <summary>
		/// デザインダミーデータを設定する
		/// </summary>
		private void SetDesignDummyData()
		{
			// Sample data for the designer only. The change handler is not attached in design
			// mode, so the button flags keep their false defaults.
			var cell = new CorrectionCellValue(new CorrectionTableSelectionValue(
							new CorrectionCodeElement("CR000"),
							new CellElement("A1"),
							new CellTypeElement(EnumCellType.ColumnHeader),
							new CellValueElement("程度"),
							new SelectionIconFileNameElement(string.Empty)));
			this.RpCell.Value = cell;
		}

		public void Dispose()
		{
			// Detaching the handler and clearing PressCell stops a disposed button from reacting
			// to new cells or calling back into its owner.
			this.RpCell.PropertyChanged -= this.RpCell_PropertyChanged;
			this.PressCell = null;
		}
	}
}
