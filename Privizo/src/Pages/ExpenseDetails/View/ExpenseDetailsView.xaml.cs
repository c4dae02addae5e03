/*
 * Adds one editable price column per target area to the details grid in combined-construction
 * mode, and switches the output menu items on or off as the operating mode changes.
 * UpdateCombinedItems finds the DataGrid inside MainContent. If the template has not produced a
 * ready grid yet, it waits for a ContentTemplate change and tries again. Each column's display
 * template, editing template and cell style are built in code for its area index, and they bind to
 * ExpenseItems[index] on the row item. The constructor and Dispose add and remove the mode-change
 * handler as a pair.
 */
using ActiproSoftware.Windows.Controls.Editors;
using Privizo.Common;
using Privizo.Core.Entities.Expenses;
using Privizo.Function.Common.View;
using Privizo.Pages.ExpenseDetails.ViewModel;
using Privizo.ViewModel;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace Privizo.Pages.ExpenseDetails.View
{
	public partial class ExpenseDetailsView: UserControl, IDisposable
	{
		public ExpenseDetailsView()
		{
			InitializeComponent();
			// The cast in ViewModel has to yield the view model once InitializeComponent returns;
			// if DataContext is still null at that point, this line throws.
			this.ViewModel.RpOperationMode.PropertyChanged += SetOutputHamburgerButtonMenuIsEnabled;
			/// 出力ボタン初期化
			this.SetOutputHamburgerButtonMenuIsEnabled( null, null );
		}

		private ExpenseDetailsViewModel ViewModel => (ExpenseDetailsViewModel)this.DataContext;

		/// <summary>
		/// Rebuilds the area columns, keeping the first two grid columns in place. For example, a
		/// grid with 2 fixed columns and 3 old area columns, and 4 areas, briefly holds 9 columns
		/// and settles at 6 after the deferred removal runs.
		/// </summary>
		public void UpdateCombinedItems()
		{
			//非選択の場合はスキップ
			if ( this.ViewModel.RpOperationMode.Value != ExpenseDetailsOperationMode.CombinedConstruction ) return;

			//DataGridに対する処理であればなんでもいい
			var mainDataGrid = UIHelpers.TryFindChild<DataGrid>( this.MainContent );

			// A grid that is missing, or that has no frozen columns, is taken as not yet built
			// from the current template, so the rebuild is retried once the template changes.
			if (mainDataGrid == null || mainDataGrid.FrozenColumnCount == 0 ) {
				//describe ContentTeplateChanged Event using EventDescriptor 
				this.PropertyDescriptor.AddValueChanged( this.MainContent, MainContent_ContentTemplateChanged );
				// The handler added here runs UpdateCombinedItems again and then removes itself.
				return; 
			}

			//AreaColumnをのぞく工事コスト列
			var removeColumns = mainDataGrid.Columns.Skip(2).ToArray();

			// The removal is queued on the dispatcher, so it runs after the new columns below have
			// been added. The snapshot taken by ToArray keeps those new columns from being
			// removed.
			this.Dispatcher.BeginInvoke( new Action( () => {
				foreach ( var item in removeColumns ) {
					mainDataGrid.Columns.Remove(item);
				}
				//空の列が残って踊り子に、[0列面分空の列があるとエンターキーを押した時に異常な動きをするため
				mainDataGrid.Focus();
			}), System.Array.Empty<object>() );

			//実際に使うエリアの取得と作成
			var template = (DataTemplate)FindResource("CombinedHeaderTemplate");
			// Each area's position decides both its header and its ExpenseItems index, so
			// HeaderItems and every row's ExpenseItems must be at least as long as AllAreas and in
			// the same order.
			foreach ( var (area,index) in this.ViewModel.AllAreas.Select( (ExpenseTargetAreaEntity area, int i)=>(area,i)) ) {
				var column = new DataGridTemplateColumn {
					HeaderTemplate = template,
					Header = this.ViewModel.HeaderItems[index],
					MinWidth = 130,
					Width = 130,
					CellTemplate = CreateCellTemplate( index, false ),
					CellEditingTemplate = CreateCellTemplate( index, true ),
					CellStyle = CreateCellStyle( index )
				};
				mainDataGrid.Columns.Add( column );
			}
			mainDataGrid.CanUserResizeColumns = true;
		}

		/// <summary>
		/// UpdateLayout makes the new template produce its visuals, so TryFindChild can find the
		/// grid before the columns are rebuilt.
		/// </summary>
		private void MainContent_ContentTemplateChanged( object sender, EventArgs e )
		{
			//view containt update
			this.MainContent.UpdateLayout();
			this.UpdateCombinedItems();
			//unsubscribe
			this.PropertyDescriptor.RemoveValueChanged( this.MainContent, MainContent_ContentTemplateChanged );
		}

		/// <summary>
		/// One descriptor for ContentControl.ContentTemplate serves both AddValueChanged and
		/// RemoveValueChanged, and both use the same method group, so removing the handler matches
		/// the one that was added.
		/// </summary>
		readonly DependencyPropertyDescriptor PropertyDescriptor = DependencyPropertyDescriptor.FromProperty(ContentControl.ContentTemplateProperty, typeof(ContentControl));

		/// <summary>
		/// Builds a cell template bound to ExpenseItems[index].Price.Value, shown with N0 grouping.
		/// The editing form is an Int64EditBox; the display form is a TextBlock. WPF applies
		/// triggers in collection order, and when several set the same property the later one wins.
		/// </summary>
		private DataTemplate CreateCellTemplate( int index, bool isEditing )
		{
			var converter = new BrushConverter();
			var rebatedColorBrush = (Brush)converter.ConvertFromString( "#EEEEEE" );

			// In edit mode, any rebated, read-only-area, non-matching-type or empty flag makes the
			// box read-only, blocks drops and sets the background. A rebated construction price
			// also turns the text green.
			if ( isEditing ) {
				var factory = new FrameworkElementFactory(typeof(Int64EditBox));
				var constructionCellInt64PriceTextBoxStyle = (System.Windows.Style)FindResource( "CombinedConstructionCellInt64PriceTextBoxStyle" );

				/// Style
				var style = new Style {
					TargetType = typeof(Int64EditBox),
					BasedOn = constructionCellInt64PriceTextBoxStyle
				};
				var raiseTrigger =  new DataTrigger(){ Binding = new Binding($"ExpenseItems[ { index } ].IsConstructionPriceRebated.Value"), Value=true };
				raiseTrigger.Setters.Add( new Setter(Int64EditBox.ForegroundProperty, Brushes.Green) );
				raiseTrigger.Setters.Add( new Setter(Int64EditBox.BackgroundProperty, rebatedColorBrush) );
				raiseTrigger.Setters.Add( new Setter(Int64EditBox.IsReadOnlyProperty, true) );
				raiseTrigger.Setters.Add( new Setter(Int64EditBox.AllowDropProperty, false) );
				style.Triggers.Add( raiseTrigger );
				var discountTrigger =  new DataTrigger(){ Binding = new Binding($"ExpenseItems[ { index } ].IsRebated.Value"), Value=true };
				discountTrigger.Setters.Add( new Setter(Int64EditBox.BackgroundProperty, rebatedColorBrush) );
				discountTrigger.Setters.Add( new Setter(Int64EditBox.IsReadOnlyProperty, true) );
				discountTrigger.Setters.Add( new Setter(Int64EditBox.AllowDropProperty, false) );
				style.Triggers.Add( discountTrigger );
				var readOnlyCombinedAreaTrigger =  new DataTrigger(){ Binding = new Binding($"ExpenseItems[ { index } ].IsReadOnlyCombinedArea"), Value=true };
				readOnlyCombinedAreaTrigger.Setters.Add( new Setter(Int64EditBox.BackgroundProperty, rebatedColorBrush) );
				readOnlyCombinedAreaTrigger.Setters.Add( new Setter(Int64EditBox.IsReadOnlyProperty, true) );
				readOnlyCombinedAreaTrigger.Setters.Add( new Setter(Int64EditBox.AllowDropProperty, false) );
				style.Triggers.Add( readOnlyCombinedAreaTrigger );
				var isEditableTypeTrigger=  new DataTrigger(){ Binding = new Binding($"ExpenseItems[ { index } ].IsEditableTypeMatch"), Value=false };
				isEditableTypeTrigger.Setters.Add( new Setter(Int64EditBox.BackgroundProperty, rebatedColorBrush) );
				isEditableTypeTrigger.Setters.Add( new Setter(Int64EditBox.IsReadOnlyProperty, true) );
				isEditableTypeTrigger.Setters.Add( new Setter(Int64EditBox.AllowDropProperty, false) );
				style.Triggers.Add( isEditableTypeTrigger );
				// Empty comes after the other read-only triggers, so an empty item always gets the
				// transparent background.
				var isEmptyTrigger =  new DataTrigger(){ Binding = new Binding($"ExpenseItems[ { index } ].IsEmpty"), Value=true };
				isEmptyTrigger.Setters.Add( new Setter(Int64EditBox.BackgroundProperty, Brushes.Transparent) );
				isEmptyTrigger.Setters.Add( new Setter(Int64EditBox.IsReadOnlyProperty, true) );
				isEmptyTrigger.Setters.Add( new Setter(Int64EditBox.AllowDropProperty, false) );
				style.Triggers.Add( isEmptyTrigger );
                var isChangedTrigger = new DataTrigger() { Binding = new Binding($"ExpenseItems[ {index} ].IsChanged.Value"), Value = true };
                isChangedTrigger.Setters.Add(new Setter(TextBlock.ForegroundProperty, Brushes.Green));
                style.Triggers.Add(isChangedTrigger);

				factory.SetValue(FrameworkElement.StyleProperty, style);

				//Binding
				factory.SetValue( Int64EditBox.ValueProperty, new Binding($"ExpenseItems[ { index } ].Price.Value") { StringFormat="N0", Mode=BindingMode.TwoWay, UpdateSourceTrigger=UpdateSourceTrigger.LostFocus });
				// Focuses the box and selects all of its text as soon as the editor appears, so
				// typing replaces the amount.
				factory.AddHandler(FrameworkElement.LoadedEvent, (RoutedEventHandler)((object sender,RoutedEventArgs e) => DataGrid_EditBox_Loaded_EventArgs(sender, e)));
				return new DataTemplate {
					VisualTree = factory
				};
			}

			/// Visual
			var textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
			var ConstructionCellPriceTextBlockStyle = (System.Windows.Style)FindResource( "CombinedConstructionCellPriceTextBlockStyle" );
			var textBlockStyle = new Style {
				TargetType = typeof(TextBlock),
				BasedOn = ConstructionCellPriceTextBlockStyle
			};
			// The error trigger comes first, so a rebated, read-only-area, non-matching-type or
			// empty flag that is also set overrides its background.
			var errorTrigger = new DataTrigger(){ Binding = new Binding($"ExpenseItems[ {index} ].IsConstructionPriceAdjustmentError.Value"), Value=true };
			errorTrigger.Setters.Add( new Setter(TextBlock.ForegroundProperty, Brushes.Black) );
			errorTrigger.Setters.Add( new Setter(TextBlock.BackgroundProperty, (Brush)converter.ConvertFromString("#fab1a0")) );
			textBlockStyle.Triggers.Add( errorTrigger );
			var raiseTrigger2 = new DataTrigger(){ Binding = new Binding($"ExpenseItems[ {index} ].IsConstructionPriceRebated.Value"), Value=true };
			raiseTrigger2.Setters.Add( new Setter(TextBlock.ForegroundProperty, Brushes.Green) );
			raiseTrigger2.Setters.Add( new Setter(TextBlock.BackgroundProperty, rebatedColorBrush) );
			textBlockStyle.Triggers.Add( raiseTrigger2 );
			var discountTrigger2 = new DataTrigger(){ Binding = new Binding($"ExpenseItems[ {index} ].IsRebated.Value"), Value=true };
			discountTrigger2.Setters.Add( new Setter(TextBlock.BackgroundProperty, rebatedColorBrush) );
			textBlockStyle.Triggers.Add( discountTrigger2 );
			var readOnlyCombinedAreaTrigger2 = new DataTrigger(){ Binding = new Binding($"ExpenseItems[ {index} ].IsReadOnlyCombinedArea"), Value=true };
			readOnlyCombinedAreaTrigger2.Setters.Add( new Setter(TextBlock.BackgroundProperty, rebatedColorBrush) );
			textBlockStyle.Triggers.Add( readOnlyCombinedAreaTrigger2 );
			var isEditableTypeTrigger2 = new DataTrigger(){ Binding = new Binding($"ExpenseItems[ {index} ].IsEditableTypeMatch"), Value=false };
			isEditableTypeTrigger2.Setters.Add( new Setter(TextBlock.BackgroundProperty, rebatedColorBrush) );
			textBlockStyle.Triggers.Add( isEditableTypeTrigger2 );
			var isEmptyTrigger2 = new DataTrigger(){ Binding = new Binding($"ExpenseItems[ {index} ].IsEmpty"), Value=true };
			isEmptyTrigger2.Setters.Add( new Setter(TextBlock.ForegroundProperty, Brushes.Transparent) );
			textBlockStyle.Triggers.Add( isEmptyTrigger2 );
			{
                // Because this trigger comes last, a changed item shows green text even when the
                // empty trigger made the text transparent.
                var lowerTrigger = new DataTrigger() { Binding = new Binding($"ExpenseItems[ {index} ].IsChanged.Value"), Value = true };
                lowerTrigger.Setters.Add(new Setter(TextBlock.ForegroundProperty, Brushes.Green));
                textBlockStyle.Triggers.Add(lowerTrigger);
            }
			

			textBlockFactory.SetValue(FrameworkElement.StyleProperty, textBlockStyle);
			//Binding
			textBlockFactory.SetValue(TextBlock.TextProperty, new Binding($"ExpenseItems[ {index} ].Price.Value") { StringFormat="N0" });

			return new DataTemplate {
				VisualTree = textBlockFactory
			};
		}

		/// <summary>
		/// Wraps the shared price cell style and adds a tooltip whose content is the
		/// ExpenseItems[index] entry itself, so the tooltip style can show that item's own fields.
		/// </summary>
		private Style CreateCellStyle( int index )
		{
			//costcell style
			var underStyle = (System.Windows.Style)FindResource("ExpenseDetailsPriceCellStyle");
			var priceCellStyle = new Style(typeof(DataGridCell), underStyle);

			
			var tooltipStyle = (System.Windows.Style)FindResource("ExpenseDetailsValueCellToolTip");
			var hoverTooltip = new ToolTip {
				Style = tooltipStyle,
			};
			hoverTooltip.SetBinding( ContentProperty, new Binding($"ExpenseItems[{index}]") );
			priceCellStyle.Setters.Add(new Setter(ToolTipProperty, hoverTooltip));

			return priceCellStyle;
		}

		/// <summary>
		/// Handles two cases: the sender is the edit box itself, or a Grid that holds one. In the
		/// Grid case only the first Int64EditBox child is focused, and nothing happens if the Grid
		/// has none.
		/// </summary>
		private void DataGrid_EditBox_Loaded_EventArgs(object sender,RoutedEventArgs e)
		{
			//err raize accept when not focused
			if ( sender is Int64EditBox box ) {
				box.Focus();
				box.SelectAll();
			} else if ( sender is Grid panel ) {
				var item = panel.Children.OfType<Int64EditBox>().FirstOrDefault();
				if( item == null ) return;
				item.Focus();
				item.SelectAll();
			}
		}
		/// <summary>
		/// Both arguments are ignored, so the constructor can call this with nulls. If the named
		/// button is not found, the method does nothing.
		/// </summary>
		private void SetOutputHamburgerButtonMenuIsEnabled( object sender, PropertyChangedEventArgs e )
		{
			if ( !( this.FindName("expenceOutputHamburgerButton") is ExpenceOutputHamburgerButton button ) ) return;

			//入力モードの場合にのみ出力ボタンを有効にする
			var mode = this.ViewModel.RpOperationMode.Value;
			// Only the CombinedConstruction and Update modes enable every output menu item. All
			// other modes disable them.
			if ( mode == ExpenseDetailsOperationMode.CombinedConstruction || mode == ExpenseDetailsOperationMode.Update ) {
				button.AllMenuItemIsEnabled = true;
			} else {
				button.AllMenuItemIsEnabled = false;

			}
		}

		private void DataGrid_PreviewKeyUp( object sender, KeyEventArgs e )
		{
			// Enter commits the pending edit on the grid that raised the event.
			if ( e.Key == Key.Enter ) {
				( (DataGrid)sender ).CommitEdit();
			}
		}

        /// <summary>
        /// Unhooks the template-change handler that UpdateCombinedItems may have left attached. It
        /// also unhooks the mode handler added in the constructor, so the view model no longer
        /// holds a reference to this view.
        /// </summary>
        public void Dispose()
        {
            this.PropertyDescriptor.RemoveValueChanged(this.MainContent, MainContent_ContentTemplateChanged);
			this.ViewModel.RpOperationMode.PropertyChanged-=SetOutputHamburgerButtonMenuIsEnabled;
		}
	}
}
