/*
 * Code-behind for the price search panel. It forwards values bound to its dependency properties
 * into the view model declared in the XAML, and builds the breadcrumb buttons from the search
 * manager's selected category and hierarchy. It pushes grid selections back to the view model and
 * moves focus between the search box and the grid. Double-click and Enter run the add-daika
 * command when RpIsSelectDaikaMaterial is true, and the entry command otherwise. Dispose must be
 * called to detach the view model handler attached in the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Primitives;
using Privizo.Common;
using Privizo.Function.KisoTankaSentaku.Model;
using Privizo.Function.KisoTankaSentaku.ViewModel;

namespace Privizo.Function.KisoTankaSentaku.View
{
	/// <summary>
	/// KisoTankaSearchResultView.xaml の相互作用ロジック
	/// </summary>
	public partial class KisoTankaSearchResultView : UserControl, IDisposable
	{
		public static readonly DependencyProperty SearchDataProperty =
			DependencyProperty.Register(
				nameof(SearchData),
				typeof(SearchManager),
				typeof(KisoTankaSearchResultView),
				new PropertyMetadata(default(SearchManager), SearchDataPropertyChanged));

		public SearchManager	SearchData
		{
			get
			{
				return (SearchManager)GetValue( SearchDataProperty );
			}
			set
			{
				SetValue( SearchDataProperty , value );
			}
		}

		/// <summary>
		/// Assumes DataContext is still the KisoTankaSearchResultViewModel created in the XAML, and
		/// forwards every new value, null included.
		/// </summary>
		private static void SearchDataPropertyChanged( DependencyObject d , DependencyPropertyChangedEventArgs e )
		{
			( ( d as KisoTankaSearchResultView ).DataContext as KisoTankaSearchResultViewModel ).RpSearchManager.Value = e.NewValue as SearchManager;
		}

		public static readonly DependencyProperty BasicUnitPriceCategoriesProperty =
			DependencyProperty.Register(
				nameof(BasicUnitPriceCategories),
				typeof(IEnumerable<BasicUnitPriceCategoryListItemViewModel>),
				typeof(KisoTankaSearchResultView),
				new PropertyMetadata(default(IEnumerable<BasicUnitPriceCategoryListItemViewModel>) , BasicUnitPriceCategoriesCallback) );

		public IEnumerable<BasicUnitPriceCategoryListItemViewModel>	BasicUnitPriceCategories
		{
			get
			{
				return (IEnumerable<BasicUnitPriceCategoryListItemViewModel>)GetValue( BasicUnitPriceCategoriesProperty );
			}
			set
			{
				SetValue( BasicUnitPriceCategoriesProperty , value );
			}
		}

		private static void BasicUnitPriceCategoriesCallback( DependencyObject d , DependencyPropertyChangedEventArgs e )
		{
			( ( d as KisoTankaSearchResultView ).DataContext as KisoTankaSearchResultViewModel ).RpBasicUnitPriceCategories.Value = e.NewValue as IEnumerable<BasicUnitPriceCategoryListItemViewModel>;
		}

		/// <summary>
		/// The default is three empty strings, so the unboxing cast in the getter never meets null.
		/// </summary>
		public static readonly DependencyProperty MaterialTargetInfoProperty =
			DependencyProperty.Register(
				nameof(MaterialTargetInfo),
				typeof((string materialCode , string materialRevision , string materialSurfaceState)),
				typeof(KisoTankaSearchResultView),
				new PropertyMetadata( ( string.Empty , string.Empty , string.Empty ) , MaterialTargetInfoPropertyCallback ) );

		public (string materialCode, string materialRevision , string materialSurfaceState) MaterialTargetInfo
		{
			get
			{
				return ( (string materialCode , string materialRevision , string materialSurfaceState))GetValue( MaterialTargetInfoProperty );
			}
			set
			{
				SetValue( MaterialTargetInfoProperty , value );
			}
		}

		private static void MaterialTargetInfoPropertyCallback( DependencyObject d , DependencyPropertyChangedEventArgs e )
		{
			// Only a boxed three-string ValueTuple passes this check; element names are not part
			// of the runtime type, so any such tuple is forwarded.
			if( e.NewValue.GetType() == typeof( ( string materialCode , string materialRevision , string materialSurfaceState) ) )
			{
				( ( d as KisoTankaSearchResultView ).DataContext as KisoTankaSearchResultViewModel ).RpMaterialTargetInfo.Value = ( (string materialCode , string materialRevision , string materialSurfaceState))e.NewValue;
			}
		}

		public static readonly DependencyProperty WindowCloseProperty =
			DependencyProperty.Register(
				nameof(WindowClose),
				typeof(Action),
				typeof(KisoTankaSearchResultView),
				new PropertyMetadata(default(Action), WindowClosePropertyChanged) );

		public Action WindowClose
		{
			get { return (Action)GetValue( WindowCloseProperty ); }
			set { SetValue( WindowCloseProperty , value ); }
		}

		private static void WindowClosePropertyChanged( DependencyObject d , DependencyPropertyChangedEventArgs e )
		{
			Action windowClose = e.NewValue as Action;

			// Only non-null actions are forwarded, so clearing WindowClose leaves the view model's
			// previous action in place.
			if( windowClose != null )
			{
				( ( d as KisoTankaSearchResultView ).DataContext as KisoTankaSearchResultViewModel ).WindowClose = windowClose;
			}
		}

		public KisoTankaSearchResultView()
		{
			InitializeComponent();

			( base.DataContext as KisoTankaSearchResultViewModel ).RpSelectItemNodeId.PropertyChanged += RpSelectItemNodeId_PropertyChanged;
		}
		private void RpSelectItemNodeId_PropertyChanged( object sender , PropertyChangedEventArgs e )
		{
			SetBreadCrumbsBackground();
		}

		/// <summary>
		/// Rebuilds all buttons: a root button tagged -1, then, if a category is selected, the
		/// category tagged 0 and one button per hierarchy item. For example, a category with items
		/// of nodes 12 and 15 gives buttons tagged -1, 0, 12, 15 with a "&gt;" separator before
		/// each of the last three.
		/// </summary>
		public void CreateBreadCrumbs()
		{
			CtlStcPnlBreadcrumbs.Children.Clear();

			CtlStcPnlBreadcrumbs.Children.Add( CreateBreadCrumbsButton( "全て" , -1L ) );

			// With no category selected, only the root button is shown and this method returns
			// before the highlighting pass.
			if( ViewModelObj.RpSearchManager.Value.RpSelectBasicUnitPriceCategory.Value == null )
			{
				return;
			}

			CtlStcPnlBreadcrumbs.Children.Add( new TextBlock() { Text = ">" , Margin = new Thickness( 5 , 5 , 5 , 0 ) } );
			CtlStcPnlBreadcrumbs.Children.Add( CreateBreadCrumbsButton( ViewModelObj.RpSearchManager.Value.RpSelectBasicUnitPriceCategory.Value.BasicUnitPriceCategoryName , 0L ) );

			foreach( HierarchyCategoryItem item in ViewModelObj.RpSearchManager.Value.SelectedItemArray )
			{
				CtlStcPnlBreadcrumbs.Children.Add( new TextBlock() { Text = ">", Margin = new Thickness( 5, 5, 5, 0 ) } );
				CtlStcPnlBreadcrumbs.Children.Add( CreateBreadCrumbsButton( item.CategoryName , item.Node ) );
			}

			SetBreadCrumbsBackground();
		}

		private Button CreateBreadCrumbsButton( string content , long nodeId )
		{
			Button searchFolderList = new Button();
			searchFolderList.Content = content;
			// The node id is stored as a boxed long; SetBreadCrumbsBackground and
			// ClickEventHandler unbox it with (long), so Tag must stay a long.
			searchFolderList.Tag = nodeId;
			searchFolderList.Click += ClickEventHandler;

			return searchFolderList;
		}

		private void SetBreadCrumbsBackground()
		{
			// Separators are TextBlocks and are skipped; the button whose node id equals
			// RpSelectItemNodeId gets Snow, all others LightGray.
			foreach( object item in CtlStcPnlBreadcrumbs.Children )
			{
				if( item is Button )
				{
					( item as Button ).Background = ( long ) ( ( item as Button ).Tag ) == ViewModelObj.RpSelectItemNodeId.Value ? Brushes.Snow : Brushes.LightGray;
				}
			}
		}

		private void ClickEventHandler( object sender , RoutedEventArgs e )
		{
			ViewModelObj.RpSelectItemNodeId.Value = (long)( ( sender as Button ).Tag );

			// Repainting here also covers a click on the already selected crumb, where the
			// unchanged value raises no change notification.
			SetBreadCrumbsBackground();
		}

		/// <summary>
		/// ダブルクックでのアクション
		/// </summary>
		private void ThemedDataGrid_MouseDoubleClick( object sender , MouseButtonEventArgs e )
		{
			// 選択が決定出来ない場合はスルー.
			if( ( ViewModelObj.RcEntryCommnd.CanExecute() == false ) && ( ViewModelObj.RcAddDaikaMaterialButton.CanExecute() == false ) )
			{
				return;
			}


			//--Columnをマウスダブルクリックした時次の挙動を防ぐ--
			if( e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.DataGridColumnHeader )
			{
				return;
			}

			//--Columnの幅をドラッグして調整する時次の挙動を防ぐ--
			if( e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.Thumb )
			{
				return;
			}

			//--ScrollBarのボタンをダブルクリックした時の挙動を防ぐ--
			if( e.MouseDevice.DirectlyOver is System.Windows.Controls.Primitives.RepeatButton )
			{
				return;
			}

			// ElementChrome is the Actipro chrome element; a chrome that has a parent is treated
			// as outside the data rows and ignored.
			ElementChrome chrome = e.MouseDevice.DirectlyOver as ElementChrome;

			// 仕組みを把握して防いでいないので、grid以外のダブルクリックなら防ぐ様にする。
			if( ( ( chrome != null ) && ( chrome.Parent != null ) ) )
			{
				return;
			}

			// Double-clicking empty space in the scroll area below the rows does nothing.
			if( e.MouseDevice.DirectlyOver is ScrollViewer )
			{
				return;
			}

			// Each command is checked again, because the guard at the top only required one of the
			// two to be executable.
			if( ViewModelObj.RpIsSelectDaikaMaterial.Value == true )
			{
				if( ViewModelObj.RcAddDaikaMaterialButton.CanExecute() == true )
				{
					ViewModelObj.RcAddDaikaMaterialButton.Execute();
				}
			}
			else
			{
				if( ViewModelObj.RcEntryCommnd.CanExecute() == true )
				{
					ViewModelObj.RcEntryCommnd.Execute();
				}
			} 
		}

		private void ThemedDataGrid_SelectionChanged( object sender , SelectionChangedEventArgs e )
		{
			// The whole multi-selection is copied as an array; items that are not
			// BasicUnitPriceDataModel are dropped.
			ViewModelObj.RpSelectedBasicUnitPrices.Value = CtlLowerDataGrid.SelectedItems.OfType<BasicUnitPriceDataModel>().ToArray();
		}

		private void DataGrid_PreviewKeyDown( object sender , KeyEventArgs e )
		{
			if( e.Key == Key.Enter )
			{
				// Same command choice as the double-click handler, without the hit tests.
				if( ViewModelObj.RpIsSelectDaikaMaterial.Value == true )
				{
					if( ViewModelObj.RcAddDaikaMaterialButton.CanExecute() == true )
					{
						ViewModelObj.RcAddDaikaMaterialButton.Execute();
					}
				}
				else
				{
					if( ViewModelObj.RcEntryCommnd.CanExecute() == true )
					{
						ViewModelObj.RcEntryCommnd.Execute();
					}
				}
			}
			else if( e.Key == Key.Up && CtlLowerDataGrid.SelectedIndex == 0 )
			{
				SetFocusOnTextBox( CtlSearchTextControl );

				// Marking the key handled stops the grid from also processing Up after focus has
				// left it.
				e.Handled = true;
			}
		}

		private async void CtlSearchTextControl_GotFocus( object sender , EventArgs e )
		{
			// Takes the first Grid inside the content, then the first TextBox among that grid's
			// direct children; a TextBox nested deeper is not found.
			TextBox textBox = CtlSearchTextControl.TryFindChild<Grid>().Children.OfType<TextBox>().FirstOrDefault();

			if( textBox != null)
			{
				// BeginInvoke queues SelectAll on the dispatcher, so it runs after the focus event
				// finishes instead of during it.
				await textBox.Dispatcher.BeginInvoke( new Action( textBox.SelectAll ) );
			}
		}

		private void CtlSearchTextControl_PreviewKeyDown( object sender , KeyEventArgs e )
		{
			if( e.Key == Key.Enter )
			{
				ViewModelObj.RcSearch.Execute();
				// Handling Enter keeps it from reaching other handlers once the search has run.
				e.Handled = true;
			}
			else if( e.Key == Key.Down && CtlLowerDataGrid.Items.Count > 0 )
			{
				// Requires at least one row and one column; the first cell becomes current so the
				// grid's own keyboard navigation starts from the top.
				DataGridCellInfo dataGridCellInfo= new DataGridCellInfo( CtlLowerDataGrid.Items[0] , CtlLowerDataGrid.Columns[0] );

				CtlLowerDataGrid.Focus();

				CtlLowerDataGrid.CurrentCell = dataGridCellInfo;

				e.Handled = true;
			}
		}

		private void CtlLowerDataGrid_TargetUpdated( object sender , DataTransferEventArgs e )
		{
			// TargetUpdated fires for bindings that request target-update notifications, so each
			// refresh of the bound grid data sends focus back to the search box.
			SetFocusOnTextBox( CtlSearchTextControl );
		}

		/// <summary>
		/// テキストボックスにフォーカスをセットする。
		/// </summary>
		private void SetFocusOnTextBox( ContentControl contentControl )
		{
			// Unlike the GotFocus lookup, this searches the whole visual tree depth-first and
			// takes the first TextBox it meets.
			TextBox textBox = FindVisualChild<TextBox>( contentControl );

			if( textBox != null )
			{
				// Focus is cleared first, then both keyboard focus and logical focus are set on
				// the box.
				Keyboard.ClearFocus();
				Keyboard.Focus( textBox );

				textBox.Focus();
			}

			// Depth-first search: each child is tested before its subtree, and null is returned
			// when no child of type T exists.
			T FindVisualChild<T>( DependencyObject obj ) where T : DependencyObject
			{
				for( int i = 0 ; i < VisualTreeHelper.GetChildrenCount( obj ) ; i++ )
				{
					DependencyObject child = VisualTreeHelper.GetChild( obj , i );

					if( child != null && child is T )
					{
						return (T)child;
					}

					T childOfChild = FindVisualChild<T>( child );

					if( childOfChild != null )
					{
						return childOfChild;
					}
				}

				return null;
			}
		}

		/// <summary>
		/// Removes the constructor's handler so the view model no longer references this view, then
		/// disposes the view model if it is IDisposable.
		/// </summary>
		public void Dispose()
		{
			( base.DataContext as KisoTankaSearchResultViewModel ).RpSelectItemNodeId.PropertyChanged -= RpSelectItemNodeId_PropertyChanged;
			( base.DataContext as IDisposable )?.Dispose();
		}
	}
}
