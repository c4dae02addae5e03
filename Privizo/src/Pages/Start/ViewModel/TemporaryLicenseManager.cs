/*
 * Determines whether a temporary license is valid today. LoadTemporaryLicense reads the
 * system-kind product keys from the product-key database and asks a TemporaryLicenseReader, opened
 * on the temporary license file, for a validity term under each key; the first key that yields a
 * term sets the start and end dates. HasValidTemporaryLicense then checks ConfirmDate against
 * those dates.
 */
using Privizo.SQLite.CodeFirst.DBContexts;
using Privizo.SQLite.DBFiles;
using Privizo.Types;
using Microsoft.Practices.Unity;
using NLog;
using Privizo.TemporaryLicense;
using Privizo.TemporaryLicense.Databases;
using Privizo.TemporaryLicense.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Entity;
using Privizo.SQLite.CodeFirst.DBEntities;

namespace Privizo.Pages.Start.ViewModel
{
    public class TemporaryLicenseManager
    {
        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Fixed to the day the manager was created, so a long-lived instance keeps comparing
        /// against that day.
        /// </summary>
        public DateTime ConfirmDate { get; } = DateTime.Today;

        public DateTime? TemporaryValidStartDate { get; private set; }
        public DateTime? TemporaryValidEndDate { get; private set; }

        /// <summary>
        /// Both bounds must be set and both are inclusive: a term starting and ending on
        /// ConfirmDate is valid, while one that ended the day before is not.
        /// </summary>
        public bool HasValidTemporaryLicense
        {
            get
            {
                return TemporaryValidStartDate != null &&
                       TemporaryValidEndDate != null &&
                       TemporaryValidStartDate <= this.ConfirmDate &&
                       this.ConfirmDate <= TemporaryValidEndDate;
            }
        }

        public bool IsStartAtTemporaryLicenseMode { get; set; }

        public TemporaryLicenseManager(ILogger logger)
        {
            this.Logger = logger;
        }

        /// <summary>
        /// The dates are cleared first, so a missing file, no system keys or any failure leaves no
        /// valid license. When keys exist but none gives a term, the thrown exception is caught
        /// below and only logged; no exception leaves this method.
        /// </summary>
        public async Task LoadTemporaryLicense()
        {
            this.TemporaryValidStartDate = null;
            this.TemporaryValidEndDate = null;

            try
            {
                var filePath = new TemporaryLicenseDBFile().DatabaseFilePath;
                if (!File.Exists(filePath))
                {
                    this.Logger.Info($"一時ライセンスファイル無し {filePath}");
                    return;
                }

                IEnumerable<ProductKeyDBEntity> productKeyEntities;
                using (var ctx = new ProductKeyDBContext())
                {
                    productKeyEntities = await ctx.ProductKeys.Where(x => x.LicenseKind == LicenseKind.System).ToArrayAsync();
                }

                if (productKeyEntities == null || !productKeyEntities.Any())
                {
                    return;
                }

                var reader = new TemporaryLicenseReader(filePath);
                foreach (var productKeyEntity in productKeyEntities)
                {
                    var term = reader.Read(productKeyEntity.ProductKey);
                    if (term != null)
                    {
                        this.TemporaryValidStartDate = term.StartDate;
                        this.TemporaryValidEndDate = term.EndDate;
                        return;
                    }
                }

                throw new IllegalTemporaryLicenseFileException("不正な一時ライセンスファイルです。");
            }
            catch (IllegalTemporaryLicenseFileException e)
            {
                this.Logger.Error(e);
            }
            catch (IllegalTemporaryLicenseDataException e)
            {
                this.Logger.Error(e);
            }
            catch (Exception e)
            {
                this.Logger.Error(e);
            }
        }
    }
}
