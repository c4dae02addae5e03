/*
 * The dialog that edits the firm's own price tables. It reads the tables and units when it opens
 * and selects the first element type. OK writes the changes to the database and closes with true
 * when any were written; cancelling or closing asks first when edits would be lost.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Privizo.Function.EditOriginalPriceTable.ViewModel;

namespace Privizo.Function.EditOriginalPriceTable.View
{
    public partial class OriginalPriceTableEditView : Window
    {
        private readonly OriginalPriceTableEditViewModel viewModel = new OriginalPriceTableEditViewModel();

        private bool isClosingConfirmed;

        public OriginalPriceTableEditView()
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.LoadDBData();
            viewModel.LoadFilterUnits();
            viewModel.RpSelectedElementType.Value = viewModel.RpElementTypes.Value?.FirstOrDefault();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            if (viewModel.Apply(this))
            {
                isClosingConfirmed = true;
                DialogResult = true;
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!isClosingConfirmed && viewModel.IsConfirmCancel(this))
            {
                e.Cancel = true;
            }
        }
    }
}
