/*
 * The sundry-expense kind popup of a line: the six kinds it counts towards and, for a sundry
 * expense line, its number. The view model made in the markup is disposed when the popup unloads.
 */
using System;
using System.Windows.Controls;

namespace Privizo.Function.Popup.SundryExpenseKind.View
{
    public partial class SundryExpenseKindPopupView : UserControl, IDisposable
    {
        public SundryExpenseKindPopupView()
        {
            InitializeComponent();
            Unloaded += (sender, e) => Dispose();
        }

        public void Dispose()
        {
            ViewModelObj.Dispose();
        }
    }
}
