/*
 * Records one price year chosen by the caller, together with its unit price district and the link
 * from the orderer to that district, in the license database. Update fetches the license district
 * for the product key, then upserts the orderer-district link, the district as described in the
 * web response, and finally the supplied year with its IsOldData flag overridden. All three writes
 * share the transaction that the base class commits or rolls back as one.
 */
using AutoMapper;
using Privizo.SQLite.Dao;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.WebAPI.Entities.Licenses;
using Privizo.WebClient;
using System;
using System.Data.SQLite;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Privizo.Updater
{
    /// <summary>
    /// 単価種別情報を更新（履歴データ）するクラス
    /// </summary>
    public class UnitPriceKindUpdaterForOldDataDownload : UpdaterBase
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

        private readonly string productKey;
        private readonly string ordererCode;
        private readonly string unitPriceDistrictCode;
        /// <summary>
        /// The year comes from the caller as given; Update maps it without checking it against the
        /// web response.
        /// </summary>
        private readonly UnitPriceYearsEntity TargetYear;
        private readonly bool IsOldData;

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
        public UnitPriceKindUpdaterForOldDataDownload(UpdaterConfiguration config, string productKey, string ordererCode, string unitPriceDistrictCode, UnitPriceYearsEntity targetYear, bool isOldData) : base(config)
        {
            this.productKey = productKey;
            this.ordererCode = ordererCode;
            this.unitPriceDistrictCode = unitPriceDistrictCode;
            this.TargetYear = targetYear;
            this.IsOldData = isOldData;
        }

        #endregion

        #region メソッド

        /// <summary>
        /// DBの更新時処理をいう実装する
        /// </summary>
        protected async override Task Update(SQLiteConnection connection, SQLiteTransaction transaction, CancellationToken cancellationToken)
        {
            // 新規でダウンロードした単価地区情報に紐づいた発注者コード・単価地区コードを登録する
            var locator = await Api<LicenseConnection>().GetLicenseDistrict(productKey);
            // Cancellation is checked only here, after the request; the three upserts that follow
            // run to the end.
            cancellationToken.ThrowIfCancellationRequested();

            // 発注者単価地区情報を登録する
            var ordererToPriceDistrict = new OrdererToUnitPriceDistrictDao(connection, transaction);
            var tmp = new OrdererToUnitPriceDistrictDBEntity() { OrdererCode = ordererCode, UnitPriceDistrictCode = unitPriceDistrictCode };
            ordererToPriceDistrict.Upsert(tmp);

            // 単価地区情報を登録する
            var unitPriceDistrict = new UnitPriceDistrictDao(connection, transaction);
            // First throws when the orderer code or the district code is absent from the response.
            // That exception is not the retried request exception, so the base class rolls back
            // the link upserted just before and passes the exception on.
            var wWebUnitPriceDistrict = mapper.Map<UnitPriceDistrictDBEntity>(locator.Orderers.First(x=>x.OrdererCode == ordererCode).UnitPriceDistricts.First(x => x.UnitPriceDistrictCode == unitPriceDistrictCode));
            unitPriceDistrict.Upsert(wWebUnitPriceDistrict);

            // 単価年度情報を登録する
            var unitPriceYear = new UnitPriceYearsDao(connection, transaction);
            var wWebYear = mapper.Map<UnitPriceYearsDBEntity>(TargetYear);
            // The constructor flag replaces whatever the mapped year carried, so the same year can
            // be stored either as old data or not.
            wWebYear.IsOldData = IsOldData;
            unitPriceYear.Upsert(wWebYear);
        }
        #endregion
    }
}
