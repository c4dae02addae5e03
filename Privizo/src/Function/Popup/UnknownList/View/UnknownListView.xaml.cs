/*
 * Hosts the unknown-item list as either a modal window or a popup and turns user input into
 * actions on UnknownListViewModel. The parameterless constructor is the modal path: it sets the
 * current stack id and the ModalWindow mode on the view model. The other constructor keeps the
 * UnknownPopup wrapper, which the button, Enter and double-click handlers forward to. In modal
 * mode a pick only raises RpIsExecuteStackReplace. In popup mode a pick copies the selection to
 * the replace source and then calls the wrapper. Either way, the view model is disposed when the
 * control unloads.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Privizo.Common;
using Privizo.Core;
using Privizo.Function.Popup.UnknownList.ViewModel;
using Privizo.Function.Popup.Wrapper;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;

namespace Privizo.Function.Popup.UnknownList.View
{
	/// <summary>
	///   不明項目選択Viewです。
	/// </summary>
	public partial class UnknownListView : UserControl, IDisposable
	{
		#region コンストラクタ

		/// <summary>
		///   コンストラクタです。
		/// </summary>
		public UnknownListView()
		{
			// InitializeComponent must run first because it creates ViewModelObj from the XAML
			// DataContext; the assignments below act on that instance.
			InitializeComponent();
			// The view model asks for focus and scrolling through these two requests.
			ViewModelObj.FocusSearchWordTextBoxRequest.Raised += (_, _) => FocusSearchWordTextBox();
			ViewModelObj.SearchItemScrollIntoViewRequest.Raised += (_, _) => ScrollToSearchSelectedItem();
			// The selected stack id is read once here; later selection changes are not passed on
			// by this view.
			ViewModelObj.CurrentNodeStackId      = CoreContext.Construction.RpSelectedStackId.Value;
			ViewModelObj.UnknownListViewState = UnknownListViewType.ModalWindow;

			// The preview (tunnelling) event sees Enter and Tab before the DataGrid and TextBox
			// handle them.
			PreviewKeyDown += (s, e) =>
			{
				UnknownListView_PreviewKeyDown(s, e);
			};
			// Unloading disposes the view; the disposedValue guard makes a repeated Unloaded do
			// nothing more.
			Unloaded += (_, _) => Dispose();
		}

		/// <summary>
		///   コンストラクタです。
		/// </summary>
		/// <param name="popupWrapper">不明項目小ウィンドウ (代入不可)</param>
		public UnknownListView(UnknownPopup popupWrapper)
		{
			InitializeComponent();
			// The view model asks for focus and scrolling through these two requests.
			ViewModelObj.FocusSearchWordTextBoxRequest.Raised += (_, _) => FocusSearchWordTextBox();
			ViewModelObj.SearchItemScrollIntoViewRequest.Raised += (_, _) => ScrollToSearchSelectedItem();
			// Only this constructor stores the wrapper; in the modal constructor it stays null, so
			// every popupWrapper?. call there does nothing.
			this.popupWrapper = popupWrapper;

			PreviewKeyDown += (s, e) =>
			{
				UnknownListView_PreviewKeyDown(s, e);
			};
			Unloaded += (_, _) => Dispose();
		}
		#endregion

		#region プロパティ－ビュー関連

		/// <summary>
		///   明細情報を取得又は設定します。
		/// </summary>
		public BaseStackNodeViewModel? MeisaiData
		{
			// MeisaiData passes straight through to RpContent, so setting it is how a caller hands
			// the list its current entry.
			get => ViewModelObj.RpContent.Value;
			set => ViewModelObj.RpContent.Value = value;
		}
		#endregion

		#region プロパティ－ロジック関連

		/// <summary>
		///   小ウィンドウのインスタンスを取得又は設定します。
		/// </summary>
		private readonly UnknownPopup? popupWrapper;

		/// <summary>
		///   破棄フラグを取得又は設定します。
		/// </summary>
		private bool disposedValue;
		#endregion

		#region イベント

		/// <summary>
		///   入力キーを押された時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベント情報</param>
		private void UnknownListView_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Any mode other than Popup or ModalWindow throws NotSupportedException, both here and
			// in ToSelectedItem.
			switch (ViewModelObj.UnknownListViewState)
			{
				case UnknownListViewType.Popup:
					if (e.Key == Key.Enter)
					{
						// The search box sits inside a Grid inside CtlSearchTextControl, so it is
						// found by walking down the tree rather than by name.
						var textBox = this.CtlSearchTextControl.TryFindChild<Grid>()?.Children.OfType<TextBox>().FirstOrDefault();
						// While the IME still holds unconfirmed text, Enter only confirms the
						// conversion, so the key is left alone and the popup stays open.
						if (textBox != null && TextBoxBehavior.GetIsImeUnconfirmed(textBox))
							return;

						// Marking the key handled keeps Enter from also reaching the grid or text
						// box.
						e.Handled = true;
						popupWrapper?.Close();
					}
					break;

				case UnknownListViewType.ModalWindow:
					// Tab only counts when it starts from a grid cell, so Tab from the search box
					// still moves focus normally.
					if (e.Key == Key.Tab && e.OriginalSource is DataGridCell)
					{
						ViewModelObj.RpIsExecuteStackReplace.Value = true;
						e.Handled                          = true;
					}
					break;

				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		///   ダブルクリック時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントオブジェクト</param>
		private void CtlDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ToSelectedItem(e);
		}

		/// <summary>
		///   ダブルクリック時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントオブジェクト</param>
		private void CtlSearchResultDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			ToSelectedItem(e);
		}

		/// <summary>
		///   マウスイベントで
		///   項目を選択表示に執行します。
		/// </summary>
		/// <param name="e">イベントオブジェクト</param>
		private void ToSelectedItem(MouseEventArgs e)
		{
			// Only a double-click that lands inside a DataGridRow picks an item; clicks on
			// headers, scroll bars or empty grid space are ignored.
			if (e.MouseDevice.DirectlyOver is FrameworkElement element &&
			    element.TryFindParent<DataGridRow>() != null)
			{
				switch (ViewModelObj.UnknownListViewState)
				{
					case UnknownListViewType.Popup:
						// The selection is copied into the replace source first, then control
						// passes to the wrapper.
						ViewModelObj.SetSelectionToReplaceSource();
						popupWrapper?.ToSelectedItem();
						break;

					case UnknownListViewType.ModalWindow:
						// In the modal window, a double-click raises the replace request only when
						// the view model reports that replacing is possible.
						if (ViewModelObj.RpIsPossibleReplace.Value)
						{
							ViewModelObj.RpIsExecuteStackReplace.Value = true;
						}
						break;

					default:
						throw new NotSupportedException();
				}
			}
		}

		/// <summary>
		///   フォーカス時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントオブジェクト</param>
		private async void CtlSearchTextControl_GotFocus(object? sender, EventArgs e)
		{
			var textBox = this.CtlSearchTextControl.TryFindChild<Grid>()?.Children.OfType<TextBox>().FirstOrDefault();
			if (textBox != null)
			{
				// SelectAll is queued on the dispatcher instead of being called at once, so it
				// runs after the focus change completes.
				await textBox.Dispatcher.BeginInvoke(new Action(textBox.SelectAll));
			}
		}

		/// <summary>
		///   項目区分ボタン押下時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントオブジェクト</param>
		private void ToClassificationButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			// The three buttons forward only to the popup wrapper, so in the modal window they do
			// nothing.
			popupWrapper?.ToClassification();
		}

		/// <summary>
		///   適用特数ボタン押下時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントオブジェクト</param>
		private void ToSpecialYardstickButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			popupWrapper?.ToSpecialYardstick();
		}

		/// <summary>
		///   特別単価ボタン押下時のイベント処理です。
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントオブジェクト</param>
		private void ToSpecialBasicUnitPriceButton_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			popupWrapper?.ToSpecialBasicUnitPrice();
		}
		#endregion

		#region パブリックメソッド

		/// <summary>
		///   検索ワードテキストボックスに入力フォーカスを設定します。
		/// </summary>
		public void FocusSearchWordTextBox()
		{
			// Does nothing if the text box is not found.
			this.CtlSearchTextControl.TryFindChild<Grid>()?.Children.OfType<TextBox>().FirstOrDefault()?.Focus();
		}

		/// <summary>
		///   クロス検索結果データグリッドの選択行を表示に合わせます。
		/// </summary>
		public void ScrollToSearchSelectedItem()
		{
			// ScrollIntoView is skipped when the result grid has no selection.
			if (this.CtlSearchResultDataGrid.SelectedItem != null)
			{
				this.CtlSearchResultDataGrid.ScrollIntoView(this.CtlSearchResultDataGrid.SelectedItem);
			}
		}
		#endregion

		#region IDisposable 関連

		/// <summary>
		///   管理対象外リソースを解放します。
		/// </summary>
		/// <param name="disposing">Dispose() メソッド有無フラグ (true:存在する/false:存在しない)</param>
		protected virtual void Dispose(bool disposing)
		{
			// The flag makes repeated calls do nothing. Only the DataContext is disposed, and only
			// when it implements IDisposable.
			if (!disposedValue)
			{
				if (disposing)
				{
					(DataContext as IDisposable)?.Dispose();
				}

				disposedValue = true;
			}
		}

		/// <summary>
		///   管理対象外リソースを解放します。
		/// </summary>
		public void Dispose()
		{
			// このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
			Dispose(disposing: true);
		}
		#endregion
	}
}
