/*
 * The estimate settings dialog: the pages of StackSettingViewModel on the left, the chosen one on
 * the right. It closes when the view model asks through CloseWindowRequest.
 */
using System.Windows;
using Privizo.Function.StackSetting.ViewModel;

namespace Privizo.Function.StackSetting.View
{
    public partial class StackSettingView : Window
    {
        public StackSettingView()
        {
            // Hooked first: the view model is set while the XAML loads.
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is StackSettingViewModel viewModel)
                {
                    viewModel.CloseWindowRequest.Raised += (s, args) => Close();
                }
            };
            InitializeComponent();
        }
    }
}
