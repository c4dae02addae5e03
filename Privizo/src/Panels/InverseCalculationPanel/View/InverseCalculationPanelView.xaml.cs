/*
 * Works out, from the screen mode held in the view model, whether the expense export menu may be
 * used, and rebuilds the result grid's price columns on request. The constructor creates the view
 * model as DataContext, subscribes to its mode changes, and applies the menu state once. Pressing
 * Enter in the planned-price box runs the calculate command, but only when a calculation has never
 * run or the price differs from the last one used. After results arrive, UpdateInverseResult swaps
 * the old dynamic columns for a lower and upper column per variant, bound by index into each
 * item's price lists.
 */
using ActiproSoftware.Windows.Controls.Editors;
using Privizo.Function.Common.View;
using Privizo.Panels.InverseCalculationPanel.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

namespace Privizo.Panels.InverseCalculationPanel.View
{
    public partial class InverseCalculationPanelView : UserControl
    {
        public InverseCalculationPanelView()
        {
            InitializeComponent();
            // Every handler below casts DataContext to this view model, so replacing DataContext
            // with another type makes those casts yield null.
            DataContext = new InverseCalculationPanelViewModel();

            (DataContext as InverseCalculationPanelViewModel).RpOperationMode.PropertyChanged += RpOperationMode_PropertyChanged;
            (DataContext as InverseCalculationPanelViewModel).UpdateInverseResultRequest.Raised += (sender, e) => UpdateInverseResult();

            // Runs once so the menu matches the starting mode before any mode change is reported.
            SetExpenceOutputHamburgerButtonMenuIsEnabled();
        }

        private void RpOperationMode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            SetExpenceOutputHamburgerButtonMenuIsEnabled();
        }

        /// <summary>
        /// Only Result, Detail and Debug enable the menu. Any mode without a case here throws
        /// NotSupportedException, so a new mode value needs its own case.
        /// </summary>
        private void SetExpenceOutputHamburgerButtonMenuIsEnabled()
        {
            // The XAML must hold an element with this name and type, since the result is used
            // without a null check.
            var expenceOutputHamburgerButton = FindName("expenceOutputHamburgerButton") as ExpenceOutputHamburgerButton;

            bool isEnabled;

            switch ((DataContext as InverseCalculationPanelViewModel).RpOperationMode.Value)
            {
                case InverseCalculationOperationMode.Init:
                    isEnabled = false;
                    break;
                case InverseCalculationOperationMode.Calculation:
                    isEnabled = false;
                    break;
                case InverseCalculationOperationMode.Result:
                    isEnabled = true;
                    break;
                case InverseCalculationOperationMode.Detail:
                    isEnabled = true;
                    break;
                case InverseCalculationOperationMode.Debug:
                    isEnabled = true;
                    break;
                case InverseCalculationOperationMode.ExpenseKindSetting:
                    isEnabled = false;
                    break;
                case InverseCalculationOperationMode.NeedRecalculate:
                    isEnabled = false;
                    break;
                default:
                    throw new NotSupportedException();
            }

            expenceOutputHamburgerButton.AllMenuItemIsEnabled = isEnabled;
        }

        /// <summary>
        /// Example: after a calculation at 1000 in Result mode, Enter with 1000 still in the box
        /// does nothing, while 1200 runs the command again.
        /// </summary>
        private void PlannedPriceDoubleEditBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                var vm = DataContext as InverseCalculationPanelViewModel;
                // CanExecute is checked first so Enter does nothing while the command is disabled.
                if (vm != null && vm.RcCalculate.CanExecute())
                {
                    var doubleEditBox = sender as DoubleEditBox;

                    if (doubleEditBox != null)
                    {
                        // Init状態または、最後に計算に使用した値と異なる場合
                        if (vm.RpOperationMode.Value == InverseCalculationOperationMode.Init || doubleEditBox.Value.Value != (double)vm.LastCalculatePrice)
                        {
                            vm.RcCalculate.Execute();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Focusing and selecting all lets typing replace the cell's whole value at once.
        /// </summary>
        private void DataGrid_EditBox_Loaded_EventArgs(object sender, System.Windows.RoutedEventArgs e)
        {
            var doubleEdit = sender as DoubleEditBox;

            if (doubleEdit != null)
            {
                doubleEdit.Focus();
                doubleEdit.SelectAll();
            }
            else
            {
                // DataGridの集約列だと、中にグリッドが作られて、さらにその中にDoubleEditBoxが作られる
                var grid = sender as Grid;
                if (grid != null)
                {
                    // Only direct children of the grid are searched, and only the first editor
                    // found is focused.
                    var doubleEditBox = grid.Children.OfType<DoubleEditBox>().FirstOrDefault();
                    if (doubleEditBox != null)
                    {
                        doubleEditBox.Focus();
                        doubleEditBox.SelectAll();
                    }
                }
            }
        }

        public void UpdateInverseResult()
        {
            // クリアする
            foreach (var column in ExpenseItemDataGrid.Columns.Skip(ExpenseItemDataGrid.FrozenColumnCount).ToArray())
            {
                ExpenseItemDataGrid.Columns.Remove(column);
            }

            // If the source is not a list of this item type, the cast gives null and the method
            // stops after the clearing, leaving only the frozen columns.
            var expenseItems = (ExpenseItemDataGrid.ItemsSource as IList<InverseCalculationPanelViewModel.ExpenseItemViewModel>);

            // データが無い場合
            if (expenseItems == null || !expenseItems.Any() || !expenseItems.First().LowPrices.Any())
            {
                return;
            }

            // FindResource throws when a key is missing, so these styles must be defined on the
            // grid or one of its ancestors.
            var lowHeader = ExpenseItemDataGrid.FindResource("lowHeaderColumnStyle") as System.Windows.Style;
            var highHeader = ExpenseItemDataGrid.FindResource("highHeaderColumnStyle") as System.Windows.Style;

            var lowCell = ExpenseItemDataGrid.FindResource("lowCellStyle") as System.Windows.Style;
            var highCell = ExpenseItemDataGrid.FindResource("highCellStyle") as System.Windows.Style;

            var textBlock = ExpenseItemDataGrid.FindResource("dataGridCellPriceTextBlock") as System.Windows.Style;

            // The first item's LowPrices count sets the variant count, so every item must have at
            // least that many LowPrices and HighPrices. Example: 3 variants give 6 columns in the
            // order low0, high0, low1, high1, low2, high2.
            int wayCount = expenseItems.First().LowPrices.Count;
            for (int i = 0; i < wayCount; i++)
            {
                // The index is formatted into the binding path, so each column binds one fixed
                // list position. N0 shows whole numbers with group separators.
                ExpenseItemDataGrid.Columns.Add(
                    new DataGridTextColumn()
                    {
                        Header = "下限",
                        IsReadOnly = true,
                        Width = 120,
                        HeaderStyle = lowHeader,
                        CellStyle = lowCell,
                        ElementStyle = textBlock,
                        Binding = new System.Windows.Data.Binding(string.Format("LowPrices[{0}]", i))
                        {
                            StringFormat = "N0"
                        },
                    });

                ExpenseItemDataGrid.Columns.Add(
                    new DataGridTextColumn()
                    {
                        Header = "上限",
                        IsReadOnly = true,
                        Width = 120,
                        HeaderStyle = highHeader,
                        CellStyle = highCell,
                        ElementStyle = textBlock,
                        Binding = new System.Windows.Data.Binding(string.Format("HighPrices[{0}]", i))
                        {
                            StringFormat = "N0"
                        },
                    });
            }
        }
    }
}
