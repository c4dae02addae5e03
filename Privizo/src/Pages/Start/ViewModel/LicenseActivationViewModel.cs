/*
 * Collects a product key typed or pasted into five boxes of five characters, activates it online,
 * then closes the dialog. Each box's change handler strips dashes, keeps five characters and
 * pushes any surplus into the next box if that box is empty, so a whole pasted key spreads across
 * all five boxes. Activate checks all five parts, joins them into one key and calls
 * LicenseManager.Activate. On success it resets the stored data version, shows a success text for
 * two seconds and raises CloseWindowRequest. RpIsBusy, RpMessage and RpErrorMessage report
 * progress and results to the view.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Reactive.Bindings;
using NLog;
using Privizo;

namespace Privizo.Pages.Start.ViewModel
{
	public sealed class LicenseActivationViewModel
	{
		private ILogger Logger { get; }
		private LicenseManager LicenseManager { get; }

		public InteractionRequest<Notification> CloseWindowRequest { get; }

		public AsyncReactiveCommand ActivateCommand { get; }
		public ReactiveCommand CancelCommand { get; }

		public ReactiveProperty<string> ProductKeyParts1 { get; }
		public ReactiveProperty<string> ProductKeyParts2 { get; }
		public ReactiveProperty<string> ProductKeyParts3 { get; }
		public ReactiveProperty<string> ProductKeyParts4 { get; }
		public ReactiveProperty<string> ProductKeyParts5 { get; }

		public ReactiveProperty<string> RpMessage { get; }
		public ReactiveProperty<string> RpErrorMessage { get; }
		public ReactiveProperty<bool> RpIsBusy { get; }

		public LicenseActivationViewModel(ILogger logger, LicenseManager licenseManager)
		{
			Logger = logger;
			LicenseManager = licenseManager;

			CloseWindowRequest = new InteractionRequest<Notification>();

			ActivateCommand = new AsyncReactiveCommand();
			CancelCommand = new ReactiveCommand();
			ProductKeyParts1 = new ReactiveProperty<string>();
			ProductKeyParts2 = new ReactiveProperty<string>();
			ProductKeyParts3 = new ReactiveProperty<string>();
			ProductKeyParts4 = new ReactiveProperty<string>();
			ProductKeyParts5 = new ReactiveProperty<string>();

			RpMessage = new ReactiveProperty<string>();
			RpErrorMessage = new ReactiveProperty<string>();
			RpIsBusy = new ReactiveProperty<bool>();

			// Each handler runs on every value change, including changes the handler makes itself,
			// so an assignment inside a handler re-enters it; that is how overflow cascades from
			// box to box.
			ProductKeyParts1.PropertyChanged += ProductKeyParts1_Changed;
			ProductKeyParts2.PropertyChanged += ProductKeyParts2_Changed;
			ProductKeyParts3.PropertyChanged += ProductKeyParts3_Changed;
			ProductKeyParts4.PropertyChanged += ProductKeyParts4_Changed;
			ProductKeyParts5.PropertyChanged += ProductKeyParts5_Changed;

			ActivateCommand.Subscribe(Activate);
			CancelCommand.Subscribe(Close);
		}

		/// <summary>
		/// Example: pasting ABCDE-FGHIJ-KLMNO-PQRST-UVWXY here first removes the dashes, leaving 25
		/// characters. The box keeps ABCDE and, if box 2 is empty, box 2 gets the other 20. Box 2's
		/// own handler keeps five and passes 15 on, and so on until box 5 drops anything past five.
		/// </summary>
		private void ProductKeyParts1_Changed(object sender, PropertyChangedEventArgs e)
		{
			ProductKeyParts1.Value = ProductKeyParts1.Value.Replace("-", "");
			if (ProductKeyParts1.Value.Count() > 5)
			{
				var tmp = ProductKeyParts1.Value;
				ProductKeyParts1.Value = tmp.Substring(0, 5);
				// Only an empty neighbour receives the overflow, so editing one box never
				// overwrites text already in the next one; the surplus is then simply dropped.
				if (string.IsNullOrEmpty(ProductKeyParts2.Value))
				{
					var ov = tmp.Substring(5);
					ProductKeyParts2.Value = ov;
				}
			}
		}
		private void ProductKeyParts2_Changed(object sender, PropertyChangedEventArgs e)
		{
			ProductKeyParts2.Value = ProductKeyParts2.Value.Replace("-", "");
			if (ProductKeyParts2.Value.Count() > 5)
			{
				var tmp = ProductKeyParts2.Value;
				ProductKeyParts2.Value = tmp.Substring(0, 5);
				if (string.IsNullOrEmpty(ProductKeyParts3.Value))
				{
					var ov = tmp.Substring(5);
					ProductKeyParts3.Value = ov;
				}
			}
		}
		private void ProductKeyParts3_Changed(object sender, PropertyChangedEventArgs e)
		{
			ProductKeyParts3.Value = ProductKeyParts3.Value.Replace("-", "");
			if (ProductKeyParts3.Value.Count() > 5)
			{
				var tmp = ProductKeyParts3.Value;
				ProductKeyParts3.Value = tmp.Substring(0, 5);
				if (string.IsNullOrEmpty(ProductKeyParts4.Value))
				{
					var ov = tmp.Substring(5);
					ProductKeyParts4.Value = ov;
				}
			}
		}
		private void ProductKeyParts4_Changed(object sender, PropertyChangedEventArgs e)
		{
			ProductKeyParts4.Value = ProductKeyParts4.Value.Replace("-", "");
			if (ProductKeyParts4.Value.Count() > 5)
			{
				var tmp = ProductKeyParts4.Value;
				ProductKeyParts4.Value = tmp.Substring(0, 5);
				if (string.IsNullOrEmpty(ProductKeyParts5.Value))
				{
					var ov = tmp.Substring(5);
					ProductKeyParts5.Value = ov;
				}
			}
		}
		private void ProductKeyParts5_Changed(object sender, PropertyChangedEventArgs e)
		{
			ProductKeyParts5.Value = ProductKeyParts5.Value.Replace("-", "");
			// Box 5 is the last box, so its surplus is cut off and not passed on.
			if (ProductKeyParts5.Value.Count() > 5)
			{
				ProductKeyParts5.Value = ProductKeyParts5.Value.Substring(0, 5);
			}
		}

		private async Task Activate()
		{
			RpErrorMessage.Value = "";
			RpMessage.Value = "";

			// プロダクトキーの組み立て
			var keyList = new List<string?>() { ProductKeyParts1.Value, ProductKeyParts2.Value, ProductKeyParts3.Value, ProductKeyParts4.Value, ProductKeyParts5.Value };
			// Each part must be exactly five characters long; an empty box or one never set (null)
			// also fails, because null?.Length compares unequal to 5.
			if (keyList.Any(x => x?.Length != 5))
			{
				RpErrorMessage.Value = "プロダクトキーの入力が不正です。";
				return;
			}
			// The joined key is 25 characters with no separators, e.g. ABCDEFGHIJKLMNOPQRSTUVWXY.
			string productKey = string.Concat(keyList);

			RpIsBusy.Value = true;
			try
			{
				await LicenseManager.Activate(productKey);

				// This runs only after LicenseManager.Activate returns, since that method throws
				// on any failure.
				var v = new VersionResetModel(Logger);
				v.ResetVersion("PrivizoData");

				// Busy is cleared before the two-second pause so the success message shows while
				// the dialog waits to close.
				RpIsBusy.Value = false;
				RpMessage.Value = "認証に成功しました。";

				await Task.Delay(2000);
				Close();
			}
			catch (InitializeException ex)
			{
				// InitializeException carries a message meant for the user and is shown as is; any
				// other exception is logged with the key and replaced by a generic failure text.
				RpErrorMessage.Value = ex.Message;
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "ライセンス認証に失敗 プロダクトキー=" + productKey);
				RpErrorMessage.Value = "ライセンス認証に失敗しました。";
			}
			finally
			{
				RpIsBusy.Value = false;
			}
		}
		private void Close()
		{
			// Content true travels with the close request to whatever handles CloseWindowRequest
			// in the view.
			CloseWindowRequest.Raise(new Notification() { Content = true });
		}
	}
}
