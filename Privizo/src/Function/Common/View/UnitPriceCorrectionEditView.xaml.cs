/*
 * A dialog that builds its view model from the given StackEntity and hands it a callback to close
 * the window, committing the correction only when the result is true.
 */
using System.Windows;
using Privizo.Core.Entities.Stack;
using Privizo.Function.Common.ViewModel;
namespace Privizo.Function.Common.View
{
    /// <summary>
    /// 品名単価補正登録・削除
    /// </summary>
    public partial class UnitPriceCorrectionEditView : Window
    {
        private UnitPriceCorrectionEditViewModel VM { get { return base.DataContext as UnitPriceCorrectionEditViewModel; } }

        public UnitPriceCorrectionEditView(StackEntity stackEntity)
        {
            InitializeComponent();
            // DataContext must be set before the next line, because VM reads it and would
            // otherwise be null.
            base.DataContext = new UnitPriceCorrectionEditViewModel(stackEntity);
            VM.Close = WindowClose;
        }

        private void WindowClose(bool dialogResult)
        {
            if (dialogResult)
            {
                VM.SetUnitPriceCorrection();
            }

            base.DialogResult = dialogResult;
            Close();
        }
    }
}
