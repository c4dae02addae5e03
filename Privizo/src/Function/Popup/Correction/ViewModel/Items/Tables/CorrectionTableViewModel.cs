/*
 * Holds the whole correction table as a two-dimensional cell array. Whenever a new array is
 * assigned, it passes the array to the CreateCellView callback so the owner can build the cell
 * buttons. GetTargetStack resolves the selected stack, stepping into the first child of a package
 * detail stack.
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
using static Privizo.Types.CellType;

namespace Privizo.Function.Popup.Correction.ViewModel.Items.Tables
{
	/// <summary>
	/// 補正表ViewModel
	/// </summary>
	internal class CorrectionTableViewModel : PopupViewModelBase, IDisposable
	{ 
		/// <summary>
		/// アクション情報、数字セル作成
		/// </summary>
		public Action<CorrectionCellValue[,]> CreateCellView { get; set; }

		/// <summary>
		/// プレビュー表示
		/// </summary>
		public ReactiveProperty<CorrectionCellValue[,]> RpContent { get; } = new ReactiveProperty<CorrectionCellValue[,]>();

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public CorrectionTableViewModel()
		{
			// Outside the designer, each assignment to RpContent triggers the cell-building
			// callback.
			if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
			{
				this.RpContent.PropertyChanged += this.RpContent_PropertyChanged;
			}
		}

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
		/// プレビュー表示が変更された時の処理
		/// </summary>
		/// <param name="sender">イベントソースオブジェクト</param>
		/// <param name="e">イベントパラメータ</param>
		private void RpContent_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// The null-conditional call means a table assigned before CreateCellView is set, or
			// after Dispose, builds no cells.
			this.CreateCellView?.Invoke(this.RpContent.Value);
		}

		public void Dispose()
		{
			// Unhooking the handler and clearing the callback keeps a disposed table from building
			// cells again.
			this.RpContent.PropertyChanged -= this.RpContent_PropertyChanged;
			this.CreateCellView = null;
		}
	}
}
