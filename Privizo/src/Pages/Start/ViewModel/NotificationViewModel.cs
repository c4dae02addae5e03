/*
 * Holds one notice's date, subject and body for display; RcClose sets WindowClose to true, which
 * the view can watch to close its window.
 */
using System;
using System.Windows;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using NLog;
using Privizo.Common;
using Privizo.Updater;

namespace Privizo.Pages.Start.ViewModel
{
	public sealed class NotificationViewModel : BindableBase
	{
		public ReactiveCommand RcClose { get; }

		public ReactivePropertySlim<bool> WindowClose { get; }

		public DateTime DisplayDate { get; }
		public string Subject { get; }
		public string Contents { get; }

		public NotificationViewModel(DateTime displayDate, string subject, string contents)
		{
			RcClose = new ReactiveCommand();
			WindowClose = new ReactivePropertySlim<bool>();

			RcClose = new ReactiveCommand();
			RcClose.Subscribe(Close);

			DisplayDate = displayDate;
			Subject = subject;
			Contents = contents;
		}

		private void Close()
		{
			// WindowClose only ever becomes true here; nothing in this class resets it.
			WindowClose.Value = true;
		}
	}
}
