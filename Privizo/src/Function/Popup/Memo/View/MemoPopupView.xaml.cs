/*
 * Shows the memo popup and, once the control is unloaded, disposes the view model created in its
 * markup through the dispose pattern.
 */
using Privizo.Function.Popup.Memo.ViewModel;
using System.Windows;
using System.Windows.Controls;
using System;

namespace Privizo.Function.Popup.Memo.View
{
    public partial class MemoPopupView : UserControl, IDisposable
    {         
        public MemoPopupView()
        {
            InitializeComponent();
            // Every unload calls Dispose, and the disposedValue flag makes every call after the
            // first do nothing.
            Unloaded += (_, _) => { Dispose(); };
        }

        #region IDisposable Support
        /// <summary>
        /// Starts false and is set once cleanup has run.
        /// </summary>
        private bool disposedValue;
   
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // マネージド状態を破棄します (マネージド オブジェクト)
                    ((IDisposable)ViewModelObj)?.Dispose();
                }

                disposedValue = true;
            }
        }

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
