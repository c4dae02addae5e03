/*
 * Shows a message in a window and pumps the dispatcher so it paints before the caller's work
 * resumes; the closing handler cancels every close request.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;


namespace Privizo.View
{
	public partial class WaitView : Window
	{
		public WaitView()
		{
			this.InitializeComponent();
		}

		///<summary>
		/// 指定されたメッセージを表示し、表示中は何もできないようにする
		///</summary>
		public void ShowMessage(string message)
		{
			this.MessageTextBox.Text = message;
			this.Show();
			//再描画
			this.DoEvents();
		}

		/// <summary>
		/// ユーザーに閉じてほしくないので、閉じる操作をキャンセルする
		/// </summary> 
		private void Window_Closing( object sender, CancelEventArgs e )
		{
			e.Cancel = true;
		}

		///<summary>
		/// このWindowを再描画する
		///</summary>
		private void DoEvents()
		{
			DispatcherFrame frame = new DispatcherFrame();

			DispatcherOperationCallback exitFrameCallback = delegate ( object obj )
				{
					( (DispatcherFrame)obj ).Continue = false;
					return null;
				};


			// Background priority runs below rendering, so this callback, which ends the frame,
			// fires only after pending layout and paint work.
			Dispatcher.CurrentDispatcher.BeginInvoke(
				DispatcherPriority.Background, exitFrameCallback, frame );


			// Blocks here, processing queued dispatcher work, until the callback sets Continue to
			// false.
			Dispatcher.PushFrame( frame );
		}
	}
}
