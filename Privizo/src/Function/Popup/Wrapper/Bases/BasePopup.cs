/*
 * Wraps one WPF Popup and ties its lifetime to the main window and the docking site. OpenPopup
 * sets the child and subscribes close triggers: outside clicks, move or close messages to the main
 * window, and resize, activation, dragging, menus or closing of the document window. It optionally
 * adds Escape, then opens and can move focus inside. Popup_ClosedEvent removes all of these and
 * clears the child. Popup.Tag holds the wrapper while open, so a nested pop-up can find its parent
 * through GetParentPopup.
 */
using ActiproSoftware.Windows.Controls.Docking;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Core.Elements;
using Key = System.Windows.Input.Key;
#nullable disable
namespace Privizo.Function.Popup.Wrapper.Bases
{
	public abstract class BasePopup
	{
		#region フィールド
		protected const int WM_CLOSE = 0x0010;
		protected const int WM_MOVE = 0x0003;
		#endregion

		#region コンストラクタ
		public BasePopup(System.Windows.Controls.Primitives.Popup popup)
		{
			// The main window must already have a window handle. The document window is the one
			// active at construction, not at open.
			this.Popup = popup ?? throw new ArgumentNullException();
			this.MainWindow = Application.Current.MainWindow;
			this.DocumentWindow = App.PrivizoMainWindow.CtlDockSite_MainViewFull.ActiveWindow;
			this._HwndSourceHook = new HwndSourceHook(WndProc);
			this._HwndSource = HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(MainWindow).Handle);
		}

		#endregion プロパティ
		#region プロパティ
		public System.Windows.Controls.Primitives.Popup Popup { get; }
		public UserControl View { get; protected set; }
		public BasePopup ParentPopup { get; set; }
		public BasePopup ChildPopup { get; set; }
		public MouseButtonEventHandler MouseButtonEventHandler { get; set; }
		public Window MainWindow { get; }
		public DockingWindow DocumentWindow { get; }
		protected HwndSource _HwndSource { get; set; }
		protected HwndSourceHook _HwndSourceHook { get; set; }
		protected bool IsSetFocusOnLoad { get; set; } = true;
		protected bool IsSetClosePopupOnEscapeKeyDown { get; set; } = true;
		#endregion

		#region メソッド
		public abstract void Open(StackNodeViewModel node);
		public abstract void Open(ConstructionPackageDetailStackNodeViewModel node);
		public virtual void Close()
			=> ClosePopup();
		protected virtual void OpenPopup(UserControl view)
		{

			// The Tag is cleared again on close, so only open pop-ups can be found as parents.
			this.Popup.Tag = this;
			this.View = view;
			this.Popup.Child = view;
			this.MainWindow.PreviewMouseUp += Popup_PreviewMouseUpEvent;
			this.MouseButtonEventHandler = new MouseButtonEventHandler(Popup_PreviewMouseUpEvent);
			this.Popup.AddHandler(Mouse.PreviewMouseDownOutsideCapturedElementEvent, MouseButtonEventHandler);
			this._HwndSource.AddHook(this._HwndSourceHook);

			// Removing before adding keeps a single Closed subscription across repeated opens.
			this.Popup.Closed -= this.Popup_ClosedEvent;
			this.Popup.Closed += this.Popup_ClosedEvent;

			// Without a document window, only the main-window and click triggers close the pop-up.
			if (this.DocumentWindow != null)
			{
				this.DocumentWindow.PreviewMouseUp += Popup_PreviewMouseUpEvent;
				// 書類の大きさが変更されるとポップアップを消す
				this.DocumentWindow.SizeChanged += ClosePopupByRoutedEvent;
				App.PrivizoMainWindow.CtlDockSite_MainViewFull.WindowActivated += ClosePopupByRoutedEvent;
				App.PrivizoMainWindow.CtlDockSite_MainViewFull.WindowsDragging += ClosePopupByRoutedEvent;
				App.PrivizoMainWindow.CtlDockSite_MainViewFull.MenuOpening += ClosePopupByRoutedEvent;
				App.PrivizoMainWindow.DockSiteWindowClosing += this.DockSite_WindowClosing;
			}

			// Escキーで閉じる
			if (this.IsSetClosePopupOnEscapeKeyDown)
			{
				// The Escape handler is only ever added here and is never removed on close. The
				// remove-then-add keeps it single.
				this.Popup.KeyDown -= this.Popup_KeyDownBase;
				this.Popup.KeyDown += this.Popup_KeyDownBase;
			}

			this.Popup.IsOpen = true;

			if (this.IsSetFocusOnLoad)
			{
				// Focus can move only after the pop-up's own window exists, so pending work is
				// processed first.
				this.DoEvents();
				this.SetFocusOnFirstChild();

			}
		}
		/// <summary>
		/// Pushes a nested dispatcher frame that ends when a Background-priority callback runs.
		/// Everything queued at higher priority, such as layout and the pop-up window's creation,
		/// runs before it returns.
		/// </summary>
		private void DoEvents()
		{
			var frame = new DispatcherFrame();
			var dco = new DispatcherOperationCallback((obj) =>
			{
				((DispatcherFrame)obj).Continue = false;
				return null;
			});

			var dispatcher = Dispatcher.CurrentDispatcher;
			dispatcher.BeginInvoke(DispatcherPriority.Background, dco, frame);
			Dispatcher.PushFrame(frame);
		}
		/// <summary>
		/// A child-less pop-up is closed instead of focused.
		/// </summary>
		private void SetFocusOnFirstChild()
		{
			if (this.Popup.Child is null)
			{
				this.Popup.IsOpen = false;
				return;
			}

			var hWnd = ((HwndSource)(PresentationSource.FromVisual(this.Popup.Child))).Handle;

			var exStyle = Win32.GetWindowLongPtr(hWnd, Win32.WindowLongFlags.GWL_EXSTYLE);
			var newExStyle = exStyle.ToInt32();
			// Clears WS_EX_NOACTIVATE on the pop-up's own window so it can be activated and take
			// keyboard focus. MoveFocus then goes to the first focusable element.
			newExStyle &= ~(int)Win32.WS_EX.WS_EX_NOACTIVATE;
			Win32.SetWindowLongPtr(hWnd, Win32.WindowLongFlags.GWL_EXSTYLE, new System.IntPtr(newExStyle));

			this.Popup.Child?.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));

		}
		// ポップアップを閉じる
		protected virtual void ClosePopup()
		{
			this.Popup.IsOpen = false;
		}
		// ポップアップのIsOpenをtrueにした時のイベント
		protected virtual void Popup_PreviewMouseUpEvent(object sender, MouseButtonEventArgs e)
		{
			// While a nested pop-up is open, clicks are left to it so the parent stays open under
			// it.
			if (this.ChildPopup?.Popup.IsOpen == true)
				return;

			// ドロップダウンを閉じる
			if (this.Popup.IsOpen)
			{
				// ポップアップがマウスオーバーしているか
				var isPopupMouseOver = Popup.IsMouseOver;

				// マウスオーバーしていなかったら、ポップアップを閉じる
				if (!isPopupMouseOver)
				{
					Popup.IsOpen = false;
					e.Handled = true;
				}
			}
		}
		/// <summary>
		/// While a pop-up is open, closing a docking window is cancelled. That first close only
		/// dismisses the pop-up.
		/// </summary>
		protected virtual void DockSite_WindowClosing(object sender, DockingWindowsEventArgs e)
		{
			if (this.Popup.IsOpen)
			{
				ClosePopupByRoutedEvent(sender, e);
				e.Cancel = true;
			}
		}
		/// <summary>
		/// Shared by several docking events. It marks the event handled only when it actually
		/// closed the pop-up.
		/// </summary>
		protected virtual void ClosePopupByRoutedEvent(object sender, RoutedEventArgs e)
		{
			if (this.Popup.IsOpen)
			{
				this.Popup.IsOpen = false;
				e.Handled = true;
			}
		}
		// ポップアップが閉じられた時のイベント
		protected virtual void Popup_ClosedEvent(object sender, EventArgs e)
		{
			// Detaches from the parent so the parent's click handler stops deferring to this
			// pop-up.
			if (this.ParentPopup?.ChildPopup != null)
			{
				this.ParentPopup.ChildPopup = null;
			}
			this.Popup.Tag = null;
			this.View = null;
			this._HwndSource.RemoveHook(_HwndSourceHook);
			this.MainWindow.PreviewMouseUp -= this.Popup_PreviewMouseUpEvent;
			this.Popup.RemoveHandler(Mouse.PreviewMouseDownOutsideCapturedElementEvent, this.MouseButtonEventHandler);
			if (this.DocumentWindow != null)
			{
				this.DocumentWindow.PreviewMouseUp -= this.Popup_PreviewMouseUpEvent;
				this.DocumentWindow.SizeChanged -= ClosePopupByRoutedEvent;
				App.PrivizoMainWindow.CtlDockSite_MainViewFull.WindowActivated -= ClosePopupByRoutedEvent;
				App.PrivizoMainWindow.CtlDockSite_MainViewFull.WindowsDragging -= ClosePopupByRoutedEvent;
				App.PrivizoMainWindow.CtlDockSite_MainViewFull.MenuOpening -= ClosePopupByRoutedEvent;
				App.PrivizoMainWindow.DockSiteWindowClosing -= this.DockSite_WindowClosing;
			}
			// Clearing the child last lets overrides still read the view before this point.
			this.Popup.Child = null;
		}
		/// <summary>
		/// Walks up the logical parents to the nearest enclosing Popup. It returns that pop-up's
		/// wrapper and registers this one as its ChildPopup. It stops at the first Popup even when
		/// that Popup's Tag holds no wrapper, and it does not set this.ParentPopup.
		/// </summary>
		protected BasePopup GetParentPopup()
		{
			for (FrameworkElement parent = this.Popup.Parent as FrameworkElement; parent != null; parent = parent.Parent as FrameworkElement)
			{
				System.Windows.Controls.Primitives.Popup popup = parent as System.Windows.Controls.Primitives.Popup;
				if (popup != null)
				{
					if (popup.Tag != null)
					{
						BasePopup supPopup = popup.Tag as BasePopup;
						if (supPopup is not null)
						{
							supPopup.ChildPopup = this;
							return supPopup;

						}
					}

					break;
				}
			}
			return null;
		}
		private void Popup_KeyDownBase(object sender, System.Windows.Input.KeyEventArgs e)
		{
			// Escキーで閉じる
			if (this.Popup.IsOpen && this.Popup.Child != null && e.Key == Key.Escape)
			{
				e.Handled = true;
				this.Close();
			}
		}
		/// <summary>
		/// Runs on the main window's messages. While the pop-up is open, a WM_CLOSE or WM_MOVE
		/// closes it and is marked handled, so that first close request does not close the window.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			// ポップアップが開いている場合の処理
			if (this.Popup.IsOpen)
			{
				if (msg == WM_CLOSE ||
					msg == WM_MOVE)
				{
					handled = true;
					this.Popup.IsOpen = false;
				}
			}
			return IntPtr.Zero;
		}
		#endregion
		//=================================================================================
		// Win32.cs
		//=================================================================================
		protected static class Win32
		{
			// 任意ウィンドウのフォーカスを操作
			[DllImport("user32.dll", SetLastError = false)]
			public static extern IntPtr SetFocus(IntPtr hwnd);
			// 一部転記　
			// http://social.msdn.microsoft.com/Forums/ja/965e579f-63c5-4896-99ca-8082cc97e397/sethandlerwnd-getwindowlong-setwindowlongptr-winapi-?forum=286
			public enum WS_EX : int
			{
				WS_EX_NOACTIVATE = 0x8000000
			}
			public enum WindowLongFlags : int
			{
				GWL_EXSTYLE = -20,
				GWLP_HINSTANCE = -6,
				GWLP_HWNDPARENT = -8,
				GWL_ID = -12,
				GWL_STYLE = -16,
				GWL_USERDATA = -21,
				GWL_WNDPROC = -4,
				DWLP_USER = 0x8,
				DWLP_MSGRESULT = 0x0,
				DWLP_DLGPROC = 0x4
			}
			//取得
			[DllImport("user32.dll", EntryPoint = "GetWindowLong")]
			private static extern IntPtr GetWindowLongPtr32(IntPtr hWnd, WindowLongFlags nIndex);
			[DllImport("user32.dll", EntryPoint = "GetWindowLongPtr")]
			private static extern IntPtr GetWindowLongPtr64(IntPtr hWnd, WindowLongFlags nIndex);

			//指定
			[DllImport("user32.dll", EntryPoint = "SetWindowLong")]
			private static extern int SetWindowLong32(IntPtr hWnd, WindowLongFlags nIndex, int dwNewLong);
			[DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
			private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, WindowLongFlags nIndex, IntPtr dwNewLong);


			//取得
			public static IntPtr GetWindowLongPtr(IntPtr hWnd, WindowLongFlags nIndex)
			{
				// IntPtr.Size is 8 in a 64-bit process, which uses the Ptr entry points. A 32-bit
				// process uses the plain GetWindowLong and SetWindowLong exports.
				if (8 == IntPtr.Size)
				{
					return (GetWindowLongPtr64(hWnd, nIndex));
				}
				else
				{
					return (GetWindowLongPtr32(hWnd, nIndex));
				}
			}
			// 指定
			public static IntPtr SetWindowLongPtr(IntPtr hWnd, WindowLongFlags nIndex, IntPtr dwNewLong)
			{
				if (8 == IntPtr.Size)
				{
					return SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
				}
				else
				{
					// On 32-bit the value is narrowed to int for the call, and the int result is
					// widened back.
					return new IntPtr(SetWindowLong32(hWnd, nIndex, dwNewLong.ToInt32()));
				}
			}
		}
	}
}
