/*
 * The dialog that edits the firm's own basic unit prices. It reads the categories, units and
 * prices when it opens and selects the first category. OK writes the changes to the database and
 * closes with true when any were written; cancelling or closing asks first when edits would be
 * lost.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Privizo.Function.EditOriginalBasicUnitPrice.ViewModel;

namespace Privizo.Function.EditOriginalBasicUnitPrice.View
{
    public partial class OriginalBasicUnitPriceEditView : Window
    {
        private readonly OriginalBasicUnitPriceEditViewModel viewModel = new OriginalBasicUnitPriceEditViewModel();

        private bool isClosingConfirmed;

        public OriginalBasicUnitPriceEditView()
        {
            InitializeComponent();
            DataContext = viewModel;
            viewModel.SetSubscribeOwner(this);
            viewModel.LoadHierarchies();
            viewModel.LoadFilterUnits();
            viewModel.RpSelectedCategory.Value = viewModel.RpCategories.Value?.FirstOrDefault();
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
