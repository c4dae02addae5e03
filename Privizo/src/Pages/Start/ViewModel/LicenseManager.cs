/*
 * Keeps the license state for this installation: product keys stored in the local
 * ProductKeyDBContext, each checked against the license server together with the drive GUID.
 * LoadLicense rebuilds SystemLicenses, DataLicenses and the chosen SystemLicense from those
 * checks. Activate and Deactivate change a key on the server first, then add or remove its local
 * row. Failures reach callers as InitializeException, whose message is meant for display. The
 * derived properties read the results of the last LoadLicense call.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Privizo.WebClient;
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.Client.Hardware;
using NLog;
using Microsoft.Practices.Unity;
using Reactive.Bindings;
using System.Data.Entity;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.Pages.Start.ViewModel
{
	public class LicenseManager
	{
		[Dependency]
		public ILogger Logger { get; set; } = null!;

		public bool HasMultiSystemLicense { get; private set; }
		public PrivizoLicense? SystemLicense { get; private set; }
		public IReadOnlyList<PrivizoLicense> SystemLicenses { get; private set; } = null!;
		/// <summary>
		/// True only when a valid system license was found; a null SystemLicense gives false.
		/// </summary>
		public bool HasValidSystemLicense => SystemLicense?.LicenseStatus == Privizo.Types.LicenseStatus.Valid;

		public IReadOnlyList<PrivizoLicense> DataLicenses { get; private set; } = null!;
		public bool HasValidDataLicense => DataLicenses.Any(x => x.LicenseStatus == Privizo.Types.LicenseStatus.Valid);
		public IEnumerable<PrivizoLicense> ValidDataLicenses => DataLicenses.Where(x => x.LicenseStatus == Privizo.Types.LicenseStatus.Valid);

		public string? ProductKey => SystemLicense?.ProductKey;

		public class PrivizoLicense
		{
			public PrivizoLicense(string productKey, Privizo.Types.LicenseKind licenseKind, Privizo.Types.LicenseStatus licenseStatus, DateTime validStartDate, DateTime? validEndDate)
			{
				ProductKey = productKey;
				LicenseKind = licenseKind;
				LicenseStatus = licenseStatus;
				ValidStartDate = validStartDate;
				ValidEndDate = validEndDate;
			}

			public string ProductKey { get; }
			public Privizo.Types.LicenseKind LicenseKind { get; }
			public Privizo.Types.LicenseStatus LicenseStatus { get; }
			public DateTime ValidStartDate { get; }
			public DateTime? ValidEndDate { get; }

			public override string ToString()
			{
				return $"{ProductKey} {LicenseStatus}";
			}
		}

		/// <summary>
		/// Fixed to the day this instance was created.
		/// </summary>
		public DateTime ConfirmDate { get; } = DateTime.Today;

		public async Task LoadLicense()
		{
			// Cleared before loading so a failed load leaves no chosen system license and no data
			// list from an earlier load.
			SystemLicense = null;
			DataLicenses = null!;

			IList<string> productKeys;
			using (var ctx = new ProductKeyDBContext())
			{
				// The database read sits outside the try below, so its exceptions pass through
				// unwrapped.
				productKeys = await ctx.ProductKeys.Select(p => p.ProductKey).ToListAsync();
			}

			var licenses = new List<PrivizoLicense>();
			try
			{
				foreach (var key in productKeys)
				{
					PrivizoLicense license;
					var conn = new LicenseConnection();
					try
					{
						var result = await conn.StartUsingLicense(key, HardDiskDrive.DriveGUID);
						license = new PrivizoLicense(key, result.LicenseKind, result.Status, result.ValidStartDate, result.ValidEndDate);
					}
					catch (ApiRequestException ex) when (ex.StatusCode == System.Net.HttpStatusCode.Unauthorized)
					{
						Logger.Info($"認証失敗 プロダクトキー:{key} メッセージ:{ex.StatusCode}");
						// A key the server rejects with 401 is kept as an invalid System license
						// with a MinValue start date, so it still appears in the list and can be
						// released.
						license = new PrivizoLicense(key, Privizo.Types.LicenseKind.System, Privizo.Types.LicenseStatus.Invalid, DateTime.MinValue, null);
					}
					licenses.Add(license);
				}
			}
			catch (Exception ex)
			{
				// Any other failure, including other HTTP errors, aborts the whole load and keeps
				// none of the results.
				Logger.Error(ex);
				// API呼び出しでのエラーはここでキャッチすること
				throw new InitializeException("システムライセンス確認で異常が発生しました。", ex);
			}

			SystemLicenses = licenses.Where(x => x.LicenseKind == Privizo.Types.LicenseKind.System).ToList().AsReadOnly();
			// Example: with stored keys A and B as valid system licenses and C as a valid data
			// license, HasMultiSystemLicense is true, SystemLicense is A (the first valid one in
			// stored order) and DataLicenses holds C.
			HasMultiSystemLicense = SystemLicenses.Count(x => x.LicenseStatus == Privizo.Types.LicenseStatus.Valid) > 1;
			SystemLicense = SystemLicenses.FirstOrDefault(x => x.LicenseStatus == Privizo.Types.LicenseStatus.Valid);
			DataLicenses = licenses.Where(x => x.LicenseKind == Privizo.Types.LicenseKind.Data).ToList().AsReadOnly();
		}

		/// <summary>
		///ライセンス認証
		/// </summary>
		public async Task Activate(string productKey)
		{
			var conn = new LicenseConnection();
			try
			{
				var result = await conn.ActivateLicense(productKey, HardDiskDrive.DriveGUID);
				// When the server rejects the activation, its message becomes the exception text
				// and nothing is stored locally.
				if (!result.IsSuccess)
				{
					throw new InitializeException(result.Message);
				}

				using (var dbContext = new ProductKeyDBContext())
				{
					dbContext.ProductKeys.Add(new ProductKeyDBEntity(productKey, result.LicenseKind));
					await dbContext.SaveChangesAsync();
				}
			}
			catch (InitializeException)
			{
				// Rethrown unchanged so the server's message reaches the dialog instead of the
				// generic one below.
				throw;
			}
			catch (Exception ex)
			{
				Logger.Debug(ex, "ライセンス認証中に例外");
				throw new InitializeException("ライセンス認証中に異常が発生しました。");
			}
		}

		/// <summary>
		///ライセンス認証解除
		/// </summary>
		public async Task Deactivate(string productKey)
		{
			var conn = new LicenseConnection();
			try
			{
				// The server release comes first; if it throws, the local row is kept.
				await conn.DeactivateLicense(productKey);

				using (var dbContext = new ProductKeyDBContext())
				{
					dbContext.ProductKeys.Remove(dbContext.ProductKeys.Where(x => x.ProductKey == productKey).FirstOrDefault());
					await dbContext.SaveChangesAsync();
				}
			}
			catch (Exception ex)
			{
				Logger.Debug(ex, "ライセンス認証解除中に例外");
				throw new InitializeException("ライセンス認証解除中に異常が発生しました。");
			}
		}
	}

}
