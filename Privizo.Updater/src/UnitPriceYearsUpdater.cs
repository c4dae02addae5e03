/*
 * Refreshes the price years stored in the license database from the web license district data for
 * one product key, then extends the local auto-download settings. It reads the settings' license
 * districts, orderers and unit price districts once, walks the web response orderer by orderer and
 * district by district, and upserts price years through DAOs on the transaction the base class
 * supplies. Orderers and unit price districts not yet in the settings are collected during the
 * walk and inserted only after the whole walk has finished without an exception.
 */
using AutoMapper;
using Privizo.SQLite;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.WebAPI.Entities;
using Privizo.WebAPI.Entities.Licenses;
using Privizo.WebClient;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    /// <summary>
    /// 単価年度情報を更新するクラス
    /// </summary>
    public class UnitPriceYearsUpdater : UpdaterBase
    {
        #region フィールド

        /// <summary>マッパー</summary>
        private static readonly IMapper mapper = new MapperConfiguration(cfg =>
        {
            cfg.CreateMap<LicenseDistrictEntity, LicenseDistrictDBEntity>();
            cfg.CreateMap<OrdererEntity, OrdererDBEntity>();
            cfg.CreateMap<UnitPriceDistrictEntity, UnitPriceDistrictDBEntity>();
            cfg.CreateMap<UnitPriceYearsEntity, UnitPriceYearsDBEntity>();
        }).CreateMapper();

        /// <summary>製品キー</summary>
        private readonly string productKey;

        #endregion

        #region プロパティ
        /// <summary>
        /// DBファイルへの相対パスを取得する
        /// </summary>
        protected override string RelativeDatabasePath => DBFilePath.GetLicense();

        /// <summary>
        /// 更新機のモードを取得する
        /// </summary>
        protected override UpdaterBase.UpdateMode Mode { get; } = UpdaterBase.UpdateMode.UpdateInsert;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// インスタンスを生成する
        /// </summary>
        /// <param name="config">更新機設定</param>
        public UnitPriceYearsUpdater(UpdaterConfiguration config, string productKey) : base(config)
        {
            this.productKey = productKey;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// DBの更新時処理をいう実装する
        /// </summary>
        protected async override Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            // A new web connection is made on every call, so each retry from the base class starts
            // with a fresh one.
            var api = this.Api<LicenseConnection>();

            cancellationToken.ThrowIfCancellationRequested();

            using (var autoDownloadSettingDBLibray = new AutoDownloadSettingDBLibrary())
            {
                // 全ての販売権地域を取得する
                var tAutoDownloadSettingsLicenseDistricts = autoDownloadSettingDBLibray.SelectAllLicenseDistricts();

                // 全ての発注機関を取得する
                var tAutoDownloadSettingsOrderers = autoDownloadSettingDBLibray.SelectAllOrderers();

                // 全ての単価地区を取得する
                var tAutoDownloadSettingsUnitPriceDistricts = autoDownloadSettingDBLibray.SelectAllUnitPriceDistricts();

                // 更新用リスト
                List<AutoDownloadSettingOrdererDBEntity> autoDownloadSettingOrdererUpdateList = new List<AutoDownloadSettingOrdererDBEntity>();
                // Both lists start empty on every call, so a retried run queues from scratch and a
                // failed attempt inserts nothing into the settings.
                List<AutoDownloadSettingUnitPriceDistrictDBEntity> autoDownloadSettingUnitPriceDistrictUpdateList = new List<AutoDownloadSettingUnitPriceDistrictDBEntity>();

                // 販売権地域情報を取得する
                var district = await api.GetLicenseDistrict(productKey);

                foreach (OrdererEntity orderer in district.Orderers)
                {
                    foreach (UnitPriceDistrictEntity unitPriceDistrict in orderer.UnitPriceDistricts)
                    {
                        // The district is skipped only when its license district, orderer and unit
                        // price district codes are all absent from the settings. A match on any
                        // one of the three lets it through; for example, settings that hold only
                        // the orderer's code let every district of that orderer be processed.
                        if(!tAutoDownloadSettingsLicenseDistricts.Any(x => x.LicenseDistrictCode == district.LicenseDistrictCode) &&
                             !tAutoDownloadSettingsOrderers.Any(x=>x.OrdererCode == orderer.OrdererCode) &&
                             !tAutoDownloadSettingsUnitPriceDistricts.Any(x => x.UnitPriceDistrictCode == unitPriceDistrict.UnitPriceDistrictCode))
                        {
                            // リストに含まれてなかったら次に行く
                            continue;
                        }

                        // Only years whose IsDownloadTarget is 1 are written, each through a DAO
                        // on the shared connection and transaction, so the base class commits or
                        // rolls them back together.
                        foreach (UnitPriceYearsEntity unitPriceYear in unitPriceDistrict.UnitPriceYears.Where(x => x.IsDownloadTarget == 1))
                        {
                            cancellationToken.ThrowIfCancellationRequested();

                            // 年度情報を更新する
                            var wYear = new UnitPriceYearsDao(connection, transaction);
                            var wWebYear = mapper.Map<UnitPriceYearsDBEntity>(unitPriceYear);
                            wYear.Upsert(wWebYear);
                        }
                        using (var library = new UnitPriceYearsDBLibrary())
                        {
                            // ローカル更新情報が存在しない場合は行わない
                            var tLocalMaxRev = library.Select(unitPriceDistrict.UnitPriceDistrictCode).GroupBy(x => new { x.UnitPriceDistrictCode, x.UnitPriceYear, x.UnitPriceMonth }).Select(y => y.OrderByDescending(z => z.UnitPriceRevision).First());
                            foreach (UnitPriceYearsDBEntity wLocalMaxRev in tLocalMaxRev)
                            {


                                // Takes the highest-revision web entry with the same year and
                                // month as the kept local row, or null when there is none; this
                                // search ignores IsDownloadTarget.
                                var webYearRev = unitPriceDistrict.UnitPriceYears.Where(x => x.UnitPriceYear == wLocalMaxRev.UnitPriceYear && x.UnitPriceMonth == wLocalMaxRev.UnitPriceMonth).OrderByDescending(x => x.UnitPriceRevision).FirstOrDefault();
                                // True when no local row for that year and month has IsOldData
                                // false, that is, when all of them are old data.
                                bool wIsHaveHistory = !library.Select(wLocalMaxRev.UnitPriceDistrictCode, wLocalMaxRev.UnitPriceYear, wLocalMaxRev.UnitPriceMonth).Any(x => !x.IsOldData);

                                // Upserts only when the web has a match, its revision is strictly
                                // higher than the local maximum, and at least one local row for
                                // that year and month is not old data. Example: local rev 2 with
                                // IsOldData false and web rev 3 writes rev 3, while equal
                                // revisions or only old-data rows write nothing.
                                if (!(webYearRev is null) && !(wLocalMaxRev.UnitPriceRevision >= webYearRev.UnitPriceRevision) && !wIsHaveHistory)
                                {
                                    cancellationToken.ThrowIfCancellationRequested();

                                    // 年度情報を更新する
                                    var wYear = new UnitPriceYearsDao(connection, transaction);
                                    var wWebYear = mapper.Map<UnitPriceYearsDBEntity>(webYearRev);
                                    wYear.Upsert(wWebYear);
                                }
                            }
                        }

                        // Compares against the snapshot read at the start, which this loop never
                        // adds to, so a code reached under two orderers is queued twice.
                        if (!tAutoDownloadSettingsUnitPriceDistricts.Any(y => y.UnitPriceDistrictCode == unitPriceDistrict.UnitPriceDistrictCode))
                        {
                            // 新規に単価年度情報をインポートした場合はダウンロード設定に追加
                            AutoDownloadSettingUnitPriceDistrictDBEntity tAutoDownloadSettingUnitPriceDistrictDBEntity = new AutoDownloadSettingUnitPriceDistrictDBEntity();
                            tAutoDownloadSettingUnitPriceDistrictDBEntity.UnitPriceDistrictCode = unitPriceDistrict.UnitPriceDistrictCode;
                            tAutoDownloadSettingUnitPriceDistrictDBEntity.UnitPriceDistrictName = unitPriceDistrict.UnitPriceDistrictName;
                            autoDownloadSettingUnitPriceDistrictUpdateList.Add(tAutoDownloadSettingUnitPriceDistrictDBEntity);
                        }
                    }

                    // Runs once per orderer after its districts: the orderer is queued only when
                    // the license district is already in the settings and the orderer is not.
                    if (tAutoDownloadSettingsLicenseDistricts.Any(x => x.LicenseDistrictCode == district.LicenseDistrictCode) &&
                             !tAutoDownloadSettingsOrderers.Any(x => x.OrdererCode == orderer.OrdererCode))
                    {
                        // 新規に単価年度情報をインポートした場合はダウンロード設定に追加
                        AutoDownloadSettingOrdererDBEntity tAutoDownloadSettingOrdererDBEntity = new AutoDownloadSettingOrdererDBEntity();
                        tAutoDownloadSettingOrdererDBEntity.OrdererCode = orderer.OrdererCode;
                        tAutoDownloadSettingOrdererDBEntity.OrdererName = orderer.OrdererName;
                        autoDownloadSettingOrdererUpdateList.Add(tAutoDownloadSettingOrdererDBEntity);
                    }

                }
                // These inserts go through the settings library, which is not handed the
                // connection or transaction used for the price-year upserts.
                autoDownloadSettingDBLibray.InsertOrderers(autoDownloadSettingOrdererUpdateList);
                autoDownloadSettingDBLibray.InsertUnitPriceDistricts(autoDownloadSettingUnitPriceDistrictUpdateList);
            }
        }
        #endregion
    }
}
