/*
 * Keeps the panel's focus and cost output menu in step with the view model's operating mode. Mode
 * changes, and the Loaded event once, run one handler: it focuses the panel after the data context
 * has changed, then enables the output button's menu items only while the selected area is
 * At_binder_sheet. A separate handler focuses and fully selects an Int64EditBox when a grid editor
 * loads.
 */
using Privizo.Common;
using Privizo.Entities;
using Privizo.Function.Common.View;
using Privizo.Panels.SimulationPanel.ViewModel;
using Privizo.Types;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Privizo.Panels.SimulationPanel.View
{
    /// <summary>
    /// SimulationPanelView.xaml の相互作用ロジック
    /// </summary>
    public partial class SimulationPanelView : UserControl
    {
        public SimulationPanelView()
        {
            InitializeComponent();
            this.DataContextChanged += SimulationPanelView_DataContextChanged;
            (this.DataContext as SimulationPanelViewModel).RpOperationMode.PropertyChanged += RpOperationMode_PropertyChanged;
            CanFocus = false;
        }
        /// <summary>
        /// Stays false until the first DataContextChanged, so mode changes before then never move
        /// focus.
        /// </summary>
        private bool CanFocus = false;

        private void SimulationPanelView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CanFocus = true;
        }

        private void RpOperationMode_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (CanFocus)
            {
                this.Focus();
            }

            var ExpenceOutputHamburgerButton = UIHelpers.TryFindChild<ExpenceOutputHamburgerButton>(this);

            // With no output button among the children, the menu state is left unchanged.
            if (ExpenceOutputHamburgerButton == null) return;

            if ((this.DataContext as SimulationPanelViewModel).RpSelectedExpenseTargetArea.Value.RpExpenseTargetAreaStatusType.Value ==
                ExpenseTargetAreaStatusType.At_binder_sheet)
            {
                ExpenceOutputHamburgerButton.AllMenuItemIsEnabled = true;
            }
            else
            {
                ExpenceOutputHamburgerButton.AllMenuItemIsEnabled = false;
            }
        }

        /// <summary>
        /// 採取日数にフォーカスして、まるごと選択する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_EditBox_Loaded_EventArgs(object sender, RoutedEventArgs e)
        {
            // The sender may be the edit box itself or a Grid that wraps it.
            if ((sender as ActiproSoftware.Windows.Controls.Editors.Int64EditBox) is ActiproSoftware.Windows.Controls.Editors.Int64EditBox Box)
            {
                Box.Focus();
                Box.SelectAll();
                return;
            }
            if ((sender as Grid) is Grid grd)
            {
                // Only the first Int64EditBox in the Grid is used, and a Grid without one is
                // ignored.
                var child = grd.Children.OfType<ActiproSoftware.Windows.Controls.Editors.Int64EditBox>().FirstOrDefault();
                if (child != null)
                {
                    child.Focus();
                    child.SelectAll();
                }
            }
        }

        private void SimulationPanelView_Loaded(object sender, RoutedEventArgs e)
        {
            // Both arguments are null because the handler never reads them, which sets the menu
            // state before any mode change.
            RpOperationMode_PropertyChanged(null, null);
        }
    }
}
