/*
 * Shows the stored system and data licenses and lets the user add one through the activation
 * dialog, release selected ones, or continue. Initialize reloads everything from LicenseManager
 * and runs again after an add or a release, so the list mirrors LicenseManager's last load.
 * Complete allows navigation to the initialize view only when exactly one valid system license is
 * listed. It marks that navigation when the list differs from the first load. Busy and message
 * properties report progress and errors to the view.
 */
using System;
using System.Linq;
using Privizo.Common.Utility;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Practices.ServiceLocation;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;
using Prism.Regions;
using Reactive.Bindings;
using NLog;
using Privizo.Common;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.CodeFirst.DBEntities;
using Privizo.ViewModel.Common;
using System.Reactive.Linq;
using System.Windows.Data;
using Privizo.Pages.Start.View;

namespace Privizo.Pages.Start.ViewModel
{
	public partial class LicenseListViewModel : BindableBase, INavigationAware
	{
		private IServiceLocator ServiceLocator { get; }
		private ILogger Logger { get; }
		private IRegionManager RegionManager { get; }
		private LicenseManager LicenseManager { get; }

		public InteractionRequest<MessageBoxConfirmation> ShowMessageRequest { get; } = new InteractionRequest<MessageBoxConfirmation>();
		public InteractionRequest<Confirmation> OpenLicenseActivationRequest { get; } = new InteractionRequest<Confirmation>();

		public ReactiveCommand AddCommand { get; } = new ReactiveCommand();
		public ReactiveCommand DeactivateCommand { get; } = new ReactiveCommand();
		public ReactiveCommand CompleteCommand { get; } = new ReactiveCommand();

		public ReactiveProperty<string> RpMessage { get; } = new ReactiveProperty<string>();
		public ReactiveProperty<bool> RpIsBusy { get; } = new ReactiveProperty<bool>();

		public ObservableCollection<LicenseViewModel> Licenses { get; } = new ObservableCollection<LicenseViewModel>();

		/// <summary>
		/// Items from each load are appended here and never removed, so after any reload this list
		/// holds more entries than Licenses; Complete compares the two lists.
		/// </summary>
		private List<LicenseViewModel>? InitialStateLicenses;

		[Obsolete("デザイン用")]
		public LicenseListViewModel()
		{
		}

		public LicenseListViewModel(IServiceLocator serviceLocator, ILogger logger, IRegionManager regionManager, LicenseManager licenseManager)
		{
			ServiceLocator = serviceLocator;
			Logger = logger;
			RegionManager = regionManager;
			LicenseManager = licenseManager;

			AddCommand.Subscribe(Add);
			DeactivateCommand.Subscribe(DeActivate);
			CompleteCommand.Subscribe(Complete);

			// Registers a lock object with WPF so the bound collection can be updated from threads
			// other than the UI thread.
			BindingOperations.EnableCollectionSynchronization(Licenses, new object());

			// Loading starts without being awaited, so the constructor returns while licenses are
			// still being fetched and RpIsBusy is true.
			Initialize();
		}

		private async Task Initialize()
		{
			RpIsBusy.Value = true;
			RpMessage.Value = "";

			// The list is cleared first, so a failed load leaves it empty instead of showing stale
			// entries.
			Licenses.Clear();

			try
			{
				await LicenseManager.LoadLicense();
				// System licenses are listed before data licenses, each group in LicenseManager's
				// stored order.
				Licenses.AddRange(LicenseManager.SystemLicenses.Select(x => new LicenseViewModel(x)));
				Licenses.AddRange(LicenseManager.DataLicenses.Select(x => new LicenseViewModel(x)));

				if (InitialStateLicenses == null)
				{
					InitialStateLicenses = new List<LicenseViewModel>();
				}
				InitialStateLicenses.AddRange(Licenses);
			}
			catch (Exception ex)
			{
				Logger.Error(ex, "ライセンス一覧の表示で例外");
				RpMessage.Value = "一覧の表示に失敗しました。";
			}
			finally
			{
				RpIsBusy.Value = false;
			}
		}

		private void Add()
		{
			var vm = ServiceLocator.GetInstance<LicenseActivationViewModel>();

			// The dialog gets a fresh activation view model, and the list is reloaded only when
			// the dialog reports Confirmed.
			OpenLicenseActivationRequest.Raise(new Confirmation() { Content = vm }, async conf =>
				{
					if (conf.Confirmed)
					{
						await Initialize();
					}
				});
		}
		private void DeActivate()
		{
			// The selection is copied to an array before the dialog opens, so the set of keys to
			// release is fixed at this point.
			var licenses = Licenses.Where(x => x.RpIsSelected.Value).ToArray();
			if (!licenses.Any())
			{
				RpMessage.Value = "ライセンスを選択してください。";
				return;
			}

			RpMessage.Value = "";

			ShowMessageRequest.Raise(new MessageBoxConfirmation()
			{
				Content = "認証を解除してもよろしいですか？",
				Title = "確認",
				Button = MessageBoxButton.OKCancel,
				Icon = MessageBoxImage.Question
			},
			async conf =>
			{
				if (conf.Confirmed)
				{
					RpIsBusy.Value = true;

					string productKey = "";
					try
					{
						// Keys are released one at a time, and productKey tracks the current key
						// so a failure logs which one broke. Keys released before the failure stay
						// released.
						foreach (var x in licenses)
						{
							productKey = x.ProductKey;
							await LicenseManager.Deactivate(x.ProductKey);
						}

						var v = new VersionResetModel(Logger);
						v.ResetVersion("PrivizoData");

						// The list is reloaded after releasing so removed licenses drop out and
						// the validity checks in Complete see current data.
						await Initialize();
					}
					catch (InitializeException ex)
					{
						RpMessage.Value = ex.Message;
					}
					catch (Exception ex)
					{
						Logger.Error(ex, "ライセンス認証解除に失敗 プロダクトキー=" + productKey);
						RpMessage.Value = "ライセンス認証解除に失敗しました。";
					}
					finally
					{
						RpIsBusy.Value = false;
					}
				}
			});
		}

		private void Complete()
		{
			// Example: one valid and one invalid system license pass both checks, two valid ones
			// fail the second check, and a list with only data licenses fails this first one.
			if (!Licenses.Any(x => x.LicenseKind == Privizo.Types.LicenseKind.System && x.LicenseStatus == Privizo.Types.LicenseStatus.Valid))
			{
				RpMessage.Value = "有効なシステムライセンスがありません。";
				return;
			}

			if (Licenses.Count(x => x.LicenseKind == Privizo.Types.LicenseKind.System && x.LicenseStatus == Privizo.Types.LicenseStatus.Valid) > 1)
			{
				RpMessage.Value = "有効なシステムライセンスが複数あります。不要なライセンスは解除してください。";
				return;
			}

			var p = new NavigationParameters();
			// LicenseViewModel declares no equality of its own, and each load creates new objects,
			// so any reload after the first makes these lists differ and sets IsFromLicense.
			if (!InitialStateLicenses!.SequenceEqual(Licenses))
			{
				p.Add("IsFromLicense", true);
			}

			RegionManager.RequestNavigate(ViewRegions.MainViewFull, nameof(InitializeView), p);
		}

		public bool IsNavigationTarget(NavigationContext navigationContext)
		{
			// Returning false makes Prism create a new instance for each navigation here instead
			// of reusing this one.
			return false;
		}

		public void OnNavigatedFrom(NavigationContext navigationContext)
		{

		}

		public void OnNavigatedTo(NavigationContext navigationContext)
		{
			// Shows a message passed in by the navigating page under InitialMessage, or clears the
			// message when none was given.
			RpMessage.Value = (navigationContext.Parameters["InitialMessage"] as string) ?? "";
		}

		private async void crp(Confirmation conf)
		{
			if (conf.Confirmed)
			{
				await Initialize();
			}
		}

		public class LicenseViewModel : BindableBase
		{
			public ReactiveProperty<bool> RpIsSelected { get; } = new ReactiveProperty<bool>();

			public LicenseViewModel(LicenseManager.PrivizoLicense license)
			{
				ProductKey = license.ProductKey;
				LicenseKind = license.LicenseKind;
				LicenseStatus = license.LicenseStatus;
				ValidStartDate = license.ValidStartDate;
				ValidEndDate = license.ValidEndDate;
			}

			public string ProductKey { get; }
			public Privizo.Types.LicenseKind LicenseKind { get; }
			public Privizo.Types.LicenseStatus LicenseStatus { get; }
			public DateTime? ValidStartDate { get; }
			public DateTime? ValidEndDate { get; }
		}
	}
}
