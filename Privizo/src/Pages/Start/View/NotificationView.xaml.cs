/*
 * Shows one notice (NotificationViewModel) and closes when its WindowClose turns true.
 */
using System.ComponentModel;
using System.Windows;
using Privizo.Pages.Start.ViewModel;

namespace Privizo.Pages.Start.View
{
    public partial class NotificationView : Window
    {
        public NotificationView()
        {
            InitializeComponent();
            // Moves the WindowClose subscription from the old view model to the new one, so a
            // replaced view model can no longer close this window.
            DataContextChanged += (sender, e) =>
            {
                if (e.OldValue is NotificationViewModel oldViewModel)
                {
                    oldViewModel.WindowClose.PropertyChanged -= WindowClose_PropertyChanged;
                }
                if (e.NewValue is NotificationViewModel newViewModel)
                {
                    newViewModel.WindowClose.PropertyChanged += WindowClose_PropertyChanged;
                }
            };
        }

        /// <summary>
        /// Runs on any WindowClose change but closes only when the value is true. It casts
        /// DataContext, which is a NotificationViewModel whenever this handler is attached.
        /// </summary>
        void WindowClose_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (((NotificationViewModel)DataContext).WindowClose.Value)
            {
                Close();
            }
        }
    }
}
