/*
 * Fills the construction's DynamicMasterData sections and keeps its rate-detail section in step
 * with the construction's stack nodes. The constructor checks its inputs, runs SetInitialData
 * once, and only then subscribes to StackNodes changes, so nodes present before construction are
 * never passed to AddMasterData here. Initial loading is a fixed chain: expense-kind aggregates,
 * correction tables, site-closing tables, appended built-in corrections, then aggregate groups.
 * The appending step reads what the correction and site-closing steps stored. Most loaders return
 * early when their target is already filled, and rate details are added and removed per stack by a
 * key of year, month, revision, category code and unit price code.
 */
using Privizo.Common.Utility;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Master.BasicUnitPriceAggregates;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.Master.ExpenseKindAggregates;
using Privizo.Core.Entities.Master.RateDetails;
using Privizo.Core.Entities.Master.SiteClosingCorrections;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.SQLite.DBEntities;
using Privizo.SQLite.DBFiles;
using Privizo.SQLite.DBLibraries;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace Privizo.Core.Managers
{
    /// <summary>
    /// 動的マスタ群データ管理
    /// </summary>
    public sealed class DynamicMasterDataManager : BaseManager
    {
        /// <summary>
        /// 工事
        /// </summary>
        private Entities.Construction.ConstructionEntity Construction { get; set; }

        /// <summary>
        /// 単価表
        /// </summary>
        private Entities.UnitPriceKind.UnitPriceKindEntity UnitPriceKind { get; set; }

        /// <summary>
        /// 動的マスタ群データ管理
        /// </summary>
        public DynamicMasterDataManager(Entities.Construction.ConstructionEntity construction)
        {
            // エラーチェック
            Construction = construction ?? throw new ArgumentNullException();
            // Both checks run before any loading. A null construction throws
            // ArgumentNullException, and a construction without a UnitPriceKind throws a plain
            // Exception, because every loader below reads version values from UnitPriceKind.
            UnitPriceKind = Construction.UnitPriceKind ?? throw new Exception();
            // Loading comes before the subscription on the next line, so the handler only sees
            // node changes made after the tables exist. When the construction has no unit price
            // kind database, SetInitialData loads nothing, and only rate details get filled later
            // through the handler.
            SetInitialData();
            // From here on, each Add, Remove or Replace on StackNodes is routed through the
            // handler to the rate-detail add and remove methods.
            Construction.StackNodes.CollectionChanged += StackNodes_CollectionChanged;
        }

        /// <summary>
        /// ScreenSetting.StackNodesコレクションの値の変更を検知するイベント。
        /// 参照追加はコレクションに追加したとき。Nodeの差し替えは古いものが削除されるから追加と同義。
        /// </summary>
        private void StackNodes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // 新規データが追加された
            switch (e.Action)
            {
            // Each added node's Stack goes through AddMasterData, which acts only on
            // RateDetailStackEntity stacks; other stack types pass through with no change to the
            // tables.
            case NotifyCollectionChangedAction.Add:
                // 動的マスタデータ追加処理
                foreach (Entities.Stack.StackNodeEntity item in e.NewItems.Cast<Entities.Stack.StackNodeEntity>())
                {
                    AddMasterData(item.Stack);
                }
                break;
            // Removal is per old node, and RemoveRateDetailMastarData keeps the rows when another
            // rate-detail stack with the same key is still listed in StackNodes.
            case NotifyCollectionChangedAction.Remove:
                // データが削除された
                foreach (Entities.Stack.StackNodeEntity item in e.OldItems.Cast<Entities.Stack.StackNodeEntity>())
                {
                    RemoveMasterData(item.Stack);
                }
                break;
            // A replaced node is handled as a removal of every old item followed by an addition of
            // every new item, in that order, so the add step's existence check sees the table
            // after the old rows are gone.
            case NotifyCollectionChangedAction.Replace:
                // 差替え発生時は削除→追加のリプレイス
                foreach (Entities.Stack.StackNodeEntity item in e.OldItems.Cast<Entities.Stack.StackNodeEntity>())
                {
                    RemoveMasterData(item.Stack);
                }
                foreach (Entities.Stack.StackNodeEntity item in e.NewItems.Cast<Entities.Stack.StackNodeEntity>())
                {
                    AddMasterData(item.Stack);
                }
                break;
            // Reset and Move actions reach this branch and throw NotSupportedException, so
            // clearing or moving items in StackNodes fails here instead of rebuilding the
            // rate-detail table.
            default:
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// スタックに対応するマスタデータ追加
        /// </summary>
        private void AddMasterData(IBaseStack stack)
        {
            // Type pattern switch: only RateDetailStackEntity carries master data to load. Every
            // other IBaseStack, including null, which matches no type pattern, falls to the
            // default branch and is ignored.
            switch (stack)
            {
            case RateDetailStackEntity rateDetailStack:
                AddRateDetailMasterData(rateDetailStack);
                break;
            default:
                // Nothing.
                break;
            }
        }

        /// <summary>
        /// スタックに対応するマスタデータ削除
        /// </summary>
        private void RemoveMasterData(IBaseStack stack)
        {
            // Mirror of AddMasterData: a null stack or a stack that is not a rate-detail stack
            // leaves the table untouched.
            switch (stack)
            {
            case RateDetailStackEntity rateDetailStack:
                RemoveRateDetailMastarData(rateDetailStack);
                break;
            default:
                // Nothing.
                break;
            }
        }

        /// <summary>
        /// 初期データ設定
        /// </summary>
        private void SetInitialData()
        {
            // 工事選択(既存単価表)の場合のみ有り
            if (Construction.ExistsUnitPriceKindDB.Value == false) return;
            // Expense-kind aggregates load first and are independent of the other steps; they use
            // the year, month and revision held on UnitPriceKind.ExpenseKindAggregate.
            SetInitialExpenseKindAggregateMasterData();
            // Correction tables must load before AddInitialCorrectionMasterDataOtherCorrections,
            // which returns at once when Corrections is still null and reads the standard unit
            // price codes stored during this step.
            SetInitialCorrectionMasterData();
            // Site-closing tables must also come before the appending step, which builds
            // corrections from the site-closing kinds, rates and unit price rows stored here.
            SetInitialSiteClosingCorrectionMasterData();
            // Runs only after both sources exist, and appends built-in and site-closing
            // corrections behind the ones read from the database.
            AddInitialCorrectionMasterDataOtherCorrections();
            // Aggregate groups do not depend on the correction data and load last.
            SetInitialBasicUnitPriceAggregateMasterData();
        }

        /// <summary>
        /// 初期データ設定(費目集計)
        /// </summary>
        private void SetInitialExpenseKindAggregateMasterData()
        {
            // マスタ該当データ取得
            ExpenseKindAggregateMasterData expenseKindAggregateMasterData = Construction.DynamicMasterData.ExpenseKindAggregateMasterData;

            // 単価表バーション情報
            string year = UnitPriceKind.ExpenseKindAggregate.ExpenseKindAggregateYear.Value;
            // Year and month are strings and revision is a short. The same three values are passed
            // to the library constructor and stamped onto every row built below.
            string month = UnitPriceKind.ExpenseKindAggregate.ExpenseKindAggregateMonth.Value;
            // All three result sets come from one library instance and are materialised with
            // ToArray inside the using block, so nothing enumerates a query after the library is
            // disposed. In the classification links, DefaultSetting arrives as a number and
            // becomes true only when it equals 1; 0, 2 or any other value give false.
            short revision = UnitPriceKind.ExpenseKindAggregate.ExpenseKindAggregateRevision.Value;

            // DBからマスタ情報を取得し設定
            using (ExpenseKindAggregateDBLibrary lib = new ExpenseKindAggregateDBLibrary(year, month, revision))
            {
                // 費目集計コードマスタ
                expenseKindAggregateMasterData.ExpenseKindAggregates =
                    lib.Select().Select(x =>
                        new ExpenseKindAggregate(
                            new ExpenseKindAggregateYearElement(year),
                            new ExpenseKindAggregateMonthElement(month),
                            new ExpenseKindAggregateRevisionElement(revision),
                            new ExpenseKindAggregateCodeElement(x.ExpenseKindAggregateCode),
                            new ExpenseKindAggregateNameElement(x.ExpenseKindAggregateName),
                            new RemarksElement(x.Remarks),
                            new DisplayOrderElement(x.DisplayOrder),
                            new ExpenseKindAggregateTypeElement(x.ExpenseKindAggregateType)
                        )).ToArray();

                // 費目集計PDF突合正規表現
                expenseKindAggregateMasterData.ExpenseKindAggregatePDFMatchingRegularExpressions =
                   lib.SelectPDFRegularExpressions().Select(x =>
                       new ExpenseKindAggregatePDFMatchingRegularExpression(
                           new ReadOnlyElement<string>(year),
                           new ReadOnlyElement<string>(month),
                           new ReadOnlyElement<short>(revision),
                           new ReadOnlyElement<short>(x.ExpenseKindAggregateRegexSequence),
                           new ReadOnlyElement<string>(x.ExpenseKindAggregateRegex),
                           new ReadOnlyElement<string>(x.ExpenseKindAggregateCode)
                       )).ToArray();

                // 費目と集計コードの紐付け
                expenseKindAggregateMasterData.ClassificationsToExpenseKindAggregates =
                    lib.SelectClassificationsToExpenseKindAggregates().Select(x =>
                        new DetailToExpenseKindAggregate(
                            new ExpenseKindAggregateCodeElement(x.ExpenseKindAggregateCode),
                            new Element<bool>(x.DefaultSetting == (int)DefaultSetting.IsDefault)
                        )).ToArray();
            }
        }

        /// <summary>
        /// 初期データ設定(補正)
        /// </summary>
        private void SetInitialCorrectionMasterData()
        {
            // Correction codes load first, because SetAlternativeCorrectionCodes calls Any on
            // SourceCorrectionCodes, and the correction rows look up their names and icons by code
            // in CorrectionCodes.
            SetInitialCorrectionMasterDataCorrectionCodes();
            // Target types must be in place before the next step, which appends four entries to
            // this list and numbers them from its current count.
            SetCorrectionTargetBasicUnitPriceTypeValues();
            // Appends the CR801 to CR804 codes and their target types after the rows read from the
            // database.
            SetAlternativeCorrectionCodes();
            // Stores the standard unit price codes CR911, CR912 and CR913 without reading any
            // database.
            SetInitialCorrectionMasterDataStandardUnitPriceCorrectionCodes();
            // Reads the versioned correction rows. Each row's code must already resolve in
            // CorrectionCodes, which is why the code loaders run before it.
            SetInitialCorrectionMasterDataCorrections();
            // The remaining loaders each read one versioned table keyed by the same correction
            // year, month and revision. None of them reads another's result.
            SetInitialCorrectionMasterDataCorrectionRoundSettings();
            SetInitialCorrectionMasterDataCorrectionConstantValues();
            SetInitialCorrectionMasterDataCorrectionInputValues();
            SetInitialCorrectionMasterDataCorrectionSelectionValues();
            SetInitialCorrectionMasterDataCorrectionTableSelectionValues();
        }

        /// <summary>
        /// 補正コード取得→設定
        /// </summary>
        private void SetInitialCorrectionMasterDataCorrectionCodes()
        {
            CorrectionMasterData correctionMasterData = Construction.DynamicMasterData.CorrectionMasterData;
            // Guard: once SourceCorrectionCodes is set, even to an empty sequence, the database is
            // not read again.
            if (correctionMasterData.SourceCorrectionCodes != null) return;

            // The file check comes before the library is opened. When the correction code database
            // file is absent, this throws DirectoryNotFoundException instead of continuing with no
            // codes, since later steps call Any on this sequence.
            if (System.IO.File.Exists(new CorrectionCodeDBFile().DatabaseFilePath))
            {
                using (var correctionCodeLibrary = new CorrectionCodeDBLibrary())
                {
                    // Each row becomes a CorrectionCodeMaster. CorrectionType and CorrectionTarget
                    // are converted with ToEnum, with NotSet passed as its second argument, and
                    // the other fields copy straight across.
                    correctionMasterData.SourceCorrectionCodes = correctionCodeLibrary.Select().Select(x =>
                        new CorrectionCodeMaster(
                            x.CorrectionCode,
                            x.CorrectionName,
                            x.CorrectionIconFileName,
                            x.CorrectionType.ToEnum(CorrectionType.NotSet),
                            x.CorrectionTarget.ToEnum(CorrectionTargetType.NotSet),
                            x.Remarks,
                            x.CanNotPDFMatching,
                            x.CorrectionNameRegex,
                            x.PriorityOrder)).ToArray();
                }
            }
            else
            {
                throw new System.IO.DirectoryNotFoundException();
            }
        }

        /// <summary>
        /// 補正コードの対象→設定
        /// </summary>
        private void SetCorrectionTargetBasicUnitPriceTypeValues()
        {
            CorrectionMasterData correctionMasterData = Construction.DynamicMasterData.CorrectionMasterData;
            // Returns early when the list already holds any entry whose code is not CR801. An
            // empty list, or one holding only CR801 entries, is read again from the database, and
            // the result replaces it.
            if (correctionMasterData.CorrectionTargetBasicUnitPriceTypeValues.Any(x => x.CorrectionCode.Value != "CR801")) return;

            // Existence is checked on the correction code database file path; when that file is
            // missing, DirectoryNotFoundException is thrown.
            if (System.IO.File.Exists(new CorrectionCodeDBFile().DatabaseFilePath))
            {
                using (var lib = new CorrectionTargetBasicUnitPriceTypeDBLibrary())
                {
                    // Each row keeps its code, sequence and target type, and the whole list is
                    // replaced rather than merged.
                    correctionMasterData.CorrectionTargetBasicUnitPriceTypeValues = lib.Select().Select(x => new CorrectionTargetBasicUnitPriceTypeValue(
                        new CorrectionCodeElement(x.CorrectionCode),
                        new TargetBasicUnitPriceTypeSequenceElement(x.TargetBasicUnitPriceTypeSequence),
                        new BasicUnitPriceTypeElement(x.TargetBasicUnitPriceType))).ToArray();
                }
            }
            else
            {
                throw new System.IO.DirectoryNotFoundException();
            }
        }

        /// <summary>
        /// 代替補正の情報を任意で追加
        /// </summary>
        private void SetAlternativeCorrectionCodes()
        {
            var correctionMasterData = Construction.DynamicMasterData.CorrectionMasterData;
            // Returns when any of CR801 to CR804 is already among the codes, so repeated calls do
            // not add them twice. The Any call needs SourceCorrectionCodes to be non-null, and the
            // code loader either sets it, finds it already set, or throws.
            if (correctionMasterData.SourceCorrectionCodes.Any(x => x.CorrectionCode is "CR801" or "CR802" or "CR803" or "CR804")) return;

            // The loaded value is an array, which cannot grow, so the codes are copied into a new
            // list, extended, and assigned back.
            var correctionCodeMasters = correctionMasterData.SourceCorrectionCodes.ToList();
            // All four are PercentageAdjustment with target NotSet, empty remarks and regex,
            // CanNotPDFMatching false and priority order 0; only code, name and icon differ.
            correctionCodeMasters.Add(new CorrectionCodeMaster("CR801", "材料費補正", "AlternativeCorrectionMaterialImage", CorrectionType.PercentageAdjustment, CorrectionTargetType.NotSet, string.Empty, false, string.Empty, 0));
            correctionCodeMasters.Add(new CorrectionCodeMaster("CR802", "損料補正", "AlternativeCorrectionLossImage", CorrectionType.PercentageAdjustment, CorrectionTargetType.NotSet, string.Empty, false, string.Empty, 0));
            correctionCodeMasters.Add(new CorrectionCodeMaster("CR803", "賃料補正", "AlternativeCorrectionRentImage", CorrectionType.PercentageAdjustment, CorrectionTargetType.NotSet, string.Empty, false, string.Empty, 0));
            correctionCodeMasters.Add(new CorrectionCodeMaster("CR804", "労務費補正", "AlternativeCorrectionLaborImage", CorrectionType.PercentageAdjustment, CorrectionTargetType.NotSet, string.Empty, false, string.Empty, 0));
            correctionMasterData.SourceCorrectionCodes = correctionCodeMasters;

            // The target-type list is checked on its own, apart from the code list, before the
            // four entries are appended to it.
            if (correctionMasterData.CorrectionTargetBasicUnitPriceTypeValues.Any(x => x.CorrectionCode.Value is "CR801" or "CR802" or "CR803" or "CR804")) return;
            var correctionTargetBasicUnitPriceTypeValues = correctionMasterData.CorrectionTargetBasicUnitPriceTypeValues.ToList();

            // Sequences for the four new entries start at the current count and post-increment:
            // with 12 loaded entries they get 12, 13, 14 and 15.
            int basicUnitPriceTypeSequence = correctionMasterData.CorrectionTargetBasicUnitPriceTypeValues.Count();
            // Each alternative code maps to one adjustment value type: CR801 material, CR802 loss,
            // CR803 rental and CR804 labour cost.
            correctionTargetBasicUnitPriceTypeValues.Add(new CorrectionTargetBasicUnitPriceTypeValue(new CorrectionCodeElement("CR801"), new TargetBasicUnitPriceTypeSequenceElement(basicUnitPriceTypeSequence++), new BasicUnitPriceTypeElement(BasicUnitPriceType.MaterialAdjustmentCorrectionValue)));
            correctionTargetBasicUnitPriceTypeValues.Add(new CorrectionTargetBasicUnitPriceTypeValue(new CorrectionCodeElement("CR802"), new TargetBasicUnitPriceTypeSequenceElement(basicUnitPriceTypeSequence++), new BasicUnitPriceTypeElement(BasicUnitPriceType.LossAdjustmentCorrectionValue)));
            correctionTargetBasicUnitPriceTypeValues.Add(new CorrectionTargetBasicUnitPriceTypeValue(new CorrectionCodeElement("CR803"), new TargetBasicUnitPriceTypeSequenceElement(basicUnitPriceTypeSequence++), new BasicUnitPriceTypeElement(BasicUnitPriceType.RentalAdjustmentCorrectionValue)));
            correctionTargetBasicUnitPriceTypeValues.Add(new CorrectionTargetBasicUnitPriceTypeValue(new CorrectionCodeElement("CR804"), new TargetBasicUnitPriceTypeSequenceElement(basicUnitPriceTypeSequence++), new BasicUnitPriceTypeElement(BasicUnitPriceType.LabourCostAdjustmentCorrectionValue)));
            correctionMasterData.CorrectionTargetBasicUnitPriceTypeValues = correctionTargetBasicUnitPriceTypeValues;
        }

        /// <summary>
        /// 補正コードマスタ 標準単価データ専用 設定
        /// </summary>
        private void SetInitialCorrectionMasterDataStandardUnitPriceCorrectionCodes()
        {
            CorrectionMasterData correctionMasterData = Construction.DynamicMasterData.CorrectionMasterData;
            // Set once; later calls keep whatever standard code object already exists.
            if (correctionMasterData.SourceStandardUnitPriceCorrectionCode != null) return;

            // The three codes are fixed here rather than read from a database.
            correctionMasterData.SourceStandardUnitPriceCorrectionCode = new StandardUnitPriceCorrectionCode(
                new ReadOnlyElement<string>("CR911"),
                new ReadOnlyElement<string>("CR912"),
                new ReadOnlyElement<string>("CR913"));
        }

        /// <summary>
        /// 補正→設定
        /// </summary>
        private void SetInitialCorrectionMasterDataCorrections()
        {
            var correctionMasterData = Construction.DynamicMasterData.CorrectionMasterData;
            // Skips reading only when Corrections holds at least one row; a null or empty value
            // both lead to a read.
            if (correctionMasterData.Corrections != null && correctionMasterData.Corrections.Any()) return;

            // Read once into a local so every lookup in the projection below uses the same
            // sequence.
            var correctionCodes = correctionMasterData.CorrectionCodes;
            // The library is opened with the correction version from UnitPriceKind.Correction, and
            // the other correction tables below use the same three values.
            using (var correctionLibrary = new CorrectionDBLibrary(UnitPriceKind.Correction.CorrectionYear.Value, UnitPriceKind.Correction.CorrectionMonth.Value, UnitPriceKind.Correction.CorrectionRevision.Value))
            {
                // For each row, the code is looked up in CorrectionCodes with Single for every
                // copied field. A code missing there, or present twice, throws
                // InvalidOperationException and stops loading. Priority and DisplayOrder come from
                // the row, PriorityOrder comes from the code master, origin is Normal and
                // IsAlternative is false.
                correctionMasterData.Corrections = correctionLibrary.Select().Select(x =>
                    new Correction(
                        new CorrectionCodeElement(x.CorrectionCode),
                        new CorrectionNameElement(correctionCodes.Single(y => x.CorrectionCode == y.CorrectionCode).CorrectionName),
                        new CorrectionIconFileNameElement(correctionCodes.Single(y => x.CorrectionCode == y.CorrectionCode).CorrectionIconFileName),
                        new CorrectionTypeElement(correctionCodes.Single(y => x.CorrectionCode == y.CorrectionCode).CorrectionType),
                        new CorrectionTargetElement(correctionCodes.Single(y => x.CorrectionCode == y.CorrectionCode).CorrectionTargetType),
                        new RemarksElement(correctionCodes.Single(y => x.CorrectionCode == y.CorrectionCode).Remarks),
                        new CanNotPDFMatchingElement(correctionCodes.Single(y => x.CorrectionCode == y.CorrectionCode).CanNotPDFMatching),
                        new CorrectionNameRegexElement(correctionCodes.Single(y => x.CorrectionCode == y.CorrectionCode).CorrectionNameRegex),
                        new PriorityElement(x.Priority),
                        new DisplayOrderElement(x.DisplayOrder),
                        new ReadOnlyElement<CorrectionOriginType>(CorrectionOriginType.Normal),
                        new IsAlternativeCorrectionElement(false),
                        new PriorityOrderElement(correctionCodes.Single(y => x.CorrectionCode == y.CorrectionCode).PriorityOrder))).ToArray();
            }
        }

        /// <summary>
        /// 補正定数値→設定
        /// </summary>
        private void SetInitialCorrectionMasterDataCorrectionConstantValues()
        {
            CorrectionMasterData correctionMasterData = Construction.DynamicMasterData.CorrectionMasterData;
            // Same guard as the corrections: a null or empty value is read again, and anything
            // present is kept.
            if (correctionMasterData.CorrectionConstantValues != null && correctionMasterData.CorrectionConstantValues.Any()) return;

            using (var correctionConstantValueLibrary = new CorrectionConstantValueDBLibrary(UnitPriceKind.Correction.CorrectionYear.Value, UnitPriceKind.Correction.CorrectionMonth.Value, UnitPriceKind.Correction.CorrectionRevision.Value))
            {
                // Constant values are keyed only by correction code, so several rows with one code
                // are all kept.
                correctionMasterData.CorrectionConstantValues = correctionConstantValueLibrary.Select().Select(x =>
                    new CorrectionConstantValue(
                        new CorrectionCodeElement(x.CorrectionCode),
                        new ConstantValueElement(x.ConstantValue))).ToArray();
            }
        }

        /// <summary>
        /// 補正入力値→設定
        /// </summary>
        private void SetInitialCorrectionMasterDataCorrectionInputValues()
        {
            CorrectionMasterData correctionMasterData = Construction.DynamicMasterData.CorrectionMasterData;
            if (correctionMasterData.CorrectionInputValues != null && correctionMasterData.CorrectionInputValues.Any()) return;

            using (var correctionInputValueLibrary = new CorrectionInputValueDBLibrary(UnitPriceKind.Correction.CorrectionYear.Value, UnitPriceKind.Correction.CorrectionMonth.Value, UnitPriceKind.Correction.CorrectionRevision.Value))
            {
                // Input values carry a default, placeholder text and a check formula per
                // correction code, copied unchanged from each row.
                correctionMasterData.CorrectionInputValues = correctionInputValueLibrary.Select().Select(x =>
                    new CorrectionInputValue(
                        new CorrectionCodeElement(x.CorrectionCode),
                        new DefaultInputValueElement(x.DefaultInputValue),
                        new PlaceHolderValueElement(x.PlaceHolderValue),
                        new InputCheckFormulaElement(x.InputCheckFormula))).ToArray();
            }
        }

        /// <summary>
        /// 補正選択値→設定
        /// </summary>
        private void SetInitialCorrectionMasterDataCorrectionSelectionValues()
        {
            CorrectionMasterData correctionMasterData = Construction.DynamicMasterData.CorrectionMasterData;
            if (correctionMasterData.CorrectionSelectionValues != null && correctionMasterData.CorrectionSelectionValues.Any()) return;

            using (var correctionSelectionValueLibrary = new CorrectionSelectionValueDBLibrary(UnitPriceKind.Correction.CorrectionYear.Value, UnitPriceKind.Correction.CorrectionMonth.Value, UnitPriceKind.Correction.CorrectionRevision.Value))
            {
                // Selection values keep both the stored value and its display text, plus a
                // sequence and display order, so one code can offer several ordered choices.
                correctionMasterData.CorrectionSelectionValues = correctionSelectionValueLibrary.Select().Select(x =>
                    new CorrectionSelectionValue(
                        new CorrectionCodeElement(x.CorrectionCode),
                        new SelectionSequenceElement(x.SelectionSequence),
                        new SelectionValueElement(x.SelectionValue),
                        new SelectionDisplayValueElement(x.SelectionDisplayValue),
                        new SelectionIconFileNameElement(x.SelectionIconFileName),
                        new DisplayOrderElement(x.DisplayOrder))).ToArray();
            }
        }

        /// <summary>
        /// 表形式補正選択値→設定
        /// </summary>
        private void SetInitialCorrectionMasterDataCorrectionTableSelectionValues()
        {
            CorrectionMasterData correctionMasterData = Construction.DynamicMasterData.CorrectionMasterData;
            if (correctionMasterData.CorrectionTableSelectionValues != null && correctionMasterData.CorrectionTableSelectionValues.Any()) return;

            using (var correctionTableSelectionValueLibrary = new CorrectionTableSelectionValueDBLibrary(UnitPriceKind.Correction.CorrectionYear.Value, UnitPriceKind.Correction.CorrectionMonth.Value, UnitPriceKind.Correction.CorrectionRevision.Value))
            {
                // Table-style selections are stored per cell with its type and value, and the
                // row's cell icon name goes into a SelectionIconFileNameElement.
                correctionMasterData.CorrectionTableSelectionValues = correctionTableSelectionValueLibrary.Select().Select(x =>
                    new CorrectionTableSelectionValue(
                        new CorrectionCodeElement(x.CorrectionCode),
                        new CellElement(x.Cell),
                        new CellTypeElement(x.CellType),
                        new CellValueElement(x.CellValue),
                        new SelectionIconFileNameElement(x.CellIconFileName))).ToArray();
            }
        }

        /// <summary>
        /// 補正ラウンド設定→設定
        /// </summary>
        private void SetInitialCorrectionMasterDataCorrectionRoundSettings()
        {
            var correctionMasterData = Construction.DynamicMasterData.CorrectionMasterData;
            if (correctionMasterData.CorrectionRoundSettings != null && correctionMasterData.CorrectionRoundSettings.Any()) return;

            using (var correctionRoundSettingLibrary = new CorrectionRoundSettingDBLibrary(UnitPriceKind.Correction.CorrectionYear.Value, UnitPriceKind.Correction.CorrectionMonth.Value, UnitPriceKind.Correction.CorrectionRevision.Value))
            {
                // Each correction code gets three rounding rules. The yen-stop and
                // significant-digits rules each have an enable flag, a length and a method, and
                // the general rounding rule has a length and a method.
                correctionMasterData.CorrectionRoundSettings = correctionRoundSettingLibrary.Select().Select(x =>
                    new CorrectionRoundSetting(
                        new CorrectionCodeElement(x.CorrectionCode),
                        new IsYenStopElement(x.IsYenStop),
                        new YenStopLengthElement(x.YenStopLength),
                        new YenStopMethodElement(x.YenStopMethod),
                        new IsSignificantDigitsElement(x.IsSignificantDigits),
                        new SignificantDigitsLengthElement(x.SignificantDigitsLength),
                        new SignificantDigitsMethodElement(x.SignificantDigitsMethod),
                        new RoundLengthElement(x.RoundLength),
                        new RoundMethodElement(x.RoundMethod))).ToArray();
            }
        }

        /// <summary>
        /// 現場閉所補正マスタ→設定
        /// </summary>
        private void SetInitialSiteClosingCorrectionMasterData()
        {
            // 現場閉所補正対象集計コードの設定対要件対応で生成処理を分離
            SetInitialSiteClosingCorrectionAccomplishCodeData();

            // 現場閉所補正情報
            SiteClosingCorrectionMasterData siteClosingCorrectionMasterData = Construction.DynamicMasterData.SiteClosingCorrectionMasterData;
            // Returns when the rates are already set. The accomplish code step above has still
            // run, since it sits before this guard.
            if (siteClosingCorrectionMasterData.SourceSiteClosingCorrectionRates != null) return;

            // 現場閉所補正データを持たない単価表対応
            if (UnitPriceKind.SiteClosingCorrection == null) return;

            // Both libraries below open the site-closing version held on
            // UnitPriceKind.SiteClosingCorrection; the null check just above has already returned
            // when that is missing.
            using (var orderCategoryLib = new SiteClosingCorrectionOrdererCategoryDBLibrary(
                UnitPriceKind.SiteClosingCorrection.SiteClosingCorrectionYear.Value,
                UnitPriceKind.SiteClosingCorrection.SiteClosingCorrectionMonth.Value,
                UnitPriceKind.SiteClosingCorrection.SiteClosingCorrectionRevision.Value))
            {
                // Looks up the single orderer category for the unit price kind's category code,
                // and throws when none is returned.
                var orderCategorys = orderCategoryLib.Select(UnitPriceKind.SiteClosingCorrection.SiteClosingCorrectionOrdererCategoryCode.Value) ?? throw new Exception();

                // Stored before the rest so the initial state set at the end can read
                // EstimateAreaEnabled from it.
                siteClosingCorrectionMasterData.SiteClosingCorrectionOrdererCategory = new SiteClosingCorrectionOrdererCategory(
                    orderCategorys.SiteClosingCorrectionOrdererCategoryCode,
                    orderCategorys.SiteClosingCorrectionOrdererCategoryName,
                    orderCategorys.EstimateAreaEnabled);

                // The second library is also scoped to the orderer category, so every set read
                // from it belongs to that category. Each site-closing row gets two codes from
                // UniqueCode.Generate, one for the market and one for the standard unit price
                // correction, instead of codes read from the row.
                using (var siteClosingCorrectionLib = new SiteClosingCorrectionDBLibrary(
                UnitPriceKind.SiteClosingCorrection.SiteClosingCorrectionYear.Value,
                UnitPriceKind.SiteClosingCorrection.SiteClosingCorrectionMonth.Value,
                UnitPriceKind.SiteClosingCorrection.SiteClosingCorrectionRevision.Value,
                UnitPriceKind.SiteClosingCorrection.SiteClosingCorrectionOrdererCategoryCode.Value))
                {
                    // 切替モード
                    siteClosingCorrectionMasterData.SourceSiteClosingCorrections = siteClosingCorrectionLib.SelectSiteClosingCorrections().Select(x => new SiteClosingCorrection(
                        x.SiteClosingSection,
                        UniqueCode.Generate(), // 共通項目に特定の名称が無い方対応のため、独自コードを設定する
                        x.MarketUnitPriceCorrectionDisplayName,
                        x.MarketUnitPriceCorrectionIconFileName,
                        UniqueCode.Generate(), // 共通項目に特定の名称が無い方対応のため、独自コードを設定する
                        x.StandardUnitPriceCorrectionDisplayName,
                        x.StandardUnitPriceCorrectionIconFileName)).ToArray();

                    // 集計行
                    var dbEntities = siteClosingCorrectionLib.SelectAccomplishes();
                    // The master side of the join is SiteClosingCorrectionAccomplishCodes, which
                    // supplies each accomplish's name.
                    var masterEntities = siteClosingCorrectionMasterData.SiteClosingCorrectionAccomplishCodes;
                    // Inner join on AccomplishCode. A database row whose code has no master entry
                    // is dropped, and a code listed twice in the master yields that row twice. For
                    // example, database codes A, B and master codes A, C give one pair, for A.
                    var selectedEntities = (from db in dbEntities join m in masterEntities on db.AccomplishCode equals m.AccomplishCode select (db, m)).ToArray();
                    // AccomplishName comes from the master entry and LocalAccomplishName from the
                    // database row. Section, order and default flag also come from the row.
                    siteClosingCorrectionMasterData.SourceSiteClosingCorrectionAccomplishes = selectedEntities.Select(x => new SiteClosingCorrectionAccomplish(
                        x.db.SiteClosingSection,
                        x.db.AccomplishCode,
                        x.db.AccomplishOrder,
                        x.m.AccomplishName,
                        x.db.LocalAccomplishName,
                        x.db.DefaultSetting)).ToArray();

                    // 補正の種類
                    siteClosingCorrectionMasterData.SourceSiteClosingCorrectionKinds = siteClosingCorrectionLib.SelectKinds().Select(x => new SiteClosingCorrectionKind(
                            x.SiteClosingSection,
                            x.CorrectionKindSequence,
                            x.CorrectionKindName)).ToArray();

                    // 区分、補正の種類ごとの補正率
                    var entities = siteClosingCorrectionLib.SelectRates();
                    // Rates are joined to all accomplish rows read from the database, not to the
                    // joined pairs above, so a rate is kept even when its code lacks a master
                    // name. A rate whose code has no accomplish row is dropped. The query runs
                    // when ToArray is reached on the next line.
                    var rates = from db in dbEntities join r in entities on db.AccomplishCode equals r.AccomplishCode select (db, r);
                    // Sorted by AccomplishOrder, then by CorrectionKindSequence: pairs with
                    // (order, kind) of (2, 1), (1, 2) and (1, 1) are stored as (1, 1), (1, 2), (2,
                    // 1). AccomplishOrder is taken from the joined accomplish row.
                    siteClosingCorrectionMasterData.SourceSiteClosingCorrectionRates = rates.OrderBy(x => x.db.AccomplishOrder).ThenBy(x => x.r.CorrectionKindSequence).Select(x => new SiteClosingCorrectionRate(
                       x.r.SiteClosingSection,
                       x.r.AccomplishCode,
                       x.db.AccomplishOrder,
                       x.r.CorrectionKindSequence,
                       x.r.CorrectionRate)).ToArray();

                    // 単価
                    siteClosingCorrectionMasterData.SourceSiteClosingBasicUnitPriceCorrections = siteClosingCorrectionLib.SelectBasicUnitPrices().Select(x => new SiteClosingBasicUnitPriceCorrection(
                       x.SiteClosingSection,
                       x.CorrectionKindSequence,
                       x.TargetBasicUnitPriceType.ToEnum(BasicUnitPriceType.NotSet), // MEMO:単価表での項目名が曖昧なのでTargetBasicUnitPriceTypeを設定している
                       x.CorrectionDisplayName,
                       x.CorrectionIconFileName,
                       x.CorrectionTarget,
                       x.UnitPriceRoundFormula,
                       UniqueCode.Generate())  // 共通項目に特定の名称が無い方対応のため、独自コードを設定する
                    ).ToArray();

                    // 経費
                    siteClosingCorrectionMasterData.SourceSiteClosingExpenseCorrections = siteClosingCorrectionLib.SelectExpenses().Select(x => new SiteClosingExpenseCorrection(
                       x.SiteClosingSection,
                       x.CorrectionKindSequence,
                       x.FormulaParameter)).ToArray();

                    // 初期値設定
                    var state = Construction.SiteClosingCorrectionState;
                    // Reached only when site-closing data was loaded, so
                    // HasSiteClosingCorrectionData is left untouched for unit price kinds without
                    // it.
                    state.HasSiteClosingCorrectionData = new ReadOnlyElement<bool>(true);
                    state.EstimateAreaEnabled = new ReadOnlyElement<bool>(siteClosingCorrectionMasterData.SiteClosingCorrectionOrdererCategory.EstimateAreaEnabled);

                    // The current section starts at PrivateConstruction, cast to short to match
                    // the stored section values.
                    state.CurrentSiteClosingSection.Value = (short)SiteClosingSectionType.PrivateConstruction; // ※単価表で初期値は現場閉所専用
                    // Picks the PrivateConstruction accomplish marked DefaultSetting. If none
                    // exists, the order falls back to 0; if more than one exists, SingleOrDefault
                    // throws InvalidOperationException.
                    state.CurrentAccomlishOrder.Value = (short)(siteClosingCorrectionMasterData.SiteClosingCorrectionAccomplishes.SingleOrDefault(x => x.SiteClosingSection == (short)SiteClosingSectionType.PrivateConstruction && x.DefaultSetting)?.AccomplishOrder ?? 0);
                }
            }
        }

        /// <summary>
        /// 現場閉所対象: 集計コード→設定
        /// </summary>
        private void SetInitialSiteClosingCorrectionAccomplishCodeData()
        {
            SiteClosingCorrectionMasterData siteClosingCorrectionMasterData = Construction.DynamicMasterData.SiteClosingCorrectionMasterData;
            // Set once; the database is read only while SourceSiteClosingCorrectionAccomplishCodes
            // is null.
            if (siteClosingCorrectionMasterData.SourceSiteClosingCorrectionAccomplishCodes != null) return;

            // A missing accomplish code database file throws DirectoryNotFoundException. This
            // method is called before the site-closing guards, so the throw happens even for unit
            // price kinds without site-closing data.
            if (System.IO.File.Exists(new SiteClosingCorrectionAccomplishCodeDBFile().DatabaseFilePath))
            {
                using (var lib = new SiteClosingCorrectionAccomplishCodeDBLibrary())
                {
                    siteClosingCorrectionMasterData.SourceSiteClosingCorrectionAccomplishCodes = lib.Select().Select(x =>
                       new SiteClosingCorrectionAccomplishCodeMaster(
                           x.AccomplishCode,
                           x.AccomplishName,
                           x.Remarks
                       )).ToArray();
                }
            }
            else
            {
                throw new System.IO.DirectoryNotFoundException();
            }
        }

        /// <summary>
        /// 補正マスタのその他補正 → ロードした単価表の情報を補間
        /// </summary>
        private void AddInitialCorrectionMasterDataOtherCorrections()
        {
            // Works on both master sections and appends to the correction, selection value and
            // input value tables. Its per-block guards let it run over populated data without
            // adding entries twice.
            var correctionMasterData = Construction.DynamicMasterData.CorrectionMasterData;
            var siteClosingCorrectionMasterData = Construction.DynamicMasterData.SiteClosingCorrectionMasterData;

            // With no database corrections nothing is appended, so
            // SetInitialCorrectionMasterDataCorrections must have run first.
            if (correctionMasterData.Corrections == null) return;

            // New entries collect in these lists and are merged into the stored arrays only at the
            // end, after every block has run.
            var tmpCorrections = new List<Correction>();        // 補正
            var tmpCorrectionSelectionValues = new List<CorrectionSelectionValue>();  // 補正選択値
            var tmpCorrectionInputValues = new List<CorrectionInputValue>();
            // 公共工事達観調査補正は現状単価表のほうにあるので違和感が無いように配置を同様にしておく
            long nextPriority = correctionMasterData.Corrections != null && correctionMasterData.Corrections.Any() ? correctionMasterData.Corrections.Max(x => x.Priority.Value) : 0;
            // Priority and display order continue from the largest existing values and are
            // pre-incremented for each new entry across every block below. With a largest priority
            // of 40 and display order of 25, the first appended correction gets 41 and 26, and the
            // next gets 42 and 27. Appended corrections therefore sort after the database ones, in
            // block order.
            long nextDisplayOrder = correctionMasterData.Corrections != null && correctionMasterData.Corrections.Any() ? correctionMasterData.Corrections.Max(x => x.DisplayOrder.Value) : 0;

            // その他補正
            if (!correctionMasterData.GetSpecificOriginCorrections(CorrectionOriginType.Other).Any())
            {
                // Tuple fields are code, display name, icon file name and correction type, in that
                // order.
                var correctionCodes = new List<(string, string, string, CorrectionType)>();
                correctionCodes.Add((correctionMasterData.StandardUnitPriceCorrectionCode.NightCorrectionCode.Value, "夜間補正(土木工事標準単価)", "NightTimeImage", CorrectionType.NightTime));
                correctionCodes.Add((correctionMasterData.StandardUnitPriceCorrectionCode.SnowCorrectionCode.Value, "豪雪補正(土木工事標準単価)", "HeavySnowfallRegionCorrectionImage", CorrectionType.NightTime));
                correctionCodes.Add((correctionMasterData.StandardUnitPriceCorrectionCode.TimeConstraintCorrectionCode.Value, "時間的制約(土木工事標準単価)", "TimeConstraintsImage", CorrectionType.Direct));

                foreach (var item in correctionCodes)
                {
                    var correctionCode = item.Item1;
                    var correctionName = item.Item2;
                    var correctionIconFileName = item.Item3;
                    var correctionType = item.Item4;

                    // An empty standard code skips that entry, so no correction is added without a
                    // code.
                    if (!string.IsNullOrEmpty(correctionCode))
                    {
                        // Each built-in entry has origin Other, CanNotPDFMatching set to true,
                        // target NotSet and priority order 0.
                        var correction = new Correction(
                            new CorrectionCodeElement(correctionCode),
                            new CorrectionNameElement(correctionName),
                            new CorrectionIconFileNameElement(correctionIconFileName),
                            new CorrectionTypeElement(correctionType),
                            new CorrectionTargetElement(CorrectionTargetType.NotSet),
                            new RemarksElement(string.Empty),
                            new CanNotPDFMatchingElement(true),
                            new CorrectionNameRegexElement("時間(.*?)制約"),
                            new PriorityElement(++nextPriority),
                            new DisplayOrderElement(++nextDisplayOrder),
                            new ReadOnlyElement<CorrectionOriginType>(CorrectionOriginType.Other),
                            new IsAlternativeCorrectionElement(false),
                            new PriorityOrderElement(0));
                        tmpCorrections.Add(correction);

                        // Only the time constraint correction gets choices: two selection values
                        // whose sequence and display order are 1 and 2.
                        if (correctionCode == correctionMasterData.StandardUnitPriceCorrectionCode.TimeConstraintCorrectionCode.Value)
                        {
                            var correctionSelectionValue1 = new CorrectionSelectionValue(new CorrectionCodeElement(correctionCode), new SelectionSequenceElement(1), new SelectionValueElement("1"), new SelectionDisplayValueElement("受ける"), new SelectionIconFileNameElement("TimeConstraintsImage"), new DisplayOrderElement(1));
                            tmpCorrectionSelectionValues.Add(correctionSelectionValue1);

                            var correctionSelectionValue2 = new CorrectionSelectionValue(new CorrectionCodeElement(correctionCode), new SelectionSequenceElement(2), new SelectionValueElement("1"), new SelectionDisplayValueElement("著しく受ける"), new SelectionIconFileNameElement("RemarkablyTimeConstraintsImage"), new DisplayOrderElement(2));
                            tmpCorrectionSelectionValues.Add(correctionSelectionValue2);
                        }
                    }
                }
            }

            // 現場閉所単価系 ← extra処理が発生しているのでマスタ側で一括管理とせずにここで管理する
            if (!correctionMasterData.NormalSiteClosingCorrections.Any() && siteClosingCorrectionMasterData.SiteClosingBasicUnitPriceCorrections.Any())
            {
                // Runs only when no normal site-closing corrections exist yet and site-closing
                // unit price rows were loaded. Each row becomes one PercentageAdjustment
                // correction.
                foreach (var basicUnitPriceCorrection in siteClosingCorrectionMasterData.SiteClosingBasicUnitPriceCorrections)
                {
                    // The kind lookup matches both section and kind sequence; two matching kinds
                    // make SingleOrDefault throw.
                    var siteClosingCorrectionKinds = siteClosingCorrectionMasterData.SiteClosingCorrectionKinds.SingleOrDefault(x => x.SiteClosingSection == basicUnitPriceCorrection.SiteClosingSection && x.CorrectionKindSequence == basicUnitPriceCorrection.CorrectionKindSequence);
                    var rates = siteClosingCorrectionMasterData.SiteClosingCorrectionRates.Where(x => x.SiteClosingSection == basicUnitPriceCorrection.SiteClosingSection && x.CorrectionKindSequence == basicUnitPriceCorrection.CorrectionKindSequence).ToArray();
                    var accomplishes = siteClosingCorrectionMasterData.SiteClosingCorrectionAccomplishes.Where(x => x.SiteClosingSection == basicUnitPriceCorrection.SiteClosingSection).ToArray();
                    // A unit price row without a matching kind, or without any rate for its
                    // section and kind, throws an Exception that stops the whole initial load.
                    if (siteClosingCorrectionKinds == null || !rates.Any()) throw new Exception("現場閉所補正データ不備");

                    // The correction code is the one generated for this unit price row while the
                    // site-closing tables loaded, and the target is copied from the row.
                    var correction = new Correction(
                        new CorrectionCodeElement(basicUnitPriceCorrection.CorrectionCode),
                        new CorrectionNameElement(basicUnitPriceCorrection.CorrectionDisplayName),
                        new CorrectionIconFileNameElement(basicUnitPriceCorrection.CorrectionIconFileName),
                        new CorrectionTypeElement(CorrectionType.PercentageAdjustment),
                        new CorrectionTargetElement(basicUnitPriceCorrection.CorrectionTarget),
                        new RemarksElement(string.Empty),
                        new CanNotPDFMatchingElement(false),
                        new CorrectionNameRegexElement(string.Empty),
                        new PriorityElement(++nextPriority),
                        new DisplayOrderElement(++nextDisplayOrder),
                        new ReadOnlyElement<CorrectionOriginType>(CorrectionOriginType.SiteClosingCorrectionBasedOnUnitPrice),
                        new IsAlternativeCorrectionElement(false),
                        new PriorityOrderElement(0));
                    tmpCorrections.Add(correction);

                    // Paired with an input value record whose default, placeholder and check
                    // formula are empty strings.
                    var correctionInputValue = new CorrectionInputValue(new CorrectionCodeElement(basicUnitPriceCorrection.CorrectionCode), new DefaultInputValueElement(string.Empty), new PlaceHolderValueElement(string.Empty), new InputCheckFormulaElement(string.Empty));
                    tmpCorrectionInputValues.Add(correctionInputValue);
                }
            }

            // 現場閉所補正(建築_土木共通)
            if (!correctionMasterData.GetSpecificOriginCorrections(CorrectionOriginType.SiteClosingCorrection).Any())
            {
                // One correction per site-closing row, built from its market unit price code, name
                // and icon, with origin SiteClosingCorrection and type PercentageAdjustment. Each
                // also gets an empty input value record.
                foreach (var siteClosingCorrection in siteClosingCorrectionMasterData.SiteClosingCorrections)
                {
                    var correction = new Correction(
                       new CorrectionCodeElement(siteClosingCorrection.MarketUnitPriceCorrectionCode),
                       new CorrectionNameElement(siteClosingCorrection.MarketUnitPriceCorrectionDisplayName),
                       new CorrectionIconFileNameElement(siteClosingCorrection.MarketUnitPriceCorrectionIconFileName),
                       new CorrectionTypeElement(CorrectionType.PercentageAdjustment),
                       new CorrectionTargetElement(CorrectionTargetType.NotSet),
                       new RemarksElement(string.Empty),
                       new CanNotPDFMatchingElement(false),
                       new CorrectionNameRegexElement(string.Empty),
                       new PriorityElement(++nextPriority),
                       new DisplayOrderElement(++nextDisplayOrder),
                       new ReadOnlyElement<CorrectionOriginType>(CorrectionOriginType.SiteClosingCorrection),
                       new IsAlternativeCorrectionElement(false),
                       new PriorityOrderElement(0));
                    tmpCorrections.Add(correction);

                    var correctionInputValue = new CorrectionInputValue(new CorrectionCodeElement(siteClosingCorrection.MarketUnitPriceCorrectionCode), new DefaultInputValueElement(string.Empty), new PlaceHolderValueElement(string.Empty), new InputCheckFormulaElement(string.Empty));
                    tmpCorrectionInputValues.Add(correctionInputValue);
                }
            }

            // 現場閉所異常な自然現象調整
            if (!correctionMasterData.GetSpecificOriginCorrections(CorrectionOriginType.SiteClosingCorrectionAbnormalNaturalEvents).Any())
            {
                // A second pass over the same rows builds one correction each from the standard
                // unit price code, name and icon, with type NightTime and origin
                // SiteClosingCorrectionAbnormalNaturalEvents. This block adds no input value
                // records.
                foreach (var siteClosingCorrection in siteClosingCorrectionMasterData.SiteClosingCorrections)
                {
                    var correction = new Correction(
                     new CorrectionCodeElement(siteClosingCorrection.StandardUnitPriceCorrectionCode),
                     new CorrectionNameElement(siteClosingCorrection.StandardUnitPriceCorrectionDisplayName),
                     new CorrectionIconFileNameElement(siteClosingCorrection.StandardUnitPriceCorrectionIconFileName),
                     new CorrectionTypeElement(CorrectionType.NightTime),
                     new CorrectionTargetElement(CorrectionTargetType.NotSet),
                     new RemarksElement(string.Empty),
                     new CanNotPDFMatchingElement(false),
                     new CorrectionNameRegexElement(string.Empty),
                     new PriorityElement(++nextPriority),
                     new DisplayOrderElement(++nextDisplayOrder),
                     new ReadOnlyElement<CorrectionOriginType>(CorrectionOriginType.SiteClosingCorrectionAbnormalNaturalEvents),
                     new IsAlternativeCorrectionElement(false),
                     new PriorityOrderElement(0));
                    tmpCorrections.Add(correction);
                }
            }

            // 代替調整系
            if (!correctionMasterData.GetSpecificOriginCorrections(CorrectionOriginType.Normal).Where(x => x.CorrectionCode.Value is "CR801" or "CR802" or "CR803" or "CR804").Any())
            {
                // The guard above looks only at Normal-origin corrections with codes CR801 to
                // CR804, and the entries built here carry Normal origin, so a later call finds
                // them and skips. They copy the code master's fields but set IsAlternative to
                // true.
                foreach (CorrectionCodeMaster correctionCodeMaster in correctionMasterData.CorrectionCodes.Where(x => x.CorrectionCode is "CR801" or "CR802" or "CR803" or "CR804"))
                {
                    var correction = new Correction(
                        new CorrectionCodeElement(correctionCodeMaster.CorrectionCode),
                        new CorrectionNameElement(correctionCodeMaster.CorrectionName),
                        new CorrectionIconFileNameElement(correctionCodeMaster.CorrectionIconFileName),
                        new CorrectionTypeElement(correctionCodeMaster.CorrectionType),
                        new CorrectionTargetElement(correctionCodeMaster.CorrectionTargetType),
                        new RemarksElement(correctionCodeMaster.Remarks),
                        new CanNotPDFMatchingElement(correctionCodeMaster.CanNotPDFMatching),
                        new CorrectionNameRegexElement(correctionCodeMaster.CorrectionNameRegex),
                        new PriorityElement(++nextPriority),
                        new DisplayOrderElement(++nextDisplayOrder),
                        new ReadOnlyElement<CorrectionOriginType>(CorrectionOriginType.Normal),
                        new IsAlternativeCorrectionElement(true),
                        new PriorityOrderElement(0));
                    tmpCorrections.Add(correction);

                    var correctionInputValue = new CorrectionInputValue(new CorrectionCodeElement(correctionCodeMaster.CorrectionCode), new DefaultInputValueElement(string.Empty), new PlaceHolderValueElement(string.Empty), new InputCheckFormulaElement(string.Empty));
                    tmpCorrectionInputValues.Add(correctionInputValue);
                }
            }

            // Each temporary list is merged only when it is non-empty. It is appended after the
            // existing array when that holds rows, or stored on its own when the existing value is
            // null or empty.
            if (tmpCorrections.Any())
            {
                // 補正
                if (correctionMasterData.Corrections != null && correctionMasterData.Corrections.Any())
                {
                    var correctionDatas = correctionMasterData.Corrections.ToList();
                    correctionDatas.AddRange(tmpCorrections);
                    correctionMasterData.Corrections = correctionDatas.ToArray();
                }
                else
                {
                    correctionMasterData.Corrections = tmpCorrections.ToArray();
                }
            }

            // Selection values come only from the time constraint block, so this merge is skipped
            // when that code was empty or the Other corrections already existed.
            if (tmpCorrectionSelectionValues.Any())
            {
                // 補正選択値
                if (correctionMasterData.CorrectionSelectionValues != null && correctionMasterData.CorrectionSelectionValues.Any())
                {
                    var correctionSelectionValues = correctionMasterData.CorrectionSelectionValues.ToList();
                    correctionSelectionValues.AddRange(tmpCorrectionSelectionValues);
                    correctionMasterData.CorrectionSelectionValues = correctionSelectionValues.ToArray();
                }
                else
                {
                    correctionMasterData.CorrectionSelectionValues = tmpCorrectionSelectionValues.ToArray();
                }
            }

            // Input values come from the site-closing unit price, site-closing and alternative
            // blocks.
            if (tmpCorrectionInputValues.Any())
            {
                // 補正入力値
                if (correctionMasterData.CorrectionInputValues != null && correctionMasterData.CorrectionInputValues.Any())
                {
                    var correctionInputValues = correctionMasterData.CorrectionInputValues.ToList();
                    correctionInputValues.AddRange(tmpCorrectionInputValues);
                    correctionMasterData.CorrectionInputValues = correctionInputValues.ToArray();
                }
                else
                {
                    correctionMasterData.CorrectionInputValues = tmpCorrectionInputValues.ToArray();
                }
            }
        }

        /// <summary>
        /// 単価系マスタ情報追加処理
        /// </summary>
        private void AddRateDetailMasterData(RateDetailStackEntity rateDetailStack)
        {
            // 使用されている工区からの単価情報をマスタに当てるのでStackを工区クールとして取り扱う。

            // 既に取り込まれているか確認する
            if (ExistsRateDetailMasterData(rateDetailStack)) return;

            // マスタ情報取得
            RateDetailMasterData rateDetailMasterData = Construction.DynamicMasterData.RateDetailMasterData;

            // マスタ格納用リスト作成(配列は後で入れ直す)
            var items = new List<RateDetailItemEntity>();
            // The existing table is copied into a list so new rows can be appended; a null table
            // starts from an empty list.
            if (rateDetailMasterData.RateDetails != null)
            {
                items.AddRange(rateDetailMasterData.RateDetails);
            }

            // 単価情報を取り込み
            using (var rateDetailLibrary = new RateDetailDBLibrary(
                rateDetailStack.BasicUnitPriceYear.Value,
                rateDetailStack.BasicUnitPriceMonth.Value,
                rateDetailStack.BasicUnitPriceRevision.Value,
                rateDetailStack.BasicUnitPriceCategoryCode.Value))
            {
                // Rows for the stack's unit price code are read from a library opened for its
                // year, month, revision and category. All five key values are stamped on each row
                // from the stack, while sequence, rate sequence, names and formula come from the
                // row. An empty minimum or maximum text becomes null; any other text goes through
                // Utility.ConvertToRoundDecimal.
                var iePartsItems = rateDetailLibrary.Select(rateDetailStack.BasicUnitPriceCode.Value).Select(x => new RateDetailItemEntity(
                    new BasicUnitPriceYearElement(rateDetailStack.BasicUnitPriceYear.Value),
                    new BasicUnitPriceMonthElement(rateDetailStack.BasicUnitPriceMonth.Value),
                    new BasicUnitPriceRevisionElement(rateDetailStack.BasicUnitPriceRevision.Value),
                    new BasicUnitPriceCategoryCodeElement(rateDetailStack.BasicUnitPriceCategoryCode.Value),
                    new BasicUnitPriceCodeElement(rateDetailStack.BasicUnitPriceCode.Value),
                    new BasicUnitPriceSequenceElement(x.BasicUnitPriceSequence),
                    new RateSequenceElement(x.RateSequence),
                    new DisplayNameElement(x.DisplayName),
                    new RateDetailMinimumValueElement(!string.IsNullOrEmpty(x.MinimumValue) ? Utility.ConvertToRoundDecimal(x.MinimumValue) : null),
                    new RateDetailMaximumValueElement(!string.IsNullOrEmpty(x.MaximumValue) ? Utility.ConvertToRoundDecimal(x.MaximumValue) : null),
                    new RateDisplayNameElement(x.RateDisplayName),
                    new RateFormulaElement(x.RateFormula))).ToArray();

                // マスタに取り込み
                items.AddRange(iePartsItems);
                // A new array replaces the stored one, so readers that hold the previous array
                // keep its old contents.
                rateDetailMasterData.RateDetails = items.ToArray();
            }
        }

        /// <summary>
        /// 単価系マスタ情報削除処理
        /// </summary>
        private void RemoveRateDetailMastarData(RateDetailStackEntity rateDetailStack)
        {
            // 使用されている工区からの単価情報をマスタに当てるのでStackを工区クールとして取り扱う。

            // 既に1つ以上が取り込まれている場合は処理完了
            if (ExistsSameKeyRateDetailStack(rateDetailStack)) return;

            // マスタ情報取得
            RateDetailMasterData rateDetailMasterData = Construction.DynamicMasterData.RateDetailMasterData;

            // マスタ格納用リスト作成(配列は後で入れ直す)
            var items = new List<RateDetailItemEntity>();
            // Copied into a list the same way as when adding, so that matching rows can be
            // removed.
            if (rateDetailMasterData.RateDetails != null)
            {
                items.AddRange(rateDetailMasterData.RateDetails);
            }

            // 単価情報を取り込みから削除
            foreach (var target in items.Where(x =>
                x.BasicUnitPriceYear.Value == rateDetailStack.BasicUnitPriceYear.Value
                && x.BasicUnitPriceMonth.Value == rateDetailStack.BasicUnitPriceMonth.Value
                && x.BasicUnitPriceRevision.Value == rateDetailStack.BasicUnitPriceRevision.Value
                && x.BasicUnitPriceCategoryCode.Value == rateDetailStack.BasicUnitPriceCategoryCode.Value
                && x.BasicUnitPriceCode.Value == rateDetailStack.BasicUnitPriceCode.Value).ToArray())
            {
                // Removal targets rows that match all five key values, whatever their
                // BasicUnitPriceSequence. The matches are materialised with ToArray first,
                // because removing from a List while enumerating a live query over it throws
                // InvalidOperationException.
                items.Remove(target);
            }

            // マスタに取り込み
            if (items.Count() == 0)
            {
                // An emptied table is stored as null, which ExistsRateDetailMasterData treats the
                // same as an empty one.
                rateDetailMasterData.RateDetails = null;
            }
            else
            {
                rateDetailMasterData.RateDetails = items.ToArray();
            }
        }

        /// <summary>
        /// 受け取ったスタックと同じ年月のマスタ情報が存在するか
        /// Sequenceが1以外の場合はスタック自体は新規追加か増設になるのでfalseで良い
        /// </summary>
        private bool ExistsRateDetailMasterData(RateDetailStackEntity rateDetailStack)
        {
            // マスタ情報取得
            var items = Construction.DynamicMasterData.RateDetailMasterData.RateDetails;
            // A null or empty table means nothing has been loaded yet.
            if (items == null || items.Count() == 0) return false;

            // Presence is decided by a row with the stack's five key values and
            // BasicUnitPriceSequence 1.
            return items.Any(x =>
                x.BasicUnitPriceYear.Value == rateDetailStack.BasicUnitPriceYear.Value
                && x.BasicUnitPriceMonth.Value == rateDetailStack.BasicUnitPriceMonth.Value
                && x.BasicUnitPriceRevision.Value == rateDetailStack.BasicUnitPriceRevision.Value
                && x.BasicUnitPriceCategoryCode.Value == rateDetailStack.BasicUnitPriceCategoryCode.Value
                && x.BasicUnitPriceCode.Value == rateDetailStack.BasicUnitPriceCode.Value
                && x.BasicUnitPriceSequence.Value == 1);
        }

        /// <summary>
        /// 同じ年月のRateDetailStackEntityが存在するか(自分以外)
        /// </summary>
        private bool ExistsSameKeyRateDetailStack(RateDetailStackEntity source)
        {
            // An empty StackNodes collection means no other stack can share the key.
            if (Construction.StackNodes.Count() == 0) return false;

            // The stack itself is excluded by StackId, so a removed stack that is still listed
            // does not count as its own duplicate. Stacks that are not rate-detail stacks never
            // match.
            return Construction.StackNodes.Any(x =>
                x.Stack is RateDetailStackEntity unitPriceStack
                && unitPriceStack.BasicUnitPriceYear.Value == source.BasicUnitPriceYear.Value
                && unitPriceStack.BasicUnitPriceMonth.Value == source.BasicUnitPriceMonth.Value
                && unitPriceStack.BasicUnitPriceRevision.Value == source.BasicUnitPriceRevision.Value
                && unitPriceStack.BasicUnitPriceCategoryCode.Value == source.BasicUnitPriceCategoryCode.Value
                && unitPriceStack.BasicUnitPriceCode.Value == source.BasicUnitPriceCode.Value
                && unitPriceStack.StackId.Value != source.StackId.Value);
        }

        /// <summary>
        /// 初期データ設定(標準単価　諸雑費集計)
        /// </summary>
        private void SetInitialBasicUnitPriceAggregateMasterData()
        {
            var basicUnitPriceAggregateMasterData = Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData;

            // マスタデータが揃っている場合は何もしない
            if (basicUnitPriceAggregateMasterData.SourceBasicUnitPriceAggregates is not null ||
                basicUnitPriceAggregateMasterData.SourceOriginalBasicUnitPricesToAggregates is not null)
            {
                // Returns when either aggregate table is already set, even if the other one is
                // not.
                return;
            }

            // groupList keeps the codes per unit price version, while codeList gathers every code
            // from every version.
            var groupList = new List<BasicUnitPriceAggregateCodeGroupEntity>();
            var codeList = new List<string>();
            // Only the first version read sets the default aggregate category code.
            bool isInitialized = false; // 標準設定累計CD設定終了フラグ

            // 集計コードの取り込み(単価表バージョン分)
            foreach (var value in Construction.UnitPriceKind.BasicUnitPrices)
            {
                // One library is opened per unit price version listed on the unit price kind,
                // keyed by year, month, revision and category code.
                using (var lib = new BasicUnitPriceToAggregateDBLibrary(
                    value.BasicUnitPriceYear.Value,
                    value.BasicUnitPriceMonth.Value,
                    value.BasicUnitPriceRevision.Value,
                    value.BasicUnitPriceCategoryCode.Value))
                {
                    // Materialised once because it is enumerated twice, for the code list and for
                    // the default lookup.
                    var data = lib.Select().ToArray();
                    var codes = data.Select(x => x.BasicUnitPriceAggregateCategoryCode).ToArray();
                    var groupEntity = new BasicUnitPriceAggregateCodeGroupEntity(
                        value.BasicUnitPriceYear.Value,
                        value.BasicUnitPriceMonth.Value,
                        value.BasicUnitPriceRevision.Value,
                        value.BasicUnitPriceCategoryCode.Value,
                        codes);

                    groupList.Add(groupEntity);
                    codeList.AddRange(codes);

                    // 標準設定累計CD設定
                    if (!isInitialized)
                    {
                        // Single requires exactly one row with DefaultSetting in the first
                        // version; none or several throw InvalidOperationException. An empty
                        // BasicUnitPrices list leaves the default code unset.
                        var defaultEntity = data.Single(x => x.DefaultSetting);
                        basicUnitPriceAggregateMasterData.SourceDefaultBasicUnitPriceAggregateCategoryCode = defaultEntity.BasicUnitPriceAggregateCategoryCode;
                        isInitialized = true;
                    }
                }
            }

            // 重複は除外
            basicUnitPriceAggregateMasterData.BasicUnitPriceAggregateCodes = codeList.Distinct().ToArray();
            // Groups keep each version's codes as read, while the flat list drops repeats.
            // Versions with codes A, B and B, C give groups {A, B} and {B, C} and the flat list A,
            // B, C.
            basicUnitPriceAggregateMasterData.SourceBasicUnitPriceAggregateCodeGroups = groupList.ToArray();

            // 標準単価　諸雑費集計情報
            using (var lib = new BasicUnitPriceAggregateDBLibrary())
            {
                // Aggregate names, unit price types and display orders come from a library opened
                // without version values and shared by all versions.
                var entities = lib.SelectBasicUnitPriceAggregates();
                basicUnitPriceAggregateMasterData.SourceBasicUnitPriceAggregates = entities.Select(x => new BasicUnitPriceAggregateItemEntity(
                    x.BasicUnitPriceAggregateCategoryCode,
                    x.BasicUnitPriceAggregateCategoryName,
                    x.BasicUnitPriceType,
                    x.DisplayOrder)).ToArray();

                // 単価集計設定
                var oEntities = lib.SelectOriginalBasicUnitPricesToAggregates();
                // Keeps a default flag and display order per category code. Setting this also
                // makes the guard at the top return on later calls.
                basicUnitPriceAggregateMasterData.SourceOriginalBasicUnitPricesToAggregates = oEntities.Select(x => new OriginalBasicUnitPriceAggregateItemEntity(
                    x.BasicUnitPriceAggregateCategoryCode,
                    x.DefaultSetting,
                    x.DisplayOrder)).ToArray();
            }
        }
    }
}
