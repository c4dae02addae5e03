/*
 * Shows a toggle button that opens a popup menu of PDF, Excel and print output, and hands the
 * chosen format with the menu item's data context to a shared ExpenseOutputManager. The toggle and
 * the popup stay in step: a click flips the popup's state, and closing the popup in any way
 * unchecks the toggle. Each menu item is enabled through its own property, and all three default
 * to false, so a host must enable them. AllMenuItemIsEnabled sets all three at once, and each
 * click handler disables the items while its output call runs, then restores their earlier states.
 */
using System.Windows;
using System.Windows.Controls;
using Privizo.Model.ExpenseOutput;
using Privizo.Types;

namespace Privizo.Function.Common.View
{
    /// <summary>
    /// ExpenceOutputHamburgerButton.xaml の相互作用ロジック
    /// </summary>
    public partial class ExpenceOutputHamburgerButton
    {
        /// <summary>
        /// Static, so a single manager instance serves every button created in the process.
        /// </summary>
        private static ExpenseOutputManager OutputManager { get; } = new ExpenseOutputManager();
        // Dependency Property
        public static readonly DependencyProperty EOHBVisibilityProperty
            = DependencyProperty.Register(nameof(EOHBVisibility), typeof(Visibility), typeof(ExpenceOutputHamburgerButton), new FrameworkPropertyMetadata(Visibility.Visible) { BindsTwoWayByDefault = true });
        /// <summary>
        /// The XAML binds the whole UserControl's IsEnabled to this, so false also stops the popup
        /// from being opened.
        /// </summary>
        public static readonly DependencyProperty EOHBIsEnabledProperty
            = DependencyProperty.Register(nameof(EOHBIsEnabled), typeof(bool), typeof(ExpenceOutputHamburgerButton), new FrameworkPropertyMetadata(true) { BindsTwoWayByDefault = true });
        public static readonly DependencyProperty OutputPDFMenuItemIsEnabledProperty
            = DependencyProperty.Register(nameof(OutputPDFMenuItemIsEnabled), typeof(bool), typeof(ExpenceOutputHamburgerButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty OutputExcelMenuItemIsEnabledProperty
            = DependencyProperty.Register(nameof(OutputExcelMenuItemIsEnabled), typeof(bool), typeof(ExpenceOutputHamburgerButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty PrintMenuItemIsEnabledProperty
            = DependencyProperty.Register(nameof(PrintMenuItemIsEnabled), typeof(bool), typeof(ExpenceOutputHamburgerButton), new FrameworkPropertyMetadata(false));
        public static readonly DependencyProperty AllMenuItemIsEnabledProperty
            = DependencyProperty.Register(nameof(AllMenuItemIsEnabled), typeof(bool), typeof(ExpenceOutputHamburgerButton), new FrameworkPropertyMetadata(false) { BindsTwoWayByDefault = true });

        public ExpenceOutputHamburgerButton()
        {
            InitializeComponent();
        }

        public Visibility EOHBVisibility
        {
            get => (Visibility)GetValue(EOHBVisibilityProperty);
            set => SetValue(EOHBVisibilityProperty, value);
        }

        public bool EOHBIsEnabled
        {
            get => (bool)GetValue(EOHBIsEnabledProperty);
            set => SetValue(EOHBIsEnabledProperty, value);
        }

        public bool OutputPDFMenuItemIsEnabled
        {
            get => (bool)GetValue(OutputPDFMenuItemIsEnabledProperty);
            set => SetValue(OutputPDFMenuItemIsEnabledProperty, value);
        }

        public bool OutputExcelMenuItemIsEnabled
        {
            get => (bool)GetValue(OutputExcelMenuItemIsEnabledProperty);
            set => SetValue(OutputExcelMenuItemIsEnabledProperty, value);
        }

        public bool PrintMenuItemIsEnabled
        {
            get => (bool)GetValue(PrintMenuItemIsEnabledProperty);
            set => SetValue(PrintMenuItemIsEnabledProperty, value);
        }

        /// <summary>
        /// Write-only. Setting it copies one value into all three per-item properties.
        /// </summary>
        public bool AllMenuItemIsEnabled
        {
            set
            {
                SetValue(AllMenuItemIsEnabledProperty, value);
                // The effective value read back after SetValue is what gets copied, not the
                // argument itself.
                bool isEnabled = (bool)GetValue(AllMenuItemIsEnabledProperty);
                OutputPDFMenuItemIsEnabled = isEnabled;
                OutputExcelMenuItemIsEnabled = isEnabled;
                PrintMenuItemIsEnabled = isEnabled;
            }
        }
        
        //////////////////////////////////////////GUI/////////////////////////////////////////////
        //
        // 「ハンバーガー」ボタンの Click イベントのイベントハンドラです。
        //
        private void ExpenceOutputHamburgerButton_Click(object sender, RoutedEventArgs e)
        {
            // 開いている場合は閉じ、閉じている場合は開きます。
            expenceOutputPopup.IsOpen = !expenceOutputPopup.IsOpen;
        }

        //
        // Popup の Closed イベントのイベントハンドラです。
        //
        private void ExpenceOutputPopup_Closed(object sender, System.EventArgs e)
        {
            // ポップアップが閉じたときに、ハンバーガー ボタンの「押されている」状態を解除します。
            expenceOutputHamburgerButton.IsChecked = false;
        }

        private void SetMenuItemsCurrentValue(bool pdf, bool excel, bool print)
        {
            SetCurrentValue(OutputPDFMenuItemIsEnabledProperty, pdf);
            SetCurrentValue(OutputExcelMenuItemIsEnabledProperty, excel);
            SetCurrentValue(PrintMenuItemIsEnabledProperty, print);
        }

        //PDF出力
        private void MenuItemPDF_Click(object sender, RoutedEventArgs e)
        {
            // The items are disabled before the call and restored only once OutputReport
            // returns; if it throws, the restoring line is not reached.
            bool pdf = OutputPDFMenuItemIsEnabled, excel = OutputExcelMenuItemIsEnabled, print = PrintMenuItemIsEnabled;
            SetMenuItemsCurrentValue(false, false, false);
            // The MenuItem inherits its DataContext through the popup from this control, so the
            // report receives the host's data context; sender is always a MenuItem because these
            // handlers are attached only to menu items.
            OutputManager.OutputReport((sender as MenuItem).DataContext, ReportOutputType.PDF);
            SetMenuItemsCurrentValue(pdf, excel, print);
        }

        //Excel出力
        private void MenuItemExcel_Click(object sender, RoutedEventArgs e)
        {
            bool pdf = OutputPDFMenuItemIsEnabled, excel = OutputExcelMenuItemIsEnabled, print = PrintMenuItemIsEnabled;
            SetMenuItemsCurrentValue(false, false, false);
            // Follows the same disable, output, restore order as the PDF handler, with the Excel
            // type.
            OutputManager.OutputReport((sender as MenuItem).DataContext, ReportOutputType.EXCEL);
            SetMenuItemsCurrentValue(pdf, excel, print);
        }

        //印刷出力
        private void MenuItemPrinter_Click(object sender, RoutedEventArgs e)
        {
            bool pdf = OutputPDFMenuItemIsEnabled, excel = OutputExcelMenuItemIsEnabled, print = PrintMenuItemIsEnabled;
            SetMenuItemsCurrentValue(false, false, false);
            // Follows the same order again, sending the report to the printer.
            OutputManager.OutputReport((sender as MenuItem).DataContext, ReportOutputType.PRINTER);
            SetMenuItemsCurrentValue(pdf, excel, print);
        }
    }
}
