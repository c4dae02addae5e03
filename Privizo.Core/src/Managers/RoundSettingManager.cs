/*
 * Reads the rounding rules for one construction estimate from the local SQLite tables and writes
 * them onto the RoundSetting of the ConstructionEntity it was given. SetRoundSetting is the only
 * public entry. It maps the construction's orderer code to a round setting code, then loads the
 * master row and the detail rows for that code. Each detail row is addressed by nine text category
 * columns, and the private builders look up the exact combination they need and turn it into a
 * price or quantity rounding entity. Lookups for classification, yardstick and machine operation
 * rows are mandatory and throw when a row is absent, while market unit price and unit price
 * correction fall back to empty entities.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.RoundSetting;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Core.Managers
{
    /// <summary>
    /// Works on the single construction passed to the constructor; every write goes to that
    /// object's RoundSetting, which is changed in place, so an exception partway leaves the
    /// settings assigned before it.
    /// </summary>
    public sealed class RoundSettingManager : BaseManager
    {
        /// <summary>
        /// The estimate being filled; set once by the constructor and read for its OrdererCode and
        /// RoundSetting.
        /// </summary>
        public ConstructionEntity Construction { get; private set; }

        /// <summary>
        /// Takes the estimate whose rounding settings SetRoundSetting will fill.
        /// </summary>
        public RoundSettingManager(ConstructionEntity construction)
        {
            // The reference is stored as given; it is first dereferenced when SetRoundSetting
            // reads the orderer code.
            this.Construction = construction;
        }

        /// <summary>
        /// 端数設定処理を行います
        /// </summary>
        public void SetRoundSetting()
        {
            // The code ties the orderer to one rounding set; both loads below are keyed by it, so
            // it must be fetched first.
            string roundSettingCode = GetRoundSettingCode();
            // Master flags are written before the detail rows; the detail load does not read them,
            // and each load opens its own database library.
            SetMasterRoundSettings(roundSettingCode);
            // An exception from any missing row propagates out of SetRoundSetting, since nothing
            // here catches it.
            SetMasterRoundSettingDetails(roundSettingCode);
        }

        /// <summary>
        /// 端数設定コードを取得します
        /// </summary>
        /// <returns></returns>
        private string GetRoundSettingCode()
        {
            // The library is disposed when the block ends, right after the single lookup by
            // orderer code.
            using (OrdererToRoundSettingDBLibrary library = new OrdererToRoundSettingDBLibrary())
            {
                // OrdererCode is an element wrapper; its Value is the key passed to Select.
                var dbEntity = library.Select(Construction.OrdererCode.Value);
                // An orderer with no mapping row cannot be given a rounding set, so the method
                // throws instead of returning a default code.
                if (dbEntity == null)
                {
                    throw new NullReferenceException();
                }
                // Only the RoundSettingCode column of the mapping row is used.
                return dbEntity.RoundSettingCode;
            }
        }

        /// <summary>
        /// マスタ端数設定をセットします
        /// </summary>
        /// <param name="roundSettingCode">端数設定コード</param>
        private void SetMasterRoundSettings(string roundSettingCode)
        {
            // One master row per round setting code holds the flags that are not split by category
            // columns.
            using (RoundSettingDBLibrary library = new RoundSettingDBLibrary())
            {
                // The same code that selected this master row is reused to select the detail rows.
                var dbEntity = library.Select(roundSettingCode);
                // A missing master row is fatal, like a missing orderer mapping.
                if (dbEntity == null)
                {
                    throw new NullReferenceException();
                }
                // 区分ページ端数設定
                Construction.RoundSetting.Classification.IsDivideLevel = new IsDivideLevelElement(dbEntity.IsDivideLevel);
                // その他
                Construction.RoundSetting.Other.IsAddUp1Yen = new IsAddUp1YenElement(dbEntity.IsAddUp1Yen);
                // Each master flag is wrapped in its own element type before assignment.
                Construction.RoundSetting.Other.IsRateOnlyCalculation = new IsRateOnlyCalculationElement(dbEntity.IsRateOnlyCalculation);
                // This flag uses the generic Element<bool> rather than a dedicated element class.
                Construction.RoundSetting.Other.IsEnableMultiSundryExpenseRound = new Element<bool>(dbEntity.IsEnableMultiSundryExpenseRound);
                // The direction for rounding negative amounts is copied as stored and not
                // interpreted here.
                Construction.RoundSetting.Other.MinusRoundDirection = new MinusRoundDirectionElement(dbEntity.MinusRoundDirection);
            }
        }

        /// <summary>
        /// マスタ端数設定明細をセットします
        /// </summary>
        /// <param name="roundSettingCode">端数設定コード</param>
        private void SetMasterRoundSettingDetails(string roundSettingCode)
        {
            // All detail rows for the code are read once, and every builder below filters that
            // same sequence; every use happens inside this using block, before the library is
            // disposed.
            using (RoundSettingDetailDBLibrary library = new RoundSettingDetailDBLibrary())
            {
                // Rows are not indexed, so each of the dozens of lookups below scans the sequence
                // with LINQ.
                IEnumerable<RoundSettingDetailDBEntity> dbEntities = library.Select(roundSettingCode);
                if (dbEntities.Count() < 0)
                {
                    throw new NullReferenceException();
                }

                // 区分_直接工事費タイトル行端数設定
                // 区分_直工事共通仮設費タイトル行端数設定
                SetClassificationDirectConstructionCostTitle(dbEntities);
                // The direct construction cost and common temporary cost title rows differ only in
                // category05 ('1' versus '2'), and each group reads its own divide level.
                SetClassificationCommonTemporaryCostTitle(dbEntities);

                // 区分_タイトル行端数設定
                SetClassificationTitle(dbEntities);

                // 区分_明細行端数設定
                SetClassificationDetails(dbEntities);

                // 歩掛かり_端数設定
                Construction.RoundSetting.Yardsticks.Clear();
                // Yardsticks is cleared just before, so it holds exactly these three entries in
                // the order Default, FarmingWater, TapWater; they differ only in category02 '1',
                // '2' and '3'.
                Construction.RoundSetting.Yardsticks.Add(GetYardstickDefault(dbEntities));
                Construction.RoundSetting.Yardsticks.Add(GetYardstickFarmingWater(dbEntities));
                Construction.RoundSetting.Yardsticks.Add(GetYardstickTapWater(dbEntities));

                // 機械損料歩掛かり_端数設定
                Construction.RoundSetting.MachineOperations.Clear();
                // Machine operations follow the same pattern: cleared, then three entries for
                // category02 '1' to '3' with category01 '3'.
                Construction.RoundSetting.MachineOperations.Add(GetMachineOperationDefault(dbEntities));
                Construction.RoundSetting.MachineOperations.Add(GetMachineOperationFarmingWater(dbEntities));
                // List order matches the yardstick list, so index 0 is always Default and index 2
                // TapWater after this call.
                Construction.RoundSetting.MachineOperations.Add(GetMachineOperationTapWater(dbEntities));

                // 施工パッケージ_端数設定
                Construction.RoundSetting.ConstructionPackages.Clear();
                foreach (var entity in GetConstructionPackageRoundSettings(dbEntities))
                {
                    // Package settings are added one by one, in the order the matching detail rows
                    // are returned.
                    Construction.RoundSetting.ConstructionPackages.Add(entity);
                }

                // 市場単価_端数設定
                Construction.RoundSetting.MarketUnitPrice = GetMarketUnitPriceRoundSetting(dbEntities);

                // 単価補正_端数設定
                Construction.RoundSetting.UnitPriceCorrection = GetUnitPriceCorrectionRoundSetting(dbEntities);
            }
        }

        /// <summary>
        /// 区分_直接工事費タイトル行端数設定を行います
        /// </summary>
        /// <param name="dbEntities"></param>
        private void SetClassificationDirectConstructionCostTitle(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // The divide level comes from the first row with category05 '1' and category07 '2',
            // whatever its category06, and it splits the title rows into two groups.
            int divideLevel = GetDivideLevel(dbEntities, "1");
            // The parsed level is stored on the classification settings as well as used for the
            // lookups below.
            Construction.RoundSetting.Classification.DirectConstructionCostDivideLevel = new DivideLevelElement(divideLevel);
            // The first group uses category06 equal to the level: with a level of 3, these three
            // lookups use category06 '3' and the three GreaterThan lookups use '4'.
            Construction.RoundSetting.Classification.DirectConstructionCostTitleUnitPriceLessThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "1", category06: divideLevel.ToString(), category07: "2", category08: "0", category09: "0"));
            // category07 '4' selects the sundry expense round row and '5' the sundry expense rate
            // row, the same codes every title group in this class uses.
            Construction.RoundSetting.Classification.DirectConstructionCostTitleSundryExpenseRoundLessThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "1", category06: divideLevel.ToString(), category07: "4", category08: "0", category09: "0"));
            Construction.RoundSetting.Classification.DirectConstructionCostTitleSundryExpenseRateRoundLessThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "1", category06: divideLevel.ToString(), category07: "5", category08: "0", category09: "0"));
            // divideLevel + 1 is formatted back to text, so a row set for the next level must
            // exist; without it GetRoundSettingDetail throws.
            Construction.RoundSetting.Classification.DirectConstructionCostTitleUnitPriceGreaterThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "1", category06: (divideLevel + 1).ToString(), category07: "2", category08: "0", category09: "0"));
            // Same next-level category06 as the line above, with the sundry expense round code
            // '4'.
            Construction.RoundSetting.Classification.DirectConstructionCostTitleSundryExpenseRoundGreaterThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "1", category06: (divideLevel + 1).ToString(), category07: "4", category08: "0", category09: "0"));
            Construction.RoundSetting.Classification.DirectConstructionCostTitleSundryExpenseRateRoundGreaterThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "1", category06: (divideLevel + 1).ToString(), category07: "5", category08: "0", category09: "0"));
        }

        /// <summary>
        /// 区分_直工事共通仮設費タイトル行端数設定を行います
        /// </summary>
        /// <param name="dbEntities"></param>
        private void SetClassificationCommonTemporaryCostTitle(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // Same layout as the direct construction cost titles, but with category05 '2'; the two
            // divide levels are read independently and may differ.
            int divideLevel = GetDivideLevel(dbEntities, "2");
            Construction.RoundSetting.Classification.CommonTemporaryCostDivideLevel = new DivideLevelElement(divideLevel);
            Construction.RoundSetting.Classification.CommonTemporaryCostTitleUnitPriceLessThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "2", category06: divideLevel.ToString(), category07: "2", category08: "0", category09: "0"));
            Construction.RoundSetting.Classification.CommonTemporaryCostTitleSundryExpenseRoundLessThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "2", category06: divideLevel.ToString(), category07: "4", category08: "0", category09: "0"));
            Construction.RoundSetting.Classification.CommonTemporaryCostTitleSundryExpenseRateRoundLessThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "2", category06: divideLevel.ToString(), category07: "5", category08: "0", category09: "0"));
            // With a divide level of 2, for example, these GreaterThan rows are looked up with
            // category06 '3'.
            Construction.RoundSetting.Classification.CommonTemporaryCostTitleUnitPriceGreaterThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "2", category06: (divideLevel + 1).ToString(), category07: "2", category08: "0", category09: "0"));
            Construction.RoundSetting.Classification.CommonTemporaryCostTitleSundryExpenseRoundGreaterThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "2", category06: (divideLevel + 1).ToString(), category07: "4", category08: "0", category09: "0"));
            // All six rows of this group are required, like those of the direct construction cost
            // group.
            Construction.RoundSetting.Classification.CommonTemporaryCostTitleSundryExpenseRateRoundGreaterThanDivideLevelRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "1", category05: "2", category06: (divideLevel + 1).ToString(), category07: "5", category08: "0", category09: "0"));
        }

        /// <summary>
        /// 区分_タイトル行端数設定を行います
        /// </summary>
        /// <param name="dbEntities"></param>
        private void SetClassificationTitle(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // Plain title rows use category04 '2' with category05 and category06 '0', so they
            // never match the divide-level rows, which use category04 '1'.
            Construction.RoundSetting.Classification.TitleUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "2", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0"));
            Construction.RoundSetting.Classification.TitleSundryExpenseRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "2", category05: "0", category06: "0", category07: "4", category08: "0", category09: "0"));
            // The three plain title settings reuse category07 '2', '4' and '5' for unit price,
            // sundry expense round and sundry expense rate.
            Construction.RoundSetting.Classification.TitleSundryExpenseRateRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "1", category04: "2", category05: "0", category06: "0", category07: "5", category08: "0", category09: "0"));
        }

        /// <summary>
        /// 区分_明細行端数設定を行います
        /// </summary>
        /// <param name="dbEntities"></param>
        private void SetClassificationDetails(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // Classification detail rows use category03 '2'; only unit price (category07 '2') and
            // price (category07 '3') are set, with no quantity rule.
            Construction.RoundSetting.Classification.DetailsUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "2", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0"));
            Construction.RoundSetting.Classification.DetailsPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "1", category02: "0", category03: "2", category04: "0", category05: "0", category06: "0", category07: "3", category08: "0", category09: "0"));
        }

        /// <summary>
        /// 歩掛かり「通常」を取得します
        /// </summary>
        /// <param name="dbEntities"></param>
        /// <returns></returns>
        private YardstickRoundSettingEntity GetYardstickDefault(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // category03 '1' selects the title rows and '2' the detail rows; the detail quantity
            // row is category07 '1' and goes through SetQuantityRoundSetting, so only its round
            // length and method are read.
            return new YardstickRoundSettingEntity
            {
                PriceTableType = PriceTableType.Default,
                TitleUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "1", category03: "1", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                TitleSundryExpenseRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "1", category03: "1", category04: "0", category05: "0", category06: "0", category07: "4", category08: "0", category09: "0")),
                TitleSundryExpenseRateRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "1", category03: "1", category04: "0", category05: "0", category06: "0", category07: "5", category08: "0", category09: "0")),
                DetailsQuantityRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "1", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "0", category09: "0")),
                DetailsUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "1", category03: "2", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                DetailsPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "1", category03: "2", category04: "0", category05: "0", category06: "0", category07: "3", category08: "0", category09: "0")),
            };
        }

        /// <summary>
        /// 歩掛かり「農業用水」を取得します
        /// </summary>
        /// <param name="dbEntities"></param>
        private YardstickRoundSettingEntity GetYardstickFarmingWater(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // Same six lookups as GetYardstickDefault, with category02 '2' and the FarmingWater
            // table type.
            return new YardstickRoundSettingEntity
            {
                PriceTableType = PriceTableType.FarmingWater,
                TitleUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "2", category03: "1", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                TitleSundryExpenseRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "2", category03: "1", category04: "0", category05: "0", category06: "0", category07: "4", category08: "0", category09: "0")),
                TitleSundryExpenseRateRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "2", category03: "1", category04: "0", category05: "0", category06: "0", category07: "5", category08: "0", category09: "0")),
                DetailsQuantityRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "2", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "0", category09: "0")),
                DetailsUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "2", category03: "2", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                DetailsPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "2", category03: "2", category04: "0", category05: "0", category06: "0", category07: "3", category08: "0", category09: "0")),
            };
        }

        /// <summary>
        /// 歩掛かり「特殊水道製水」を取得します
        /// </summary>
        /// <param name="dbEntities"></param>
        private YardstickRoundSettingEntity GetYardstickTapWater(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // Same six lookups with category02 '3' and the TapWater table type; every one of them
            // is required.
            return new YardstickRoundSettingEntity
            {
                PriceTableType = PriceTableType.TapWater,
                TitleUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "3", category03: "1", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                TitleSundryExpenseRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "3", category03: "1", category04: "0", category05: "0", category06: "0", category07: "4", category08: "0", category09: "0")),
                TitleSundryExpenseRateRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "3", category03: "1", category04: "0", category05: "0", category06: "0", category07: "5", category08: "0", category09: "0")),
                DetailsQuantityRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "3", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "0", category09: "0")),
                DetailsUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "3", category03: "2", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                DetailsPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "2", category02: "3", category03: "2", category04: "0", category05: "0", category06: "0", category07: "3", category08: "0", category09: "0")),
            };
        }

        /// <summary>
        /// 機械損料歩掛かり「通常」を取得します
        /// </summary>
        /// <param name="dbEntities"></param>
        private MachineOperationRoundSettingEntity GetMachineOperationDefault(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // Like the yardstick settings but with category01 '3' and four quantity rows, told
            // apart by category08: '1' loss, '2' wear cost, '3' labor cost and '4' other; every
            // other row uses category08 '0'.
            return new MachineOperationRoundSettingEntity
            {
                PriceTableType = PriceTableType.Default,
                TitleUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "1", category03: "1", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                TitleSundryExpenseRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "1", category03: "1", category04: "0", category05: "0", category06: "0", category07: "4", category08: "0", category09: "0")),
                TitleSundryExpenseRateRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "1", category03: "1", category04: "0", category05: "0", category06: "0", category07: "5", category08: "0", category09: "0")),
                DetailsQuantityLossRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "1", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "1", category09: "0")),
                DetailsQuantityWearCostRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "1", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "2", category09: "0")),
                DetailsQuantityLaborCostRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "1", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "3", category09: "0")),
                DetailsQuantityOtherRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "1", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "4", category09: "0")),
                DetailsUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "1", category03: "2", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                DetailsPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "1", category03: "2", category04: "0", category05: "0", category06: "0", category07: "3", category08: "0", category09: "0")),
            };
        }

        /// <summary>
        /// 機械損料歩掛かり「農業用水」を取得します
        /// </summary>
        /// <param name="dbEntities"></param>
        private MachineOperationRoundSettingEntity GetMachineOperationFarmingWater(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // Same nine lookups as GetMachineOperationDefault, with category02 '2'.
            return new MachineOperationRoundSettingEntity
            {
                PriceTableType = PriceTableType.FarmingWater,
                TitleUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "2", category03: "1", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                TitleSundryExpenseRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "2", category03: "1", category04: "0", category05: "0", category06: "0", category07: "4", category08: "0", category09: "0")),
                TitleSundryExpenseRateRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "2", category03: "1", category04: "0", category05: "0", category06: "0", category07: "5", category08: "0", category09: "0")),
                DetailsQuantityLossRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "2", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "1", category09: "0")),
                DetailsQuantityWearCostRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "2", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "2", category09: "0")),
                DetailsQuantityLaborCostRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "2", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "3", category09: "0")),
                DetailsQuantityOtherRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "2", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "4", category09: "0")),
                DetailsUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "2", category03: "2", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                DetailsPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "2", category03: "2", category04: "0", category05: "0", category06: "0", category07: "3", category08: "0", category09: "0")),
            };
        }

        /// <summary>
        /// 機械損料歩掛かり「特殊水道製水」を取得します
        /// </summary>
        /// <param name="dbEntities"></param>
        private MachineOperationRoundSettingEntity GetMachineOperationTapWater(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // Same nine lookups with category02 '3'; a missing row for any of them throws.
            return new MachineOperationRoundSettingEntity
            {
                PriceTableType = PriceTableType.TapWater,
                TitleUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "3", category03: "1", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                TitleSundryExpenseRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "3", category03: "1", category04: "0", category05: "0", category06: "0", category07: "4", category08: "0", category09: "0")),
                TitleSundryExpenseRateRoundRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "3", category03: "1", category04: "0", category05: "0", category06: "0", category07: "5", category08: "0", category09: "0")),
                DetailsQuantityLossRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "3", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "1", category09: "0")),
                DetailsQuantityWearCostRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "3", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "2", category09: "0")),
                DetailsQuantityLaborCostRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "3", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "3", category09: "0")),
                DetailsQuantityOtherRoundSetting = SetQuantityRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "3", category03: "2", category04: "0", category05: "0", category06: "0", category07: "1", category08: "4", category09: "0")),
                DetailsUnitPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "3", category03: "2", category04: "0", category05: "0", category06: "0", category07: "2", category08: "0", category09: "0")),
                DetailsPriceRoundSetting = SetPriceRoundSetting(GetRoundSettingDetail(dbEntities, category01: "3", category02: "3", category03: "2", category04: "0", category05: "0", category06: "0", category07: "3", category08: "0", category09: "0")),
            };
        }

        /// <summary>
        /// 施工パッケージ_端数設定を取得します
        /// </summary>
        /// <param name="dbEntities"></param>
        /// <returns></returns>
        private IEnumerable<ConstructionPackageRoundSettingEntity> GetConstructionPackageRoundSettings(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // Returns an empty list when no package rows exist, so package settings are optional,
            // unlike the fixed lookups above.
            List<ConstructionPackageRoundSettingEntity> enities = new List<ConstructionPackageRoundSettingEntity>();
            // Besides category01 '4', categories 02 to 08 must all be '0'; category09 is not
            // filtered and becomes the item key, so every matching row yields one entry, repeated
            // keys included.
            foreach (var dbEntity in dbEntities.Where(x => x.Category01 == "4" && x.Category02 == "0" && x.Category04 == "0" && x.Category03 == "0" && x.Category05 == "0" && x.Category06 == "0" && x.Category07 == "0" && x.Category08 == "0"))
            {
                // The price setting is built inline from the same eight columns, in the same
                // order, as SetPriceRoundSetting.
                enities.Add(new ConstructionPackageRoundSettingEntity(
                    new ConstitutionItemKeyElement(dbEntity.Category09),
                    new PriceRoundSettingEntity(
                        new IsYenStopElement(dbEntity.IsYenStop),
                        new YenStopLengthElement(dbEntity.YenStopLength),
                        new YenStopMethodElement(dbEntity.YenStopMethod),
                        new IsSignificantDigitsElement(dbEntity.IsSignificantDigits),
                        new SignificantDigitsLengthElement(dbEntity.SignificantDigitsLength),
                        new SignificantDigitsMethodElement(dbEntity.SignificantDigitsMethod),
                        new RoundLengthElement(dbEntity.RoundLength),
                        new RoundMethodElement(dbEntity.RoundMethod))));
            }
            // The list is fully built before it is returned, and the caller enumerates it once.
            return enities;
        }

        /// <summary>
        /// 市場単価_端数設定を取得します
        /// </summary>
        /// <param name="dbEntities"></param>
        private MarketUnitPriceRoundSettingEntity GetMarketUnitPriceRoundSetting(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // Only category01 and category07 are checked, so the first row of each kind wins
            // whatever its other category columns; category07 '2' gives the price rule.
            var dbEntity01 = dbEntities.FirstOrDefault(x => x.Category01 == "5" && x.Category07 == "2");
            // category07 '6' gives the quantity rule for market unit prices.
            var dbEntity02 = dbEntities.FirstOrDefault(x => x.Category01 == "5" && x.Category07 == "6");

            // The two rows are accepted only together: both present give a filled entity and both
            // absent an empty one.
            if (dbEntity01 != null && dbEntity02 != null)
            {
                // The price row is read for all eight price-rounding columns.
                var priceRoundSetting = SetPriceRoundSetting(dbEntity01);
                // The quantity row contributes only its round length and method.
                var quantityRoundSetting = SetQuantityRoundSetting(dbEntity02);
                return new MarketUnitPriceRoundSettingEntity(priceRoundSetting, quantityRoundSetting);
            }
            else if (dbEntity01 == null && dbEntity02 == null)
            {
                // With neither row, the parameterless constructor is used, and its defaults are
                // decided by MarketUnitPriceRoundSettingEntity.
                return new MarketUnitPriceRoundSettingEntity();
            }
            // Reached only when exactly one of the two rows exists, and that case is rejected with
            // a general Exception.
            throw new Exception("市場単価端数設定データを取得できませんでした");
        }

        /// <summary>
        /// 単価補正_端数設定を取得します
        /// </summary>
        /// <param name="dbEntities"></param>
        /// <returns></returns>
        private UnitPriceCorrectionRoundSettingEntity GetUnitPriceCorrectionRoundSetting(IEnumerable<RoundSettingDetailDBEntity> dbEntities)
        {
            // The first row with category01 '6' is taken, with no check on any other category
            // column.
            var dbEntity = dbEntities.FirstOrDefault(x => x.Category01 == "6");
            if (dbEntity != null)
            {
                // Only the price rule is set, through the named priceRoundSetting argument.
                return new UnitPriceCorrectionRoundSettingEntity(priceRoundSetting: SetPriceRoundSetting(dbEntity));
            }
            // With no such row the parameterless entity is returned, so this setting is optional.
            return new UnitPriceCorrectionRoundSettingEntity();
        }

        /// <summary>
        /// マスタ端数設定明細データを取得します
        /// </summary>
        /// <param name="dbEntities"></param>
        /// <param name="category01"></param>
        /// <param name="category02"></param>
        /// <param name="category03"></param>
        /// <param name="category04"></param>
        /// <param name="category05"></param>
        /// <param name="category06"></param>
        /// <param name="category07"></param>
        /// <param name="category08"></param>
        /// <param name="category09"></param>
        /// <returns></returns>
        private RoundSettingDetailDBEntity GetRoundSettingDetail(IEnumerable<RoundSettingDetailDBEntity> dbEntities, string category01, string category02, string category03, string category04, string category05, string category06, string category07, string category08, string category09)
        {
            // All nine columns must match as text; when several rows match, the first in sequence
            // order is returned.
            var dbEntity = dbEntities.Where(x => x.Category01 == category01 && x.Category02 == category02 && x.Category03 == category03 && x.Category04 == category04 && x.Category05 == category05 && x.Category06 == category06 && x.Category07 == category07 && x.Category08 == category08 && x.Category09 == category09).FirstOrDefault();
            if (dbEntity == null)
            {
                // A missing combination is fatal for every caller, because each caller assigns the
                // returned row without a fallback.
                throw new NullReferenceException();
            }
            // The row is returned as found, and callers turn it into an entity through
            // SetPriceRoundSetting or SetQuantityRoundSetting.
            return dbEntity;
        }

        /// <summary>
        /// 区分分解までのレベルを取得します
        /// </summary>
        /// <param name="dbEntities"></param>
        /// <param name="category05"></param>
        /// <returns></returns>
        private int GetDivideLevel(IEnumerable<RoundSettingDetailDBEntity> dbEntities, string category05)
        {
            // category06 is left out of the filter because it is the value being read; category07
            // '2' limits the search to the unit price rows.
            var dbEntity = dbEntities
                .Where(x => x.Category01 == "1" && x.Category02 == "0" && x.Category03 == "1" && x.Category04 == "1" && x.Category05 == category05 && x.Category07 == "2" && x.Category08 == "0" && x.Category09 == "0")
                .FirstOrDefault();
            // With no matching row there is no level to split on, so the whole detail load stops.
            if (dbEntity == null)
            {
                throw new NullReferenceException();
            }
            int divideLevel;
            // Non-numeric text in category06 throws InvalidCastException instead of falling back
            // to a level.
            if (!int.TryParse(dbEntity.Category06, out divideLevel))
            {
                throw new InvalidCastException();
            }
            // Callers use the result as category06 for the first group and the result plus one for
            // the second group.
            return divideLevel;
        }

        /// <summary>
        /// 数量端数設定をセットします
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <returns></returns>
        private QuantityRoundSettingEntity SetQuantityRoundSetting(RoundSettingDetailDBEntity dbEntity)
        {
            // Quantities are rounded only by length and method; the row's yen-stop and
            // significant-digit columns are ignored.
            return new QuantityRoundSettingEntity(
                new RoundLengthElement(dbEntity.RoundLength),
                new RoundMethodElement(dbEntity.RoundMethod));
        }

        /// <summary>
        /// 単価端数設定をセットします
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <returns></returns>
        private PriceRoundSettingEntity SetPriceRoundSetting(RoundSettingDetailDBEntity dbEntity)
        {
            // Copies the eight price-rounding columns of the row into their element wrappers, in
            // this order: yen-stop flag, length and method, significant-digits flag, length and
            // method, then round length and method. All of them are passed by position, so the
            // argument order must match the constructor.
            return new PriceRoundSettingEntity(
                new IsYenStopElement(dbEntity.IsYenStop),
                new YenStopLengthElement(dbEntity.YenStopLength),
                new YenStopMethodElement(dbEntity.YenStopMethod),
                new IsSignificantDigitsElement(dbEntity.IsSignificantDigits),
                new SignificantDigitsLengthElement(dbEntity.SignificantDigitsLength),
                new SignificantDigitsMethodElement(dbEntity.SignificantDigitsMethod),
                new RoundLengthElement(dbEntity.RoundLength),
                new RoundMethodElement(dbEntity.RoundMethod));
        }
    }
}
