/*
 * The licence-activation window (LicenseActivationViewModel, opened by the licence list through
 * ShowWindowAction). It closes when the view model raises CloseWindowRequest, with that
 * notification's content as its dialog result.
 */
using System.Windows;
using Prism.Interactivity.InteractionRequest;
using Privizo.Pages.Start.ViewModel;

namespace Privizo.Pages.Start.View
{
    public partial class LicenseActivationView : Window
    {
        public LicenseActivationView()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) =>
            {
                if (e.OldValue is LicenseActivationViewModel oldViewModel)
                {
                    oldViewModel.CloseWindowRequest.Raised -= CloseWindowRequest_Raised;
                }
                if (e.NewValue is LicenseActivationViewModel newViewModel)
                {
                    newViewModel.CloseWindowRequest.Raised += CloseWindowRequest_Raised;
                }
            };
        }

        void CloseWindowRequest_Raised(object sender, InteractionRequestedEventArgs e)
        {
            DialogResult = e.Context.Content as bool? ?? false;
        }
    }
}
