/*
 * Code-behind for the adjustment-amount panel, which shows read-only name, quantity, unit, unit
 * price and amount fields plus a memo field. It owns a TyouseikingakuViewModel as DataContext and
 * forwards the selected tab index to the host.
 */
using System;
using System.Windows.Controls;

using Privizo.Function.PropertyPanel.Common.Interfaces;
using Privizo.Function.PropertyPanel.SystemKisotanka.ViewModel;

namespace Privizo.Function.PropertyPanel.SystemKisotanka.View
{
    /// <summary>
    /// TyouseikingakuView.xaml の相互作用ロジック
    /// </summary>
    public partial class TyouseikingakuView : UserControl, IPropertyPanelView
    {
        private TyouseikingakuViewModel TyouseikingakuVM { get; set; }
            = new TyouseikingakuViewModel();

        /// <summary>
        /// Defaults to a no-op lambda so tab changes before the host assigns a callback do nothing.
        /// </summary>
        public Action<int> ChangeLatestSelectedTabIndex { get; set; }
            = tabIndex => { };

        public TyouseikingakuView()
        {
            InitializeComponent();

            // Unlike the other panels, this one has no PDF import control to initialize.
            DataContext = TyouseikingakuVM;
        }

        public TabControl PropertyTabControl => PropertyTab;

        #region -- Control Event ---

        private void PropertyTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
            => this.ChangeLatestSelectedTabIndex?.Invoke(PropertyTab.SelectedIndex);

        #endregion

        #region -- Public Method ---

        public void Dispose()
        {
            // Clears the host callback before disposing the view model, so teardown tab events
            // invoke nothing.
            this.ChangeLatestSelectedTabIndex = null;

            TyouseikingakuVM.Dispose();
            TyouseikingakuVM = null;

            this.DataContext = null;
        }

        #endregion
    }
}
