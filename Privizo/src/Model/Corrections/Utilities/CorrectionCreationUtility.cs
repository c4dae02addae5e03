/*
 * Turns master adjustment rows into ready-to-use correction entities, either for a construction
 * estimate or for the price table screen. Each public builder first decides which correction codes
 * apply and wraps them as CorrectionIntermediation values. A private pipeline then inner-joins
 * those with the master Corrections by code, sorts them by DisplayOrder and resolves a default
 * value, selection sequence or table cell in SetDetail. It ends by building either a typed
 * CorrectionEntity through the type switch or a PriceTableCorrectionEntity. The addition-rate,
 * coefficient and the market and standard unit price site-closing builders skip that pipeline and
 * create entities straight from their rows. The class holds no state, so calls may come in any
 * order and depend only on the data passed in.
 */
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Correction;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.Master.SiteClosingCorrections;
using Privizo.Core.Entities.Master.StandardUnitPrices;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Elements;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.Corrections;
using Privizo.Function.DaikaHyouSentaku.Model.Entities.PriceTableDetails;
using Privizo.Model.Corrections.Common;
using Privizo.SQLite.DBEntities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Privizo.Model.Corrections.Utilities
{
    /// <summary>
    /// 補正を作成するUtility
    /// </summary>
    public static class CorrectionCreationUtility
    {
        #region ConstructionInfoP
        #region 補正機能
        /// <summary>
        /// 全ての補正インスタンスを返却します。
        /// </summary>
        /// <param name="constructionEntity"></param>
        /// <returns></returns>
        public static IEnumerable<CorrectionEntity> GetAllCorrections(ConstructionEntity constructionEntity)
        {
            // Reads the correction master data held in the construction's dynamic master data and
            // hands it to the master-data overload, so both overloads return the same set.
            return GetAllCorrections(constructionEntity.DynamicMasterData.CorrectionMasterData);
        }
        #endregion

        #region CorrectionInfo

        /// <summary>
        /// 全ての補正インスタンスを返却します。
        /// </summary>
        /// <param name="correctionMasterData"></param>
        /// <returns></returns>
        public static IEnumerable<CorrectionEntity> GetAllCorrections(CorrectionMasterData correctionMasterData)
        {
            // Every normal-type correction becomes a candidate, each with false as its second
            // flag. Codes without a row in the master Corrections list are later dropped by the
            // join in CreateIntermediationsToCorrectionSources.
            IEnumerable<CorrectionIntermediation> intermediations = correctionMasterData.NormalTypeCorrections
                .Select(x => new CorrectionIntermediation(x, false));

            return GetCorrections(correctionMasterData, intermediations);
        }

        /// <summary>
        /// 歩掛補正区分の補正インスタンスを返却します。
        /// </summary>
        /// <param name="constructionEntity"></param>
        /// <param name="basicUnitPriceType">基本単価タイプ</param>
        /// <returns></returns>
        public static IEnumerable<CorrectionEntity> GetBasicUnitPriceTypeCorrections(ConstructionEntity constructionEntity, BasicUnitPriceType basicUnitPriceType)
        {
            // Same delegation as GetAllCorrections: only the master data is taken from the
            // construction.
            return GetBasicUnitPriceTypeCorrections(constructionEntity.DynamicMasterData.CorrectionMasterData, basicUnitPriceType);
        }

        /// <summary>
        /// 歩掛補正区分の補正インスタンスを返却します。
        /// </summary>
        /// <param name="correctionMasterData"></param>
        /// <param name="basicUnitPriceType"></param>
        /// <returns></returns>
        public static IEnumerable<CorrectionEntity> GetBasicUnitPriceTypeCorrections(CorrectionMasterData correctionMasterData, BasicUnitPriceType basicUnitPriceType)
        {
            // Keeps the target rows for the requested basic unit price type. The query is lazy and
            // is evaluated again for each candidate tested below.
            var correctionTargetBasicUnitPriceTypeValues = correctionMasterData.CorrectionTargetBasicUnitPriceTypeValues.Where(x => x.TargetBasicUnitPriceType.Value == basicUnitPriceType);
            // A normal-type correction is kept when its code appears among those target rows. For
            // example, if the rows for the type list codes A and B, only normal corrections with
            // code A or B pass.
            IEnumerable<CorrectionIntermediation> intermediations = correctionMasterData.NormalTypeCorrections
                .Where(x => correctionTargetBasicUnitPriceTypeValues.Any(y => x.CorrectionCode.Value == y.CorrectionCode.Value))
                .Select(x => new CorrectionIntermediation(x, false));
            return GetCorrections(correctionMasterData, intermediations);
        }

        /// <summary>
        /// 歩掛補正区分（歩掛DB用）の補正インスタンスを返却します。
        /// </summary>
        /// <param name="correctionMasterData"></param>
        /// <param name="dbEntities"></param>
        /// <param name="basicUnitPriceType"></param>
        /// <returns></returns>
        public static IEnumerable<CorrectionEntity> GetBasicUnitPriceDBToCorrections(CorrectionMasterData correctionMasterData, IEnumerable<BasicUnitPriceToCorrectionDBEntity> dbEntities, BasicUnitPriceType basicUnitPriceType)
        {
            // With no per-unit-price rows, the result equals GetBasicUnitPriceTypeCorrections,
            // which is the type-filtered master list. Count() walks the whole sequence when the
            // source is not a collection.
            if (dbEntities == null || dbEntities.Count() == 0)
            {
                return GetBasicUnitPriceTypeCorrections(correctionMasterData, basicUnitPriceType);
            }

            // Rows linked to this basic unit price come first. They are materialized into a list
            // because the filter below checks that list for codes already present.
            List<CorrectionIntermediation> intermediations = dbEntities.Select(x => new CorrectionIntermediation(x)).ToList();

            var correctionTargetBasicUnitPriceTypeValues = correctionMasterData.CorrectionTargetBasicUnitPriceTypeValues.Where(x => x.TargetBasicUnitPriceType.Value == basicUnitPriceType);

            // Adds a master correction for the same basic unit price type only when it is flagged
            // as an alternative correction and its code did not already come from the linked rows.
            // A linked row therefore wins over a master entry with the same code. Insertion order
            // does not decide the final order, since the pipeline sorts by DisplayOrder.
            intermediations.AddRange(correctionMasterData.NormalTypeCorrections
                .Where(x => correctionTargetBasicUnitPriceTypeValues.Any(y => x.CorrectionCode.Value == y.CorrectionCode.Value)
                            && x.IsAlternativeCorrection.Value
                            && !intermediations.Any(y => y.CorrectionCode == x.CorrectionCode.Value))
                .Select(x => new CorrectionIntermediation(x, false)));

            return GetCorrections(correctionMasterData, intermediations);
        }

        /// <summary>
        /// 全ての歩掛補正割増補正インスタンスを返却します。
        /// </summary>
        /// <param name="sources"></param>
        /// <returns></returns>
        public static IEnumerable<CorrectionEntity> GetAdditionRateCorrections(IEnumerable<BasicUnitPriceAdditionRateDBEntity> sources)
        {
            // Addition rates are built directly and never pass through SetDetail, which throws
            // NotSupportedException for the AdditionRate type. The symbol becomes the correction
            // code and the rate becomes the value, which the private builder wraps in a
            // RateElement. Entries keep the source order, not DisplayOrder, and ToArray makes
            // repeated enumeration return the same instances.
            return sources
                .Select(x => CreateCorrectionEntity(CorrectionType.AdditionRate, false, x.AdditionSymbol, CorrectionTargetType.UnitPrice, x.AdditionRate, false, false, false, 1, null, string.Empty, CorrectionOriginType.AdditionRate))
                .ToArray();
        }

        /// <summary>
        /// 全ての歩掛補正係数補正インスタンスを返却します。
        /// </summary>
        /// <param name="sources"></param>
        /// <returns></returns>
        public static IEnumerable<CorrectionEntity> GetCoefficientCorrections(IEnumerable<BasicUnitPriceCoefficientDBEntity> sources)
        {
            // Coefficient rows become Constant corrections, with the symbol as code and the
            // coefficient as value. They are built directly like the addition rates, so no master
            // lookup, default resolution or sorting is applied.
            return sources
                .Select(x => CreateCorrectionEntity(CorrectionType.Constant, false, x.CoefficientSymbol, CorrectionTargetType.UnitPrice, x.Coefficient, false, false, false, 1, null, string.Empty, CorrectionOriginType.Coefficient))
                .ToArray();
        }

        /// <summary>
        /// 全ての標準単価補正のインスタンスを返却します。
        /// </summary>
        /// <param name="correctionMasterData"></param>
        /// <param name="standardUnitPrices"></param>
        /// <returns></returns>
        public static IEnumerable<CorrectionEntity> GetStandardUnitPriceCorrections(CorrectionMasterData correctionMasterData, IEnumerable<StandardUnitPrice> standardUnitPrices)
        {
            // An empty list returns early. GetStandardUnitPriceIntermediations would find no
            // varying condition and produce nothing anyway.
            if (!standardUnitPrices.Any())
                return Enumerable.Empty<CorrectionEntity>();
            IEnumerable<CorrectionIntermediation> intermediations = GetStandardUnitPriceIntermediations(correctionMasterData, standardUnitPrices);
            return GetCorrections(correctionMasterData, intermediations);
        }

        /// <summary>
        /// 全ての現場管理費率補正のインスタンスを返却します。
        /// </summary>
        /// <param name="basicUnitPriceCore"></param>
        /// <param name="correctionMasterData"></param>
        /// <returns></returns>
        public static IEnumerable<CorrectionEntity> GetSiteClosingCorrections(IBasicUnitPriceCore basicUnitPriceCore, CorrectionMasterData correctionMasterData)
        {
            // Every normal site-closing correction becomes a candidate, and all of them receive
            // the same second flag. That flag is the unit price's
            // IsNotSiteClosingCorrectionTarget, where the other builders pass false.
            IEnumerable<CorrectionIntermediation> intermediations = correctionMasterData.NormalSiteClosingCorrections
                .Select(x => new CorrectionIntermediation(x, basicUnitPriceCore.IsNotSiteClosingCorrectionTarget.Value));

            return GetCorrections(correctionMasterData, intermediations);
        }

        /// <summary>
        /// 全ての市場単価現場管理費率補正のインスタンスを返却します。
        /// </summary>
        /// <param name="construction"></param>
        /// <returns></returns>
        public static IEnumerable<CorrectionEntity> GetMarketUnitPriceSiteClosingCorrections(ConstructionEntity construction)
        {
            List<CorrectionEntity> corrections = new List<CorrectionEntity>();
            // Creates one entry per site-closing row, keyed by its market unit price correction
            // code. Like the next method, this reads SiteClosingCorrectionMasterData rather than
            // CorrectionMasterData, so no DisplayOrder sort or default lookup is done.
            foreach (var sc in construction.DynamicMasterData.SiteClosingCorrectionMasterData.SiteClosingCorrections)
            {
                string correctionCode = sc.MarketUnitPriceCorrectionCode;
                // Always an Input correction with value 1, not selected, not fixed and not
                // invalid. It carries both origin flags, combined with bitwise OR.
                CorrectionEntity entity = CreateCorrectionEntity(CorrectionType.Input, false, correctionCode, CorrectionTargetType.UnitPrice, 1, false, false, false, 1, null, string.Empty, CorrectionOriginType.SiteClosingCorrection | CorrectionOriginType.Coefficient);
                corrections.Add(entity);
            }
            return corrections.ToArray();
        }

        /// <summary>
        /// 全ての標準単価現場管理費率補正のインスタンスを返却します。
        /// </summary>
        /// <param name="construction"></param>
        /// <returns></returns>
        public static IEnumerable<CorrectionEntity> GetStandardUnitPriceSiteClosingCorrections(ConstructionEntity construction)
        {
            List<CorrectionEntity> corrections = new List<CorrectionEntity>();
            foreach (var sc in construction.DynamicMasterData.SiteClosingCorrectionMasterData.SiteClosingCorrections)
            {
                string correctionCode = sc.StandardUnitPriceCorrectionCode;
                // Same shape as the market version, but a Switch correction keyed by the standard
                // unit price code. The value 1 has no effect because the Switch branch of the
                // private builder takes no value.
                CorrectionEntity entity = CreateCorrectionEntity(CorrectionType.Switch, false, correctionCode, CorrectionTargetType.UnitPrice, 1, false, false, false, 1, null, string.Empty, CorrectionOriginType.SiteClosingCorrection | CorrectionOriginType.StandardUnitPrice);
                corrections.Add(entity);
            }
            return corrections.ToArray();
        }
        #endregion
        #endregion

        #region PriceTableInfo
        #region 補正機能

        /// <summary>
        /// 表情報用の補正インスタンスを返却します。
        /// </summary>
        /// <param name="priceTableCorrection"></param>
        /// <returns></returns>
        public static CorrectionEntity CreateCorrectionEntity(PriceTableCorrectionEntity priceTableCorrection)
        {
            // 現在使用されている補正情報詳細から補正インスタンスを生成する
            return CreateCorrectionEntity(
                priceTableCorrection.CorrectionType,
                priceTableCorrection.IsSelected,
                priceTableCorrection.CorrectionCode,
                priceTableCorrection.CorrectionTarget,
                priceTableCorrection.InputValueForCreatingCorrection,
                priceTableCorrection.IsFixedByContext,
                priceTableCorrection.IsFixedByParent,
                priceTableCorrection.IsInvalid,
                priceTableCorrection.SelectionSequence,
                priceTableCorrection.InputSelectionSequence,
                priceTableCorrection.Cell,
                priceTableCorrection.CorrectionOrigin,
                priceTableCorrection.IsAlternativeCorrection,
                priceTableCorrection.IsCharacteristicCorrection);
        }
        #endregion

        #region CorrectionInfo

        /// <summary>
        /// 通常補正区分の表情報用の補正インスタンスを返却します。
        /// </summary>
        /// <param name="correctionMasterData"></param>
        /// <returns></returns>
        public static IEnumerable<PriceTableCorrectionEntity> GetPriceTablePriceTableSelectionCorrections(CorrectionMasterData correctionMasterData)
        {
            // Price-table counterpart of GetAllCorrections: the same candidates go through the
            // same join, sort and defaults, but come out as PriceTableCorrectionEntity.
            IEnumerable<CorrectionIntermediation> intermediations = correctionMasterData.NormalTypeCorrections
                .Select(x => new CorrectionIntermediation(x, false));

            // GetPriceTableSelectionCorrections returns a lazy Select, so ToArray fixes the
            // instances; without it every enumeration would build new PriceTableCorrectionEntity
            // objects.
            return GetPriceTableSelectionCorrections(correctionMasterData, intermediations).ToArray();
        }

        /// <summary>
        /// 歩掛補正区分の表情報用の補正インスタンスを返却します。
        /// </summary>
        /// <param name="correctionMasterData"></param>
        /// <param name="dbEntities"></param>
        /// <param name="basicUnitPriceType"></param>
        /// <returns></returns>
        public static IEnumerable<PriceTableCorrectionEntity> GetBasicUnitPricePriceTableSelectionCorrections(CorrectionMasterData correctionMasterData, IEnumerable<BasicUnitPriceToCorrectionDBEntity> dbEntities, BasicUnitPriceType basicUnitPriceType)
        {
            // Mirrors GetBasicUnitPriceDBToCorrections step for step but produces price-table
            // entries, so the two need matching changes to keep both views consistent.
            if (dbEntities == null || dbEntities.Count() == 0)
            {
                var correctionTargetBasicUnitPriceTypeValues = correctionMasterData.CorrectionTargetBasicUnitPriceTypeValues.Where(x => x.TargetBasicUnitPriceType.Value == basicUnitPriceType);
                IEnumerable<CorrectionIntermediation> nmdIntermediations = correctionMasterData.NormalTypeCorrections
                    .Where(x => correctionTargetBasicUnitPriceTypeValues.Any(y => x.CorrectionCode.Value == y.CorrectionCode.Value))
                    .Select(x => new CorrectionIntermediation(x, false));
                // This branch and the one at the end return the lazy sequence without ToArray, so
                // every enumeration builds fresh PriceTableCorrectionEntity objects.
                return GetPriceTableSelectionCorrections(correctionMasterData, nmdIntermediations);
            }

            // Linked rows come first and are materialized so that the duplicate-code check below
            // can see them.
            List<CorrectionIntermediation> intermediations = dbEntities.Select(x => new CorrectionIntermediation(x)).ToList();

            var correctionTargetBasicUnitPriceTypeValues2 = correctionMasterData.CorrectionTargetBasicUnitPriceTypeValues.Where(x => x.TargetBasicUnitPriceType.Value == basicUnitPriceType);

            // Alternative master corrections for this type are added only when their code is not
            // already present from the linked rows.
            intermediations.AddRange(correctionMasterData.NormalTypeCorrections
                .Where(x => correctionTargetBasicUnitPriceTypeValues2.Any(y => x.CorrectionCode.Value == y.CorrectionCode.Value)
                            && x.IsAlternativeCorrection.Value
                            && !intermediations.Any(y => y.CorrectionCode == x.CorrectionCode.Value))
                .Select(x => new CorrectionIntermediation(x, false)));

            return GetPriceTableSelectionCorrections(correctionMasterData, intermediations);
        }

        /// <summary>
        /// 標準単価補正区分の表情報用の補正インスタンスを返却します。
        /// </summary>
        /// <param name="info"></param>
        /// <param name="sources"></param>
        /// <returns></returns>
        public static IEnumerable<PriceTableCorrectionEntity> GetPriceTableSelectionStandardUnitPriceCorrections(CorrectionMasterData info, IEnumerable<StandardUnitPrice> sources)
        {
            // No empty-source shortcut is needed here. With an empty list each Distinct count is
            // 0, so no condition code is added and the result is empty.
            IEnumerable<CorrectionIntermediation> intermediations = GetStandardUnitPriceIntermediations(info, sources);
            return GetPriceTableSelectionCorrections(info, intermediations);
        }

        /// <summary>
        /// 現場管理費率補正区分の表情報用の補正インスタンスを返却します。
        /// </summary>
        /// <param name="basicUnitPrice"></param>
        /// <param name="info"></param>
        /// <returns></returns>
        public static IEnumerable<PriceTableCorrectionEntity> GetPriceTableSelectionSiteClosingCorrections(BasicUnitPricePriceTableSelectionEntity basicUnitPrice, CorrectionMasterData info)
        {
            // All site-closing candidates share the flag read from the price-table unit price,
            // matching GetSiteClosingCorrections.
            IEnumerable<CorrectionIntermediation> intermediations = info.NormalSiteClosingCorrections
                .Select(x => new CorrectionIntermediation(x, basicUnitPrice.IsNotSiteClosingCorrectionTarget.Value));

            return GetPriceTableSelectionCorrections(info, intermediations).ToArray();
        }

        /// <summary>
        /// 市場単価現場管理費率補正インスタンスを返却します。
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static IEnumerable<PriceTableCorrectionEntity> GetPriceTableSelectionMarketUnitPriceSiteClosingCorrections(SiteClosingCorrectionMasterData info)
        {
            List<PriceTableCorrectionEntity> corrections = new List<PriceTableCorrectionEntity>();
            foreach (var ele in info.SiteClosingCorrections)
            {
                // Built through the PriceTableCorrectionEntity constructor with only code, type
                // and origin, so neither the correction master data nor the SetDetail defaults are
                // involved.
                PriceTableCorrectionEntity entity = new PriceTableCorrectionEntity(ele.MarketUnitPriceCorrectionCode, CorrectionType.Input, CorrectionOriginType.SiteClosingCorrection | CorrectionOriginType.Coefficient);
                corrections.Add(entity);
            }
            return corrections.ToArray();
        }

        /// <summary>
        /// 標準単価現場管理費率補正インスタンスを返却します。
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static IEnumerable<PriceTableCorrectionEntity> GetPriceTableSelectionStandardUnitPriceSiteClosingCorrections(SiteClosingCorrectionMasterData info)
        {
            List<PriceTableCorrectionEntity> corrections = new List<PriceTableCorrectionEntity>();
            foreach (var ele in info.SiteClosingCorrections)
            {
                // Switch type with the standard unit price code, parallel to
                // GetStandardUnitPriceSiteClosingCorrections.
                PriceTableCorrectionEntity entity = new PriceTableCorrectionEntity(ele.StandardUnitPriceCorrectionCode, CorrectionType.Switch, CorrectionOriginType.SiteClosingCorrection | CorrectionOriginType.StandardUnitPrice);
                corrections.Add(entity);
            }
            return corrections.ToArray();
        }
        #endregion

        #endregion

        #region Private method
        /// <summary>
        /// 現在の補正から引き継ぐ情報の整合性を取りつつ、補正インスタンスソースに変換して返却します。
        /// </summary>
        /// <param name="correctionMasterData"></param>
        /// <param name="intermediations"></param>
        /// <returns></returns>
        private static IEnumerable<CorrectionEntity> GetCorrections(CorrectionMasterData correctionMasterData, IEnumerable<CorrectionIntermediation> intermediations)
        {
            // Joins and resolves defaults first, then turns each source into the concrete entity
            // for its type. ToArray fixes the result so that later enumeration does not rebuild
            // the entities.
            return CreateIntermediationsToCorrectionSources(correctionMasterData, intermediations).Select(x =>
            {
                // Every field of the source is passed by position. The order must match the
                // private CreateCorrectionEntity signature, where isFixedByContext comes before
                // isFixedByParent and both become IsFixedElement.
                return CreateCorrectionEntity(x.CorrectionType, x.IsSelected, x.CorrectionCode, x.CorrectionTargetType, x.InputValue, x.IsFixedByContext, x.IsFixedByParent, x.IsInvalid, x.SelectionSequence, x.InputSelectionSequence, x.Cell, x.CorrectionOrigin, x.IsAlternativeCorrection, x.IsCharacteristicCorrection);
            }).ToArray();
        }

        /// <summary>
        /// 補正情報表用の補正インスタンスを返却します。
        /// </summary>
        /// <param name="correctionMasterData"></param>
        /// <param name="intermediations"></param>
        /// <returns></returns>
        private static IEnumerable<PriceTableCorrectionEntity> GetPriceTableSelectionCorrections(CorrectionMasterData correctionMasterData, IEnumerable<CorrectionIntermediation> intermediations)
        {
            // Same pipeline as GetCorrections, but the Select is left lazy; callers that need
            // stable instances call ToArray themselves.
            return CreateIntermediationsToCorrectionSources(correctionMasterData, intermediations).Select(x =>
            {
                return new PriceTableCorrectionEntity(x);
            });
        }

        /// <summary>
        /// 標準単価補正用の補正を中間状態にして返却します。
        /// </summary>
        /// <param name="correctionMasterData"></param>
        /// <param name="sources"></param>
        /// <returns></returns>
        private static IEnumerable<CorrectionIntermediation> GetStandardUnitPriceIntermediations(CorrectionMasterData correctionMasterData, IEnumerable<StandardUnitPrice> sources)
        {
            // Each of the three condition codes is added at most once, in the order night, snow,
            // time constraint. The final order is set later by DisplayOrder.
            List<CorrectionIntermediation> selectIntermediations = new List<CorrectionIntermediation>();

            // The night correction applies only when the standard unit prices show exactly two
            // distinct night states. For example, states {X, Y, X} give 2 distinct values and add
            // the code, while {X, X} give 1 and add nothing.
            if (sources.Select(x => x.NightCorrectionState).Distinct().ToArray().Count() == 2)
            {
                string nightCorrectionCode = correctionMasterData.StandardUnitPriceCorrectionCode.NightCorrectionCode.Value;
                selectIntermediations.Add(new CorrectionIntermediation(nightCorrectionCode));
            }

            // Same rule for snow: exactly two distinct snow states are required.
            if (sources.Select(x => x.SnowCorrectionState).Distinct().ToArray().Count() == 2)
            {
                string snowCorrectionCode = correctionMasterData.StandardUnitPriceCorrectionCode.SnowCorrectionCode.Value;
                selectIntermediations.Add(new CorrectionIntermediation(snowCorrectionCode));
            }

            // Time constraint needs exactly three distinct states. Two distinct values among the
            // sources are not enough to add this code.
            if (sources.Select(x => x.TimeConstraintCorrectionState).Distinct().ToArray().Count() == 3)
            {
                string timeConstraintCorrectionCode = correctionMasterData.StandardUnitPriceCorrectionCode.TimeConstraintCorrectionCode.Value;
                selectIntermediations.Add(new CorrectionIntermediation(timeConstraintCorrectionCode));
            }

            return selectIntermediations.ToArray();
        }

        /// <summary>
        /// 補正情報から現在の補正情報へ引き継げる情報を生成して中間情報として返却します。
        /// </summary>
        /// <param name="correctionMasterData"></param>
        /// <param name="intermediations"></param>
        /// <returns></returns>
        private static IEnumerable<CorrectionInstanceSource> CreateIntermediationsToCorrectionSources(CorrectionMasterData correctionMasterData, IEnumerable<CorrectionIntermediation> intermediations)
        {
            List<CorrectionInstanceSource> sources = new List<CorrectionInstanceSource>();

            // Inner join on correction code: intermediations with no matching master Correction
            // are silently dropped, and a code that appears twice yields two entries. The
            // ascending DisplayOrder sort is stable, so entries with equal order keep the master
            // list order. ToArray takes a snapshot before the loop.
            foreach (var data in correctionMasterData.Corrections.Join(intermediations, c => c.CorrectionCode.Value, i => i.CorrectionCode, (c, i) => (c, i)).OrderBy(x => x.c.DisplayOrder.Value).ToArray())
            {
                Correction correction = data.c;
                CorrectionIntermediation correctionIntermediation = data.i;

                // Resolves value, selection sequence, input selection sequence and cell from the
                // intermediation's default setting and the master value tables. This throws
                // NotSupportedException for AdditionRate or an unknown type.
                var detaue = SetDetail(correctionMasterData, correction, correctionIntermediation);

                // Packs the master row, the intermediation and the resolved details. The two
                // boolean arguments are always false on this path.
                sources.Add(new CorrectionInstanceSource(correction, correctionIntermediation, detaue.inputValue, false, false, detaue.selectionSequence, detaue.inputSelectionSequence, detaue.cell));
            }

            return sources.ToArray();
        }

        /// <summary>
        /// 補正情報から入力値・選択値・セルを設定した値を返却します。
        /// </summary>
        /// <param name="correctionMasterData"></param>
        /// <param name="correction"></param>
        /// <param name="correctionIntermediation"></param>
        /// <returns></returns>
        private static (decimal inputValue, short selectionSequence, short? inputSelectionSequence, string cell) SetDetail(CorrectionMasterData correctionMasterData, Correction correction, CorrectionIntermediation correctionIntermediation = null)
        {
            // These defaults apply whenever nothing parses: value 1, selection sequence 0, no
            // input selection sequence and an empty cell. A Switch correction keeps all four.
            decimal inputValue = 1;
            short selectionSequence = 0;
            short? inputSelectionSequence = null;
            string cell = string.Empty;
            // In every branch, the intermediation's DefaultSettingValue takes precedence over the
            // master defaults when it parses. Parsing uses decimal.TryParse or short.TryParse with
            // the current culture, and a null string simply fails to parse.
            switch (correction.CorrectionType.Value)
            {
                case CorrectionType.Constant:
                    // Example: a DefaultSettingValue of "1.2" gives 1.2. If it is null or does not
                    // parse, the first constant value row for the code is used, and if that is
                    // also missing or does not parse the value stays 1.
                    if (correctionIntermediation != null && decimal.TryParse(correctionIntermediation.DefaultSettingValue, out decimal cvalue))
                    {
                        inputValue = cvalue;
                        break;
                    }
                    // Only the first constant row for the code counts; further rows with the same
                    // code are ignored.
                    if (!decimal.TryParse(correctionMasterData.CorrectionConstantValues.Where(x => x.CorrectionCode.Value == correction.CorrectionCode.Value).FirstOrDefault()?.ConstantValue?.Value, out decimal constValue))
                    {
                        break;
                    }
                    inputValue = constValue;
                    break;
                case CorrectionType.Input:
                    // Input mirrors Constant but falls back to the first DefaultInputValue in the
                    // master input values.
                    if (correctionIntermediation != null && decimal.TryParse(correctionIntermediation.DefaultSettingValue, out decimal ivalue))
                    {
                        inputValue = ivalue;
                        break;
                    }
                    if (!decimal.TryParse(correctionMasterData.CorrectionInputValues.Where(x => x.CorrectionCode.Value == correction.CorrectionCode.Value).FirstOrDefault()?.DefaultInputValue?.Value, out decimal inputedValue))
                    {
                        break;
                    }
                    inputValue = inputedValue;
                    break;
                case CorrectionType.Select:
                    // Here the default setting is read as a selection sequence number, not as a
                    // value. It is stored even when no matching selection row exists, so a default
                    // of "3" with no row 3 yields sequence 3 and value 1.
                    if (correctionIntermediation != null && short.TryParse(correctionIntermediation.DefaultSettingValue, out short selvalue))
                    {
                        selectionSequence = selvalue;
                        if (!decimal.TryParse(correctionMasterData.CorrectionSelectionValues.Where(x => x.CorrectionCode.Value == correction.CorrectionCode.Value && x.SelectionSequence.Value == selectionSequence).FirstOrDefault()?.SelectionValue?.Value, out decimal selectValue))
                        {
                            break;
                        }
                        inputValue = selectValue;
                        break;
                    }
                    // Without a parsable default, sequence 1 is tried. If that row is missing or
                    // does not parse, the sequence stays 0 and the value stays 1, so 0 marks that
                    // no selection was found.
                    short tmpSelectionSequence = 1;
                    if (!decimal.TryParse(correctionMasterData.CorrectionSelectionValues.Where(x => x.CorrectionCode.Value == correction.CorrectionCode.Value && x.SelectionSequence.Value == tmpSelectionSequence).FirstOrDefault()?.SelectionValue?.Value, out decimal select))
                    {
                        break;
                    }
                    selectionSequence = tmpSelectionSequence;
                    inputValue = select;
                    break;
                case CorrectionType.InputSelect:
                {
                    // For InputSelect the default setting is the value itself, and the input
                    // selection sequence stays null.
                    if (correctionIntermediation != null && decimal.TryParse(correctionIntermediation.DefaultSettingValue, out decimal inputSelectValue))
                    {
                        inputValue = inputSelectValue;
                        break;
                    }
                    // Otherwise row 1 of the same selection value table that Select uses supplies
                    // the value.
                    short tmpInputSelectionSequence = 1;
                    if (!decimal.TryParse(correctionMasterData.CorrectionSelectionValues.Where(x => x.CorrectionCode.Value == correction.CorrectionCode.Value && x.SelectionSequence.Value == tmpInputSelectionSequence).FirstOrDefault()?.SelectionValue?.Value, out decimal selectInput))
                    {
                        // With no usable row, the sequence becomes 0 rather than null and the
                        // value stays 1. The three outcomes are therefore null (value from the
                        // default), 1 (value from the row) and 0 (nothing found).
                        inputSelectionSequence = 0;
                        break;
                    }
                    inputSelectionSequence = tmpInputSelectionSequence;
                    inputValue = selectInput;
                    break;
                }
                case CorrectionType.TableSelect:
                    // With an intermediation, the cell named by its default setting is tried
                    // first. Without one, only the first-usable-cell scan further down runs.
                    if (correctionIntermediation != null)
                    {
                        // A missing row or an empty cell value skips straight to the scan. The
                        // same lookup is repeated on the next line to read the value.
                        if (!string.IsNullOrEmpty(correctionMasterData.CorrectionTableSelectionValues.Where(x => x.CorrectionCode.Value == correction.CorrectionCode.Value && x.Cell.Value == correctionIntermediation.DefaultSettingValue).FirstOrDefault()?.CellValue?.Value))
                        {
                            if (decimal.TryParse(correctionMasterData.CorrectionTableSelectionValues.Where(x => x.CorrectionCode.Value == correction.CorrectionCode.Value && x.Cell.Value == correctionIntermediation.DefaultSettingValue).FirstOrDefault()?.CellValue?.Value, out decimal tableValue))
                            {
                                cell = correctionIntermediation.DefaultSettingValue;
                                inputValue = tableValue;
                                // This break leaves the switch, because it is not inside a loop.
                                break;
                            }
                        }
                        {
                            // This is the fallback when the named cell is missing or not numeric.
                            // It scans the code's rows of cell type Cell in master order and takes
                            // the first with a parsable value; rows of other cell types never
                            // count.
                            foreach (var data in correctionMasterData.CorrectionTableSelectionValues.Where(x => x.CorrectionCode.Value == correction.CorrectionCode.Value && x.CellType.Value == CellType.EnumCellType.Cell).ToArray())
                            {
                                if (decimal.TryParse(data.CellValue.Value, out decimal SelectiveValue))
                                {
                                    cell = data.Cell.Value;
                                    inputValue = SelectiveValue;
                                    // This break only ends the foreach; the break after the block
                                    // is what leaves the switch.
                                    break;
                                }
                            }
                        }
                        // If no row parses, the cell stays empty and the value stays 1.
                        break;
                    }
                    // 登録されているセルがない場合、セルタイプがセルの先頭を代入して終了する
                    foreach (var data in correctionMasterData.CorrectionTableSelectionValues.Where(x => x.CorrectionCode.Value == correction.CorrectionCode.Value && x.CellType.Value == CellType.EnumCellType.Cell).ToArray())
                    {
                        // Same scan as the fallback above; the first row whose value parses sets
                        // both cell and value.
                        if (decimal.TryParse(data.CellValue.Value, out decimal value))
                        {
                            cell = data.Cell.Value;
                            inputValue = value;
                            break;
                        }
                    }
                    break;
                case CorrectionType.Switch:
                    // Switch corrections carry no value, so the defaults are returned unchanged.
                    break;
                case CorrectionType.AdditionRate:
                    // Addition rates are never resolved here, because they are built directly in
                    // GetAdditionRateCorrections. A master correction of this type that reaches
                    // the pipeline through the join would throw.
                    throw new NotSupportedException();
                default:
                    throw new NotSupportedException();
            }

            return (inputValue, selectionSequence, inputSelectionSequence, cell);
        }

        /// <summary>
        /// 補正インスタンスを生成して返却します。
        /// </summary>
        /// <param name="correctionType"></param>
        /// <param name="correctionCode"></param>
        /// <param name="isSelected"></param>
        /// <param name="correctionTargetType"></param>
        /// <param name="inputValue"></param>
        /// <param name="isFixedByContext"></param>
        /// <param name="isFixedByParent"></param>
        /// <param name="isInvalidCorrection"></param>
        /// <param name="selectionSequence"></param>
        /// <param name="inputSelectionSequence"></param>
        /// <param name="cell"></param>
        /// <param name="correctionOrigin"></param>
        /// <param name="isAlternativeCorrectionElement"></param>
        /// <param name="isCharacteristicCorrection"></param>
        /// <returns></returns>
        private static CorrectionEntity CreateCorrectionEntity(
            CorrectionType correctionType,
            bool isSelected,
            string correctionCode,
            CorrectionTargetType correctionTargetType,
            decimal inputValue,
            bool isFixedByContext,
            bool isFixedByParent,
            bool isInvalidCorrection,
            short selectionSequence,
            short? inputSelectionSequence,
            string cell,
            CorrectionOriginType correctionOrigin,
            bool isAlternativeCorrectionElement = false,
            bool isCharacteristicCorrection = false)
        {
            // Chooses the concrete entity class by correction type. Each class takes a different
            // extra element, and arguments a type does not use are ignored, such as
            // isAlternativeCorrectionElement outside Input or inputValue for Switch.
            switch (correctionType)
            {
                // Constant uses the resolved value and no selection details. Constructor arguments
                // are positional, so the two IsFixedElement instances must stay in
                // context-then-parent order.
                case CorrectionType.Constant:
                    return new CorrectionConstantEntity(
                        new IsSelectedElement(isSelected),
                        new CorrectionCodeElement(correctionCode),
                        new CorrectionTargetElement(correctionTargetType),
                        new CorrectionValueElement(inputValue),
                        new IsFixedElement(isFixedByContext),
                        new IsFixedElement(isFixedByParent),
                        new IsInvalidCorrectionElement(isInvalidCorrection),
                        new ReadOnlyElement<CorrectionOriginType>(correctionOrigin),
                        new BoolValueElement(isCharacteristicCorrection));
                // Input is the only type that carries the alternative-correction flag.
                case CorrectionType.Input:
                    return new CorrectionInputEntity(
                        new IsSelectedElement(isSelected),
                        new CorrectionCodeElement(correctionCode),
                        new CorrectionTargetElement(correctionTargetType),
                        new CorrectionValueElement(inputValue),
                        new IsFixedElement(isFixedByContext),
                        new IsFixedElement(isFixedByParent),
                        new IsInvalidCorrectionElement(isInvalidCorrection),
                        new ReadOnlyElement<CorrectionOriginType>(correctionOrigin),
                        new IsAlternativeCorrectionElement(isAlternativeCorrectionElement),
                        new BoolValueElement(isCharacteristicCorrection));
                // Select stores selectionSequence, where 0 means no selection row was found.
                case CorrectionType.Select:
                    return new CorrectionSelectionEntity(
                        new IsSelectedElement(isSelected),
                        new CorrectionCodeElement(correctionCode),
                        new CorrectionTargetElement(correctionTargetType),
                        new CorrectionValueElement(inputValue),
                        new IsFixedElement(isFixedByContext),
                        new IsFixedElement(isFixedByParent),
                        new IsInvalidCorrectionElement(isInvalidCorrection),
                        new ReadOnlyElement<CorrectionOriginType>(correctionOrigin),
                        new SelectionSequenceElement(selectionSequence),
                        new BoolValueElement(isCharacteristicCorrection));
                // InputSelect stores the nullable input selection sequence unchanged, which keeps
                // the null, 0 and 1 distinction made in SetDetail.
                case CorrectionType.InputSelect:
                    return new CorrectionInputSelectionEntity(
                        new IsSelectedElement(isSelected),
                        new CorrectionCodeElement(correctionCode),
                        new CorrectionTargetElement(correctionTargetType),
                        new CorrectionValueElement(inputValue),
                        new IsFixedElement(isFixedByContext),
                        new IsFixedElement(isFixedByParent),
                        new IsInvalidCorrectionElement(isInvalidCorrection),
                        new ReadOnlyElement<CorrectionOriginType>(correctionOrigin),
                        new InputSelectionSequenceElement(inputSelectionSequence),
                        new BoolValueElement(isCharacteristicCorrection));
                // TableSelect stores the chosen cell, which is empty when no cell value parsed.
                case CorrectionType.TableSelect:
                    return new CorrectionTableSelectionEntity(
                        new IsSelectedElement(isSelected),
                        new CorrectionCodeElement(correctionCode),
                        new CorrectionTargetElement(correctionTargetType),
                        new CorrectionValueElement(inputValue),
                        new IsFixedElement(isFixedByContext),
                        new IsFixedElement(isFixedByParent),
                        new IsInvalidCorrectionElement(isInvalidCorrection),
                        new ReadOnlyElement<CorrectionOriginType>(correctionOrigin),
                        new CellElement(cell),
                        new BoolValueElement(isCharacteristicCorrection));
                // Switch takes no value element, so the inputValue of 1 passed by callers has no
                // effect.
                case CorrectionType.Switch:
                    return new CorrectionSwitchEntity(
                        new IsSelectedElement(isSelected),
                        new CorrectionCodeElement(correctionCode),
                        new CorrectionTargetElement(correctionTargetType),
                        new IsFixedElement(isFixedByContext),
                        new IsFixedElement(isFixedByParent),
                        new IsInvalidCorrectionElement(isInvalidCorrection),
                        new ReadOnlyElement<CorrectionOriginType>(correctionOrigin),
                        new BoolValueElement(isCharacteristicCorrection));
                // The value is wrapped as a RateElement rather than a CorrectionValueElement.
                // GetAdditionRateCorrections reaches this branch with the row's addition rate.
                case CorrectionType.AdditionRate:
                    return new CorrectionAdditionRateEntity(
                        new IsSelectedElement(isSelected),
                        new CorrectionCodeElement(correctionCode),
                        new CorrectionTargetElement(correctionTargetType),
                        new RateElement(inputValue),
                        new IsFixedElement(isFixedByContext),
                        new IsFixedElement(isFixedByParent),
                        new IsInvalidCorrectionElement(isInvalidCorrection),
                        new ReadOnlyElement<CorrectionOriginType>(correctionOrigin),
                        new BoolValueElement(isCharacteristicCorrection));
                default:
                    {
                        // Any type not listed above throws NotSupportedException, as SetDetail
                        // does.
                        throw new NotSupportedException();
                    }
            }
        }
        #endregion
    }
}
