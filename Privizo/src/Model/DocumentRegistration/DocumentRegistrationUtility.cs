/*
 * Static helpers for unit price document registration, working on the construction and stack
 * manager that CoreContext holds. The Add methods build a new classification or special stack,
 * copy parent-derived values through RegistrationInheritence, attach corrections and request
 * focus. They then add the stack through StackManager between two undo entries that call
 * EvaluateUpperErrors. The Is… predicates use stack type, source, edition and whether the unit
 * price kind database exists to decide which restore, update, dialog and conversion actions apply.
 * The Create… methods build yardstick, machine operation, construction package and basic unit
 * price stacks from original, registered or price database records, with their locations and
 * correction lists, and mostly return null when the record is missing.
 */
using Microsoft.Practices.ServiceLocation;
using Prism.Unity;
using Privizo.Common;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Location;
using Privizo.Core.Entities.Master.Corrections;
using Privizo.Core.Entities.PDFSource;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Entities.UnitPriceKind;
using Privizo.Core.Interfaces;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using Privizo.Core.StackData;
using Privizo.SQLite.DBEntities;
using Privizo.Core.Util;
using Privizo.Elements;
using Privizo.Model.Corrections.Utilities;
using Privizo.Model.Location.Utilities;
using Privizo.Model.SundryExpense;
using Privizo.Model.Utilities;
using Privizo.Types;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Privizo.Common.Utility;

namespace Privizo.Model.DocumentRegistration
{
    /// <summary>
    ///  単価書登録に関するUtilityクラスです。
    /// </summary>
    public static class DocumentRegistrationUtility
    {
        /// <summary>
        /// Read from CoreContext on every access, because an expression-bodied property is
        /// evaluated each time. Each call therefore sees the stack manager that is current at that
        /// moment, not one captured earlier.
        /// </summary>
        private static Core.Managers.StackManager StackManager => Core.CoreContext.StackManager;
        /// <summary>
        /// Also re-read on every access. Methods that take a ConstructionEntity parameter use that
        /// parameter instead, so they may work on a construction other than this one.
        /// </summary>
        private static Core.Entities.Construction.ConstructionEntity Construction => Core.CoreContext.Construction;

        /// <summary>
        /// Copies the per-number sundry expense target flags from a source stack onto target using
        /// CopyFrom. Does nothing when either argument is null, or when the source is a
        /// BaseStackEntity that is not a StackEntity, because in this method only StackEntity
        /// supplies IsSundryExpenseTargets.
        /// </summary>
        public static void CopySundryExpenseFlags(BaseStackEntity baseStackEntity, IStack target)
        {
            if (baseStackEntity == null || target is null) return;

            if (!(baseStackEntity is StackEntity stackEntity)) return;

            target.IsSundryExpenseTargets.CopyFrom(stackEntity.IsSundryExpenseTargets);
        }

        /// <summary>
        /// For a sundry expense or rate detail stack that has a sundry expense number from 1 to 6,
        /// visits the StackEntity children of the stack's parent. For each child it clears that
        /// number's IsSundryExpenseTargets flag through UndoRedo.AddUndo; undo writes back the
        /// value read before the entry was recorded.
        /// </summary>
        public static void RemoveSundryExpenseKindSelection(ConstructionEntity construction, BaseStackEntity baseStackEntity)
        {
            // Any other stack type returns at once. Only these two types take part in the sundry
            // expense number handling below.
            switch (baseStackEntity.StackType.Value)
            {
                case StackType.SundryExpense:
                case StackType.RateDetail:
                    break;

                default:
                    return;
            }

            // Both accepted stack types must have a runtime class derived from
            // SystemUnitPriceCalculateStackEntity. Any other class with one of these stack types
            // throws InvalidCastException instead of being skipped.
            if (!(baseStackEntity is SystemUnitPriceCalculateStackEntity sundryExpenseStackEntity))
                throw new InvalidCastException();

            // A sundry expense stack whose process type is None leaves without recording anything.
            // Rate detail stacks are not SundryExpenseStackEntity, so they skip this test and go
            // on to the number check.
            if (sundryExpenseStackEntity is SundryExpenseStackEntity se && se.SundryExpenseProcessType.Value == SundryExpenseProcessType.None)
                return;

            var number = sundryExpenseStackEntity.SundryExpenseNumber.Value;
            // Enumerable.Range(1, 6) yields 1 through 6 inclusive. Number 6 continues, while 0 or
            // 7 returns early. The same number is later used as the index into
            // IsSundryExpenseTargets, so only these six values reach the indexer.
            if (!Enumerable.Range(1, 6).Contains(number))
                return;

            // The given stack's parent node is treated as the classification, and all of its
            // children are read. OfType drops every child that is not a StackEntity, and a child
            // of the right class is visited whatever its stack type.
            var stackNode = construction.StackNodes.GetStackNode(baseStackEntity.StackId);
            var classificationStack = construction.StackNodes.GetStack(stackNode.ParentStackId);
            var sundryExpenseStacks = construction.StackNodes.GetChildStacks(classificationStack.StackId).OfType<StackEntity>();
            foreach (var child in sundryExpenseStacks)
            {
                // The flag is read before the entry is recorded, so the undo action restores this
                // snapshot rather than whatever value the flag holds when undo runs.
                var beforeIsSundryExpenseTargetsValue = child.IsSundryExpenseTargets[number].Value;
                // Each lambda captures child and number. In C# 5 and later a foreach variable is
                // fresh on every iteration, so each recorded entry refers to its own sibling and
                // not to the last one visited.
                Core.UndoRedo.UndoRedo.AddUndo
                    (redo: () => { child.IsSundryExpenseTargets[number].Value = false; },
                     undo: () => { child.IsSundryExpenseTargets[number].Value = beforeIsSundryExpenseTargetsValue; });
            }
        }

        /// <summary>
        /// Creates a classification under parentStackId and returns the new id. Steps in order:
        /// build the entity with classification rounding and expense aggregates, add every
        /// correction from CorrectionCreationUtility, apply the parent inheritance, set the focus
        /// request, read the summary settings, then add the stack between the two undo entries.
        /// </summary>
        public static StackIdElement AddClassification(StackIdElement parentStackId)
        {
            var parentStack = Construction.StackNodes.GetStack(parentStackId);
            // The inheritance helper is built from the parent before the child exists. It is
            // applied only after the child's corrections have been added, so it runs on an entity
            // that already carries its full correction list.
            var fromInheritence = new Core.Inheritences.RegistrationInheritence(Core.Inheritences.RegistrationInheritationReason.Stack, parentStack, StackManager, false);

            var roundSetting = Construction.RoundSetting.Classification;
            // The aggregate set depends on whether a construction package detail sits above the
            // parent. The two special Add methods compute it the same way.
            var expenseAggregates = StackManager.GetAllExpenseKindAggregates(StackManager.IsExistsUpperConstructionPackageDetail(parentStackId, false)).ToArray();
            var classification = new ClassificationStackEntity(roundSetting, expenseAggregates);
            // ToArray materializes the corrections before AddRange. The special yardstick variant
            // passes the sequence without materializing it.
            classification.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(Construction).ToArray());

            fromInheritence.Inherit(classification);

            // The focus request is stored with the new id before the stack enters the tree through
            // StackManager.Add.
            FocusRequestIdStore.Set(classification.StackId);

            // サマリ設定取得
            var classificationToSummaryConditions = new ClassificationSummaryConditionsEntity(
            forwardSentence: (string)App.SettingsData[nameof(Properties.Settings.Default.SetClassificationToSummarySetting_ForwardSentence)],
            backwardSentence: (string)App.SettingsData[nameof(Properties.Settings.Default.SetClassificationToSummarySetting_BackwardSentence)],
            selectedDigitIndex: (int)App.SettingsData[nameof(Properties.Settings.Default.SetClassificationToSummarySetting_SelectedDigitIndex)],
            checkBoxIsChecked: (bool)App.SettingsData[nameof(Properties.Settings.Default.SetClassificationToSummarySetting_CheckBoxIsChecked)],
            reWriteSummaryType: (ReWriteSummaryType)App.SettingsData[nameof(Properties.Settings.Default.SetClassificationToSummarySetting_ReWriteSummaryType)],
            lowerClassificationForwardSentence: (string)App.SettingsData[nameof(Properties.Settings.Default.SetLowerClassificationToSummarySetting_ForwardSentence)],
            lowerClassificationBackwardSentence: (string)App.SettingsData[nameof(Properties.Settings.Default.SetLowerClassificationToSummarySetting_BackwardSentence)],
            lowerClassificationSelectedDigitIndex: (int)App.SettingsData[nameof(Properties.Settings.Default.SetLowerClassificationToSummarySetting_SelectedDigitIndex)],
            lowerClassificationCheckBoxIsChecked: (bool)App.SettingsData[nameof(Properties.Settings.Default.SetLowerClassificationToSummarySetting_CheckBoxIsChecked)],
            lowerClassificationReWriteSummaryType: (ReWriteSummaryType)App.SettingsData[nameof(Properties.Settings.Default.SetLowerClassificationToSummarySetting_ReWriteSummaryType)]
            );

            // Recorded just before the add, this entry has only an undo action, while the entry
            // after the add has only a redo action. Together they bracket StackManager.Add: undo
            // calls EvaluateUpperErrors on the parent id once the add is undone, and redo calls it
            // on the new classification once it is added.
            Core.UndoRedo.UndoRedo.AddUndo
                (redo: () => { },
                 undo: () => StackManager.EvaluateUpperErrors(parentStackId));
            // Only classifications pass summary conditions to StackManager.Add. The special stack
            // methods call the overload without them.
            StackManager.Add(parentStackId, classification, classificationToSummaryConditions);
            Core.UndoRedo.UndoRedo.AddUndo
                (redo: () => StackManager.EvaluateUpperErrors(classification),
                 undo: () => { });
            return classification.StackId;
        }

        /// <summary>
        /// Same sequence as AddClassification, but for a special yardstick: default-type yardstick
        /// rounding, all corrections, parent inheritance, focus request, then an add bracketed by
        /// the two EvaluateUpperErrors undo entries. No summary conditions are passed, and the new
        /// stack id is returned.
        /// </summary>
        public static StackIdElement AddSpecialYardstick(StackIdElement parentStackId)
        {
            var parentStack = Construction.StackNodes.GetStack(parentStackId);
            var fromInheritence = new Core.Inheritences.RegistrationInheritence(Core.Inheritences.RegistrationInheritationReason.Stack, parentStack, StackManager, false);

            // PriceTableType.Default is fixed here. The original yardstick creator below instead
            // reads the price table type from the database record.
            var roundSetting = Construction.RoundSetting.GetYardstickRoundSetting(PriceTableType.Default);
            var expenseAggregates = StackManager.GetAllExpenseKindAggregates(StackManager.IsExistsUpperConstructionPackageDetail(parentStackId, false)).ToArray();
            var specialYardstick = new SpecialYardstickStackEntity(roundSetting, expenseAggregates);
            specialYardstick.Corrections.AddRange(CorrectionCreationUtility.GetAllCorrections(Construction));

            fromInheritence.Inherit(specialYardstick);

            FocusRequestIdStore.Set(specialYardstick.StackId);

            Core.UndoRedo.UndoRedo.AddUndo
                (redo: () => { },
                 undo: () => StackManager.EvaluateUpperErrors(parentStackId));
            StackManager.Add(parentStackId, specialYardstick);
            Core.UndoRedo.UndoRedo.AddUndo
                (redo: () => StackManager.EvaluateUpperErrors(specialYardstick),
                 undo: () => { });
            return specialYardstick.StackId;
        }

        /// <summary>
        /// Adds a special basic unit price of type Material with the default aggregate category
        /// code from the master data, and returns its id. Unlike the other Add methods, it attaches
        /// only the corrections for its basic unit price type plus site closing corrections. After
        /// the add it also asks BasicUnitPriceAggregateManager to sync the new stack's unit price.
        /// </summary>
        public static StackIdElement AddSpecialBasicUnitPrice(StackIdElement parentStackId)
        {
            var parentStack = Construction.StackNodes.GetStack(parentStackId);
            var fromInheritence = new Core.Inheritences.RegistrationInheritence(Core.Inheritences.RegistrationInheritationReason.Stack, parentStack, StackManager, false);

            var expenseAggregates = StackManager.GetAllExpenseKindAggregates(StackManager.IsExistsUpperConstructionPackageDetail(parentStackId, false)).ToArray();
            var specialBasicUnitPrice = new SpecialBasicUnitPriceStackEntity(expenseAggregates, BasicUnitPriceType.Material, Core.CoreContext.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData.DefaultBasicUnitPriceAggregateCategoryCode);

            var corrections = new List<CorrectionEntity>();
            // Corrections are chosen by the stack's own BasicUnitPriceType, which is Material at
            // creation. Site closing corrections are built from the stack itself, so the entity
            // must exist before the list is filled.
            corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceTypeCorrections(Construction, specialBasicUnitPrice.BasicUnitPriceType));
            corrections.AddRange(CorrectionCreationUtility.GetSiteClosingCorrections(specialBasicUnitPrice, Construction.DynamicMasterData.CorrectionMasterData));
            specialBasicUnitPrice.Corrections.AddRange(corrections);

            fromInheritence.Inherit(specialBasicUnitPrice);

            // In this method the undo-only entry is recorded before the focus request is set, but
            // still before StackManager.Add, so it keeps the same bracketing of the add.
            Core.UndoRedo.UndoRedo.AddUndo
                (redo: () => { },
                 undo: () => StackManager.EvaluateUpperErrors(parentStackId));

            FocusRequestIdStore.Set(specialBasicUnitPrice.StackId);

            StackManager.Add(parentStackId, specialBasicUnitPrice);
            // The sync runs after the stack has been added and before the redo-only entry is
            // recorded.
            Core.CoreContext.BasicUnitPriceAggregateManager.SyncUnitPrice(specialBasicUnitPrice);

            Core.UndoRedo.UndoRedo.AddUndo
                (redo: () => StackManager.EvaluateUpperErrors(specialBasicUnitPrice),
                 undo: () => { });
            return specialBasicUnitPrice.StackId;
        }

        /// <summary>
        /// Returns true when a special stack's stored Source can still be found. Requires the unit
        /// price kind database, a special basic unit price, yardstick, machine operation or
        /// construction package stack with a non-null Source, and no ancestor whose type is an
        /// original price table. Every other stack class sets source to null and returns false.
        /// </summary>
        public static bool IsRestorableSpecialStack(ConstructionEntity construction, IBaseStack stack)
        {
            if (!construction.ExistsUnitPriceKindDB.Value)
                return false;

            StackEntity source;
            switch (stack)
            {
                case SpecialBasicUnitPriceStackEntity specialBasicUnitPriceStackEntity:
                    source = specialBasicUnitPriceStackEntity.Source;
                    break;

                case SpecialYardstickStackEntity specialYardstickStackEntity:
                    source = specialYardstickStackEntity.Source;
                    break;

                case SpecialMachineOperationStackEntity specialMachineOperationStackEntity:
                    source = specialMachineOperationStackEntity.Source;
                    break;

                case SpecialConstructionPackageStackEntity specialConstructionPackageEntity:
                    source = specialConstructionPackageEntity.Source;
                    break;

                default:
                    source = null;
                    break;
            }

            if (source is null) return false;

            // Any ancestor of an original price table type blocks the result, whatever kind of
            // source the stack holds. ToArray takes the whole ancestor list before testing it.
            if (construction.StackNodes.GetAncestors(stack).ToArray().Any(x => x.StackType.Value.IsOriginalPriceTable()))
                return false;

            bool checkResult;
            switch (source)
            {
                case PriceTableStackEntity priceTableStackEntity:
                    // A price table source of an original type must exist in the original price
                    // database. A price table source of any other type passes without a lookup.
                    checkResult = priceTableStackEntity.StackType.Value.IsOriginalPriceTable() ? DBUtility.ExistsInOriginalPriceDB(priceTableStackEntity) : true;
                    break;

                case BasicUnitPriceStackEntity basicUnitPriceStackEntity:
                    {
                        // An original basic unit price must be found by code in the original
                        // database. A registered one must match a code among the construction's
                        // RegistrationBasicUnitPrices. Any other basic unit price stack type
                        // passes.
                        if (basicUnitPriceStackEntity.StackType.Value == StackType.OriginalBasicUnitPrice)
                        {
                            checkResult = DBUtility.GetOriginalBasicUnitPrice(basicUnitPriceStackEntity.BasicUnitPriceCode.Value) != null;
                        }
                        else if (basicUnitPriceStackEntity.StackType.Value == StackType.RegistrationBasicUnitPrice)
                        {
                            checkResult = construction.RegistrationBasicUnitPrices.Select(x => x.Item1).Any(x => x.BasicUnitPriceCode.Value == basicUnitPriceStackEntity.BasicUnitPriceCode.Value);
                        }
                        else
                        {
                            checkResult = true;
                        }
                    }
                    break;

                // A source of any other entity class counts as not restorable.
                default:
                    checkResult = false;
                    break;
            }
            return checkResult;
        }

        /// <summary>
        /// For an original yardstick, machine operation or construction package, collects the
        /// direct children whose edition (year, month, revision) is older than the edition stored
        /// for the same category in the construction's UnitPriceKind. Returns true when any were
        /// collected. updateTargetList is always assigned, and it stays empty when the stack is
        /// null or of another type.
        /// </summary>
        public static bool IsUpdateLatestStack(IBaseStack stack, out List<BaseStackEntity> updateTargetList)
        {
            updateTargetList = new List<BaseStackEntity>();

            // A null stack makes the switch value a null StackType?, which matches no case, so the
            // method returns false.
            switch (stack?.StackType.Value)
            {
                case StackType.OriginalYardstick:
                case StackType.OriginalMachineOperation:
                case StackType.OriginalConstructionPackage:
                    break;
                default:
                    return false;
            }

            var allChildStacks = Core.CoreContext.Construction.StackNodes.GetChildStacks(stack.StackId);
            var priceTableStandard = Core.CoreContext.Construction.UnitPriceKind.SelectedPriceTableStandard;
            // Price table kinds are narrowed to those whose standard year, month and revision
            // equal the selected standard. The yardstick, machine operation and construction
            // package checks look up their kind only among these, and the Where query is re-run
            // each time it is enumerated.
            var targetKinds = Core.CoreContext.Construction.UnitPriceKind.PriceTables
                .Where(x => x.PriceTableStandardYear.Value == priceTableStandard.PriceTableStandardYear.Value
                         && x.PriceTableStandardMonth.Value == priceTableStandard.PriceTableStandardMonth.Value
                         && x.PriceTableStandardRevision.Value == priceTableStandard.PriceTableStandardRevision.Value);
            // Children of the listed stack types are then sorted by runtime class. The body is
            // shared by the five case labels, and a label matches only when both its class and its
            // guard fit, so the child itself is added when any guarded check returns true.
            foreach (var child in allChildStacks.Where(x => x.StackType.Value == StackType.BasicUnitPrice
                                                         || x.StackType.Value == StackType.SundryExpense
                                                         || x.StackType.Value == StackType.RateDetail
                                                         || x.StackType.Value == StackType.Yardstick
                                                         || x.StackType.Value == StackType.MachineOperation
                                                         || x.StackType.Value == StackType.ConstructionPackage))
            {
                switch (child)
                {
                    case BasicUnitPriceStackEntity bup when IsCheckBasicUnitPrice(bup):
                    // SundryExpense and RateDetail children reach this label when their class is
                    // SystemUnitPriceStackEntity. Like basic unit prices, they are compared
                    // against the basic unit price kinds, not the filtered price table kinds.
                    case SystemUnitPriceStackEntity s when IsCheckSystemUnitPrice(s):
                    case YardstickStackEntity y when IsCheckYardstick(y, targetKinds):
                    case MachineOperationStackEntity m when IsCheckMachineOperation(m, targetKinds):
                    case ConstructionPackageStackEntity p when IsCheckConstructionPackage(p, targetKinds):
                        updateTargetList.Add(child);
                        break;
                }
            }

            // For each construction package detail child, only the detail's first child is
            // examined, and the detail rather than that child goes into the list. There is no
            // system unit price label here.
            foreach (var detail in allChildStacks.Where(x => x.StackType.Value == StackType.ConstructionPackageDetails))
            {
                // A detail with no children gives null, which matches no case and adds nothing.
                var childStack = Core.CoreContext.Construction.StackNodes.GetChildStacks(detail.StackId).FirstOrDefault();
                switch (childStack)
                {
                    case BasicUnitPriceStackEntity bup when IsCheckBasicUnitPrice(bup):
                    case YardstickStackEntity y when IsCheckYardstick(y, targetKinds):
                    case MachineOperationStackEntity m when IsCheckMachineOperation(m, targetKinds):
                    case ConstructionPackageStackEntity p when IsCheckConstructionPackage(p, targetKinds):
                        updateTargetList.Add(detail);
                        break;
                }
            }

            // A stack with both an empty display code and an empty name is treated as blank and is
            // never reported as outdated.
            bool IsCheckBasicUnitPrice(BasicUnitPriceStackEntity basicUnitPrice)
            {
                if (string.IsNullOrEmpty(basicUnitPrice.DisplayCode.Value) && string.IsNullOrEmpty(basicUnitPrice.Name.Value))
                    return false;

                // The kind is matched on basic unit price category code only. If no kind exists
                // for that category, the stack is not reported.
                var kind = Core.CoreContext.Construction.UnitPriceKind.BasicUnitPrices.FirstOrDefault(x => x.BasicUnitPriceCategoryCode.Value == basicUnitPrice.BasicUnitPriceCategoryCode.Value);
                if (kind != null)
                {
                    // Editions are compared as dates built from the year and month strings, with
                    // revision + 1 as the day, so revision 0 becomes day 1. With equal year and
                    // month, revision 1 (day 2) against kind revision 2 (day 3) is older and
                    // returns true, while equal editions return false.
                    var stackDate = GetDateTime(basicUnitPrice.BasicUnitPriceYear.Value, basicUnitPrice.BasicUnitPriceMonth.Value, basicUnitPrice.BasicUnitPriceRevision.Value + 1);
                    var kindDate = GetDateTime(kind.BasicUnitPriceYear.Value, kind.BasicUnitPriceMonth.Value, kind.BasicUnitPriceRevision.Value + 1);
                    return stackDate < kindDate;
                }
                return false;
            }

            bool IsCheckSystemUnitPrice(SystemUnitPriceStackEntity system)
            {
                if (string.IsNullOrEmpty(system.DisplayCode.Value) && string.IsNullOrEmpty(system.Name.Value))
                    return false;

                // Same lookup as for basic unit prices: category code against the full
                // BasicUnitPrices list of the unit price kind.
                var kind = Core.CoreContext.Construction.UnitPriceKind.BasicUnitPrices.FirstOrDefault(x => x.BasicUnitPriceCategoryCode.Value == system.BasicUnitPriceCategoryCode.Value);
                if (kind != null)
                {
                    var stackDate = GetDateTime(system.BasicUnitPriceYear.Value, system.BasicUnitPriceMonth.Value, system.BasicUnitPriceRevision.Value + 1);
                    var kindDate = GetDateTime(kind.BasicUnitPriceYear.Value, kind.BasicUnitPriceMonth.Value, kind.BasicUnitPriceRevision.Value + 1);
                    return stackDate < kindDate;
                }
                return false;
            }

            bool IsCheckYardstick(YardstickStackEntity yardstick, IEnumerable<PriceTableUnitPriceKindEntity> targetKinds)
            {
                if (string.IsNullOrEmpty(yardstick.DisplayCode.Value) && string.IsNullOrEmpty(yardstick.Name.Value))
                    return false;

                // A yardstick matches a kind by its orderer category code, searched only among the
                // standard-filtered kinds.
                var kind = targetKinds.FirstOrDefault(x => x.PriceTableOrdererCategoryCode.Value == yardstick.YardstickOrdererCategoryCode.Value);
                if (kind != null)
                {
                    var stackDate = GetDateTime(yardstick.YardstickYear.Value, yardstick.YardstickMonth.Value, yardstick.YardstickRevision.Value + 1);
                    var kindDate = GetDateTime(kind.YardstickYear.Value, kind.YardstickMonth.Value, kind.YardstickRevision.Value + 1);
                    return stackDate < kindDate;
                }
                return false;
            }

            bool IsCheckMachineOperation(MachineOperationStackEntity machine, IEnumerable<PriceTableUnitPriceKindEntity> targetKinds)
            {
                if (string.IsNullOrEmpty(machine.DisplayCode.Value) && string.IsNullOrEmpty(machine.Name.Value))
                    return false;

                // A machine operation matches a kind by orderer category code, again only among
                // the standard-filtered kinds.
                var kind = targetKinds.FirstOrDefault(x => x.PriceTableOrdererCategoryCode.Value == machine.MachineOperationOrdererCategoryCode.Value);
                if (kind != null)
                {
                    var stackDate = GetDateTime(machine.MachineOperationYear.Value, machine.MachineOperationMonth.Value, machine.MachineOperationRevision.Value + 1);
                    // The machine operation edition is compared with the kind's yardstick year,
                    // month and revision. The kind entity has no separate machine operation
                    // edition fields in this code.
                    var kindDate = GetDateTime(kind.YardstickYear.Value, kind.YardstickMonth.Value, kind.YardstickRevision.Value + 1);
                    return stackDate < kindDate;
                }
                return false;
            }

            bool IsCheckConstructionPackage(ConstructionPackageStackEntity package, IEnumerable<PriceTableUnitPriceKindEntity> targetKinds)
            {
                if (string.IsNullOrEmpty(package.DisplayCode.Value) && string.IsNullOrEmpty(package.Name.Value))
                    return false;

                // The kind's orderer category code is compared with the package's standard
                // category code. The comparison then uses the kind's construction package edition.
                var kind = targetKinds.FirstOrDefault(x => x.PriceTableOrdererCategoryCode.Value == package.ConstructionPackageStandardCategoryCode.Value);
                if (kind != null)
                {
                    var stackDate = GetDateTime(package.ConstructionPackageYear.Value, package.ConstructionPackageMonth.Value, package.ConstructionPackageRevision.Value + 1);
                    var kindDate = GetDateTime(kind.ConstructionPackageYear.Value, kind.ConstructionPackageMonth.Value, kind.ConstructionPackageRevision.Value + 1);
                    return stackDate < kindDate;
                }
                return false;
            }

            // int.Parse throws on a year or month string that is not numeric. The DateTime
            // constructor throws when the day (revision + 1) is past the end of the month, for
            // example revision 30 in a 30-day month.
            DateTime GetDateTime(string year, string month, int day) => new DateTime(int.Parse(year), int.Parse(month), day);

            // True exactly when at least one child or detail was added above.
            return updateTargetList.Any();
        }

        /// <summary>
        /// Only price table stacks qualify. One that already has a condition link always returns
        /// true. Otherwise it must be a non-original root price table with at least one condition,
        /// and the unit price kind database must exist.
        /// </summary>
        public static bool IsEnableOpenConditionLinkDialog(Core.Interfaces.Stack.IBaseStack stack)
        {
            if (stack is PriceTableStackEntity priceTable)
            {
                if (priceTable.IsConditionLink())
                    return true;

                // Condition may be null. With ?. the comparison becomes null == true, which is
                // false, so no exception is thrown.
                if (!priceTable.StackType.Value.IsOriginalPriceTable() && priceTable.IsRootPriceTable.Value && priceTable.Condition?.Conditions.Any() == true)
                {
                    if (Construction.ExistsUnitPriceKindDB.Value)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Decided by stack type alone. The listed types, including Unknown and Classification,
        /// return true. Every other type, such as the sundry expense, rate detail and memo types,
        /// returns false.
        /// </summary>
        public static bool IsEnableOpenUnitPriceCorrectionDialog(Core.Interfaces.Stack.IBaseStack stack)
        {
            switch (stack.StackType.Value)
            {
                case StackType.Unknown:
                case StackType.Classification:
                case StackType.BasicUnitPrice:
                case StackType.SpecialBasicUnitPrice:
                case StackType.OriginalBasicUnitPrice:
                case StackType.RegistrationBasicUnitPrice:
                case StackType.Yardstick:
                case StackType.SpecialYardstick:
                case StackType.OriginalYardstick:
                case StackType.MachineOperation:
                case StackType.SpecialMachineOperation:
                case StackType.OriginalMachineOperation:
                case StackType.ConstructionPackage:
                case StackType.SpecialConstructionPackage:
                case StackType.OriginalConstructionPackage:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the price table standard and standard category for a yardstick, machine operation
        /// or construction package source. It tries, in order: constant categories for original
        /// tables, the stack's own Locations, a search through every standard's price table
        /// hierarchy groups, and finally the unit price kind whose edition matches the stack.
        /// Returned standards are new entities, and the method throws when the construction lacks
        /// standards, a selected standard or price table kinds.
        /// </summary>
        public static (PriceTableStandardEntity Standard, StandardCategoryEntity StandardCategory) GetStandardAndStandardCategory(ConstructionEntity construction, IPriceTableStack source)
        {
            var priceTableStandards = construction.UnitPriceKind.PriceTableStandards;
            var priceTableStandard = construction.UnitPriceKind.SelectedPriceTableStandard;
            var priceTableKinds = construction.UnitPriceKind.PriceTables;
            if (priceTableStandards is null || priceTableStandard is null || priceTableKinds is null || !priceTableKinds.Any())
                throw new Exception();

            // Original price tables use a copy of the selected standard and a constant category
            // chosen by stack class. Any other class throws NotSupportedException.
            if (source.StackType.Value.IsOriginalPriceTable())
            {
                var originalCategory = source switch
                {
                    YardstickStackEntity _ => OriginalPriceTableConstant.OriginalYardstickStandardCategoryEntity,
                    MachineOperationStackEntity _ => OriginalPriceTableConstant.OriginalMachineOperationStandardCategoryEntity,
                    ConstructionPackageStackEntity _ => OriginalPriceTableConstant.OriginalConstructionPackageStandardCategoryEntity,
                    _ => throw new NotSupportedException()
                };
                return (CopyStandard(priceTableStandard), originalCategory);
            }

            // 最下層型帳票であったらそちらからステージを取得。必要な情報のみ取得。
            var priceTableLocation = source.Locations;
            // When the stack carries a location, its standard and category values are used
            // directly, and neither the hierarchy nor the kinds are consulted.
            if (priceTableLocation != null)
            {
                var standard = new PriceTableStandardEntity(
                    new PriceTableStandardYearElement(priceTableLocation.PriceTableStandardYear.Value),
                    new PriceTableStandardMonthElement(priceTableLocation.PriceTableStandardMonth.Value),
                    new PriceTableStandardRevisionElement(priceTableLocation.PriceTableStandardRevision.Value));
                var category = new StandardCategoryEntity(
                    priceTableLocation.PriceTableYear.Value,
                    priceTableLocation.PriceTableMonth.Value,
                    priceTableLocation.PriceTableRevision.Value,
                    priceTableLocation.PriceTableOrdererCategoryCode.Value,
                    priceTableLocation.PriceTableStandardCategoryCode.Value);
                return (standard, category);
            }

            // Without the unit price kind database, both parts come back null, so callers must
            // handle a (null, null) result.
            if (!construction.ExistsUnitPriceKindDB.Value)
                return (null, null);

            // The element type, price table code and standard category code identify the stack in
            // the hierarchy search below. Any other source class throws NotSupportedException.
            var fullName = source switch
            {
                YardstickStackEntity y => (PriceTableElementType.Yardstick, y.YardstickCode.Value, y.YardstickStandardCategoryCode.Value),
                MachineOperationStackEntity m => (PriceTableElementType.MachineOperation, m.MachineOperationCode.Value, m.MachineOperationStandardCategoryCode.Value),
                ConstructionPackageStackEntity p => (PriceTableElementType.ConstructionPackage, p.ConstructionPackageCode.Value, p.ConstructionPackageStandardCategoryCode.Value),
                _ => throw new NotSupportedException()
            };
            var (elementType, priceTableCode, standardCategoryCode) = fullName;

            // 原本の中の列要素を対象に検索してみる
            foreach (var standard in priceTableStandards)
            {
                // Standards are searched in list order, and the hierarchy groups of each standard
                // in the order GetPriceTableHierarchyGroups returns them. The first item with a
                // matching element type and code wins, and its group supplies the edition, orderer
                // code and standard category code.
                foreach (var info in construction.PriceTableAccessor.GetPriceTableHierarchyGroups(standard))
                {
                    var dbInfo = info.Items.OfType<PriceTableHierarchyInformationEntity>().FirstOrDefault(x => x.ElementType == elementType && x.PriceTableCode == priceTableCode);
                    if (dbInfo != null)
                    {
                        var category = new StandardCategoryEntity(info.Year, info.Month, info.Revision, info.OrdererCategoryCode, info.StandardCategoryCode);
                        return (CopyStandard(standard), category);
                    }
                }
            }

            // With no hierarchy match, the candidates are the kinds whose edition equals the
            // stack's edition. Machine operations are matched against the kind's yardstick edition
            // fields.
            PriceTableUnitPriceKindEntity[] candidateTargetPriceKinds;
            switch (source)
            {
                case YardstickStackEntity y:
                    candidateTargetPriceKinds = priceTableKinds.Where(x => x.YardstickYear.Value == y.YardstickYear.Value
                                                                         && x.YardstickMonth.Value == y.YardstickMonth.Value
                                                                         && x.YardstickRevision.Value == y.YardstickRevision.Value).ToArray();
                    break;

                case MachineOperationStackEntity m:
                    candidateTargetPriceKinds = priceTableKinds.Where(x => x.YardstickYear.Value == m.MachineOperationYear.Value
                                                                         && x.YardstickMonth.Value == m.MachineOperationMonth.Value
                                                                         && x.YardstickRevision.Value == m.MachineOperationRevision.Value).ToArray();
                    break;

                case ConstructionPackageStackEntity p:
                    candidateTargetPriceKinds = priceTableKinds.Where(x => x.ConstructionPackageYear.Value == p.ConstructionPackageYear.Value
                                                                         && x.ConstructionPackageMonth.Value == p.ConstructionPackageMonth.Value
                                                                         && x.ConstructionPackageRevision.Value == p.ConstructionPackageRevision.Value).ToArray();
                    break;

                default:
                    throw new NotSupportedException();
            }

            // 標準のリストに単価表の順番をあてておく
            var indexedPriceTableStandards = priceTableStandards.Select((value, index) => (value, index)).ToArray();

            // 標準とリストに選択中の標準と一致するものを抜き出して、選択中の標準の順番で並び替えをしている。
            // 標準と一致する単価表のリストから単価表の順番がもっとも標準に近いものを抜き出して選択させる。
            var sorted = candidateTargetPriceKinds
                .Join
                (indexedPriceTableStandards,
                    p => (p.PriceTableStandardYear.Value, p.PriceTableStandardMonth.Value, p.PriceTableStandardRevision.Value),
                    s => (s.value.PriceTableStandardYear.Value, s.value.PriceTableStandardMonth.Value, s.value.PriceTableStandardRevision.Value),
                    (p, s) => (p, s)
                )
                .OrderBy(x => x.s.index)
                .ToArray();

            // Join keeps only the candidates whose standard year, month and revision equal one in
            // the standards list, and OrderBy on that list's index puts the earliest listed
            // standard first. For example, candidates under the standards at index 2 and index 0
            // sort with the index 0 candidate first, and that candidate is taken.
            var temp = sorted.FirstOrDefault();
            if (sorted.Length == 0)
                return (null, null);
            var resultStandard = CopyStandard(temp.s.value);
            // The category combines the kind's price table edition and orderer code with the
            // standard category code taken from the stack.
            var resultCategory = new StandardCategoryEntity(temp.p.PriceTableYear.Value, temp.p.PriceTableMonth.Value, temp.p.PriceTableRevision.Value, temp.p.PriceTableOrdererCategoryCode.Value, standardCategoryCode);
            return (resultStandard, resultCategory);
            // Builds new year, month and revision elements from the stored values, so the returned
            // standard shares no element objects with the construction's standards.
            PriceTableStandardEntity CopyStandard(PriceTableStandardEntity standard)
            {
                return new PriceTableStandardEntity(
                    new PriceTableStandardYearElement(standard.PriceTableStandardYear.Value),
                    new PriceTableStandardMonthElement(standard.PriceTableStandardMonth.Value),
                    new PriceTableStandardRevisionElement(standard.PriceTableStandardRevision.Value));
            }
        }
        /// <summary>
        /// 原本単価表の基準単価を複製したスタックのインスタンスを取得します
        /// </summary>
        public static YardstickStackEntity CreateOriginalYardstickStack(string yardstickCode)
        {
            // The edition, orderer and standard category keys are fixed constants for original
            // yardsticks. Only the code and the price table type come from the database record.
            var priceTableYear = OriginalPriceTableConstant.OriginalYardstickYear;
            var priceTableMonth = OriginalPriceTableConstant.OriginalYardstickMonth;
            var priceTableRevision = OriginalPriceTableConstant.OriginalYardstickRevision;
            var priceTableOrdererCategoryCode = OriginalPriceTableConstant.OriginalYardstickOrdererCategoryCode;
            var standardCategoryCode = OriginalPriceTableConstant.OriginalYardstickStandardCategoryCode;
            var db = DBUtility.GetOriginalYardstickDBEntity(yardstickCode);
            // An unknown code returns null instead of throwing, so callers must check the result.
            if (db is null)
                return null;
            // The rounding setting follows the record's price table type, converted with ToEnum
            // with PriceTableType.Default as its second argument.
            var stack = new YardstickStackEntity(Construction.RoundSetting.GetYardstickRoundSetting(db.PriceTableType.ToEnum(PriceTableType.Default)), StackType.OriginalYardstick);
            stack.SetPriceTableKey(priceTableYear, priceTableMonth, priceTableRevision, priceTableOrdererCategoryCode, standardCategoryCode, db.YardstickCode);
            return stack;
        }

        /// <summary>
        /// 原本単価表の基準機械損料を複製したスタックのインスタンスを取得します
        /// </summary>
        public static MachineOperationStackEntity CreateOriginalMachineOperationStack(string machineOperationCode)
        {
            // Same steps as the original yardstick creator, but with machine operation constants
            // and machine operation rounding.
            var priceTableYear = OriginalPriceTableConstant.OriginalMachineOperationYear;
            var priceTableMonth = OriginalPriceTableConstant.OriginalMachineOperationMonth;
            var priceTableRevision = OriginalPriceTableConstant.OriginalMachineOperationRevision;
            var priceTableOrdererCategoryCode = OriginalPriceTableConstant.OriginalMachineOperationOrdererCategoryCode;
            var standardCategoryCode = OriginalPriceTableConstant.OriginalMachineOperationStandardCategoryCode;
            var db = DBUtility.GetOriginalMachineOperationDBEntity(machineOperationCode);
            if (db is null)
                return null;
            var stack = new MachineOperationStackEntity(Construction.RoundSetting.GetMachineOperationRoundSetting(db.PriceTableType.ToEnum(PriceTableType.Default)), StackType.OriginalMachineOperation);
            stack.SetPriceTableKey(priceTableYear, priceTableMonth, priceTableRevision, priceTableOrdererCategoryCode, standardCategoryCode, db.MachineOperationCode);
            return stack;
        }

        /// <summary>
        /// 原本単価表の基準積算を複製したスタックのインスタンスを取得します
        /// </summary>
        public static ConstructionPackageStackEntity CreateOriginalConstructionPackageStack(string constructionPackageCode)
        {
            // Same steps again with construction package constants.
            var priceTableYear = OriginalPriceTableConstant.OriginalConstructionPackageYear;
            var priceTableMonth = OriginalPriceTableConstant.OriginalConstructionPackageMonth;
            var priceTableRevision = OriginalPriceTableConstant.OriginalConstructionPackageRevision;
            var priceTableOrdererCategoryCode = OriginalPriceTableConstant.OriginalConstructionPackageOrdererCategoryCode;
            var standardCategoryCode = OriginalPriceTableConstant.OriginalConstructionPackageStandardCategoryCode;
            var db = DBUtility.GetOriginalConstructionPackageDBEntity(constructionPackageCode);
            if (db is null)
                return null;
            // Construction package rounding comes from RoundSetting.ConstructionPackages and does
            // not depend on a price table type.
            var stack = new ConstructionPackageStackEntity(Construction.RoundSetting.ConstructionPackages, StackType.OriginalConstructionPackage);
            stack.SetPriceTableKey(priceTableYear, priceTableMonth, priceTableRevision, priceTableOrdererCategoryCode, standardCategoryCode, db.ConstructionPackageCode);
            return stack;
        }

        /// <summary>
        /// 特殊スタックを作成します
        /// </summary>
        public static BasicUnitPriceStackEntity CreateSpecialStackReturnSourceBasicUnitPriceStack(IBasicUnitPriceStack basicUnitPrice)
        {
            // Looks up the basic unit price information whose year, month, revision, category code
            // and code all equal the given stack's. It then builds a new stack from it with
            // CreateStack, passing the construction package detail above the given stack.
            var information = StackManager.Construction.BasicUnitPriceAccessor.BasicUnitPrices.FirstOrDefault(x => x.BasicUnitPriceYear == basicUnitPrice.BasicUnitPriceYear.Value
                                                                                                                && x.BasicUnitPriceMonth == basicUnitPrice.BasicUnitPriceMonth.Value
                                                                                                                && x.BasicUnitPriceRevision == basicUnitPrice.BasicUnitPriceRevision.Value
                                                                                                                && x.BasicUnitPriceCategoryCode == basicUnitPrice.BasicUnitPriceCategoryCode.Value
                                                                                                                && x.BasicUnitPriceCode == basicUnitPrice.BasicUnitPriceCode.Value);
            // No matching information returns null. The as cast at the end also yields null when
            // CreateStack returns some other class.
            if (information is null)
            {
                return null;
            }
            return information
                .CreateStack(StackManager, StackManager.GetUpperConstructionPackageDetail(basicUnitPrice.StackId))
                as BasicUnitPriceStackEntity;
        }

        /// <summary>
        /// 基準単価を複製したスタックのインスタンスを取得します
        /// </summary>
        public static IStack CreateBasicUnitPriceStack(Core.Managers.StackManager stackManager,
                                                       BasicUnitPriceDBEntitySet data,
                                                       BasicUnitPriceCategoryEntity category,
                                                       string basicUnitPriceCode,
                                                       IConstructionPackageDetailStack upperIConstructionPackageDetailStack)
        {
            // Builds an ordinary basic unit price stack from database data. The initializer sets
            // the keys from the category and the fields from the extension record. The helper then
            // fills the shared properties, the market site closing coefficients and the standard
            // and market flags, and finally appends the full correction list.
            BasicUnitPriceStackEntity CreateGeneralBasicUnitPriceStackEntity(BasicUnitPriceDBEntitySet basicUnitPriceDbData,
                                                                             BasicUnitPriceCategoryEntity basicUnitPriceCategory,
                                                                             BasicUnitPriceType basicUnitPriceType)
            {
                // InputUnitPrice starts null. UpdateDate goes through DateTime.Parse, so a value
                // it cannot parse makes stack creation throw.
                var stack
                    = new BasicUnitPriceStackEntity(basicUnitPriceType)
                    {
                        BasicUnitPriceYear = { Value = basicUnitPriceCategory.BasicUnitPriceYear },
                        BasicUnitPriceMonth = { Value = basicUnitPriceCategory.BasicUnitPriceMonth },
                        BasicUnitPriceRevision = { Value = basicUnitPriceCategory.BasicUnitPriceRevision },
                        BasicUnitPriceCategoryCode = { Value = basicUnitPriceCategory.BasicUnitPriceCategoryCode },
                        BasicUnitPriceCode = { Value = basicUnitPriceCode },
                        AggregateCategoryCode = { Value = basicUnitPriceDbData.BasicUnitPriceExtension.BasicUnitPriceAggregateCategoryCode },
                        UnitPriceType = { Value = basicUnitPriceDbData.BasicUnitPriceExtension.UnitPriceType.ToEnum(UnitPriceType.StandardUnitPrice) },
                        IsNotSiteClosingCorrectionTarget = { Value = basicUnitPriceDbData.BasicUnitPriceExtension.IsNotSiteClosingCorrectionTarget },
                        UpdateDate = { Value = DateTime.Parse(basicUnitPriceDbData.BasicUnitPriceExtension.UpdateDate) },
                        Document = { Value = basicUnitPriceDbData.BasicUnitPriceExtension.Document },
                        SelectionUnitPrice = { Value = basicUnitPriceDbData.BasicUnitPriceExtension.SelectionUnitPrice },
                        InputUnitPrice = { Value = null },
                        Locations = LocationUtility.GetBasicUnitPriceLocation(stackManager.Construction, BasicUnitPriceHierarchyCategoryType.Default, basicUnitPriceCategory, basicUnitPriceCode),
                    };
                SetStackProperty(stack, basicUnitPriceDbData);
                // SourceUnit is copied from Unit only after SetStackProperty has written Unit from
                // the record. In the other order, SourceUnit would get the value Unit held before.
                stack.SourceUnit.Value = stack.Unit.Value;
                stack.MarketUnitPriceSiteClosingCoefficients = CreateMarketUnitPriceSiteClosingCoefficients(stackManager.Construction, basicUnitPriceCategory, basicUnitPriceDbData.MarketUnitPriceSiteClosingCorrection);
                // A stack with any standard unit prices is a standard unit price. Only otherwise
                // can it be a market unit price, which needs at least one addition rate or
                // coefficient, so the two flags are never both true.
                stack.IsStandardUnitPrice.Value = basicUnitPriceDbData.StandardUnitPrices.Any();
                stack.IsMarketUnitPrice.Value = !stack.IsStandardUnitPrice.Value && (basicUnitPriceDbData.AdditionRates.Any() || basicUnitPriceDbData.Coefficients.Any());

                // 標準単価を取得
                var standardUnitPrices = stackManager.Construction.DynamicMasterData.StandardUnitPriceMasterData.Create(stack, basicUnitPriceDbData.StandardUnitPrices);

                // 数量補正を取得
                var correctionMaster = stackManager.Construction.DynamicMasterData.CorrectionMasterData;
                var corrections = new List<CorrectionEntity>();
                // Under a construction package detail, the quantity corrections are chosen by the
                // detail type instead of the database's BasicUnitPriceToCorrections.
                if (upperIConstructionPackageDetailStack != null)
                {
                    corrections.AddRange(GetConstructionPackageDetailEstimateAreaUnitPricesNormalCorrectionList(stackManager, correctionMaster, stack, upperIConstructionPackageDetailStack));
                }
                else
                {
                    corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, basicUnitPriceDbData.BasicUnitPriceToCorrections, stack.BasicUnitPriceType));
                }
                // Addition rate, coefficient, standard unit price and site closing corrections are
                // appended in this order after the quantity corrections.
                corrections.AddRange(CorrectionCreationUtility.GetAdditionRateCorrections(basicUnitPriceDbData.AdditionRates));
                corrections.AddRange(CorrectionCreationUtility.GetCoefficientCorrections(basicUnitPriceDbData.Coefficients));
                corrections.AddRange(CorrectionCreationUtility.GetStandardUnitPriceCorrections(correctionMaster, standardUnitPrices));
                corrections.AddRange(CorrectionCreationUtility.GetSiteClosingCorrections(stack, correctionMaster));
                // Market site closing corrections are added only when coefficients were found,
                // which needs a MarketUnitPriceSiteClosingCorrection record and a matching
                // coefficient code.
                if (stack.MarketUnitPriceSiteClosingCoefficients.Any())
                {
                    corrections.AddRange(CorrectionCreationUtility.GetMarketUnitPriceSiteClosingCorrections(stackManager.Construction));
                }
                // Standard site closing corrections follow only for stacks flagged as standard
                // unit prices above.
                if (stack.IsStandardUnitPrice.Value)
                {
                    corrections.AddRange(CorrectionCreationUtility.GetStandardUnitPriceSiteClosingCorrections(stackManager.Construction));
                }
                stack.Corrections.AddRange(corrections);
                return stack;
            }

            // Copies the fields every created stack class shares from the extension record. The
            // numeric unit price is turned into text once and written to the source and current
            // unit price. The base prices are also set when the stack implements
            // IBasicUnitPriceCore.
            void SetStackProperty(StackEntity stack, BasicUnitPriceDBEntitySet basicUnitPriceDbData)
            {
                stack.DisplayCode.Value = basicUnitPriceDbData.BasicUnitPriceExtension.BasicUnitPriceDisplayCode;
                // DisplaySubCode is always reset to an empty string, whatever the stack held.
                stack.DisplaySubCode.Value = string.Empty;
                stack.Name.Value = basicUnitPriceDbData.BasicUnitPriceExtension.BasicUnitPriceName;
                stack.StandardName.Value = basicUnitPriceDbData.BasicUnitPriceExtension.BasicUnitPriceStandardName;
                var unitPrice = basicUnitPriceDbData.BasicUnitPriceExtension.UnitPrice.ToString();
                stack.SourceUnitPrice.Value = unitPrice;
                stack.UnitPrice.Value = unitPrice;
                if (stack is IBasicUnitPriceCore core)
                {
                    core.SourceBaseUnitPrice.Value = unitPrice;
                    core.BaseUnitPrice.Value = unitPrice;
                }
                stack.Unit.Value = basicUnitPriceDbData.BasicUnitPriceExtension.Unit;
                if (stack is IBasicUnitPriceStack bup)
                {
                    // HasConvertibleUnits is true when the record has at least one unit
                    // conversion.
                    bup.HasConvertibleUnits.Value = basicUnitPriceDbData.UnitConversions.Any();
                }
                stack.Remarks.Value = basicUnitPriceDbData.BasicUnitPriceExtension.Remarks;
                // Expense aggregates come from the record, with a flag for whether a construction
                // package detail sits above. The flag comes from the outer method's parameter.
                stack.ExpenseKindAggregates = stackManager.GetExpenseKindAggregates(basicUnitPriceDbData.ExpenseKindAggregates, upperIConstructionPackageDetailStack != null);
            }

            // Sets edition, category, code, type, update date and location on system unit price
            // stacks such as sundry expense, memo and rate detail stacks. The code comes from the
            // outer basicUnitPriceCode parameter, not from the record.
            void SetSystemStackProperty(SystemUnitPriceStackEntity systemStack, BasicUnitPriceDBEntitySet systemUnitPriceData, BasicUnitPriceCategoryEntity systemCategory, BasicUnitPriceType basicUnitPriceType)
            {
                systemStack.BasicUnitPriceYear.Value = systemCategory.BasicUnitPriceYear;
                systemStack.BasicUnitPriceMonth.Value = systemCategory.BasicUnitPriceMonth;
                systemStack.BasicUnitPriceRevision.Value = systemCategory.BasicUnitPriceRevision;
                systemStack.BasicUnitPriceCategoryCode.Value = systemCategory.BasicUnitPriceCategoryCode;
                systemStack.BasicUnitPriceCode.Value = basicUnitPriceCode;
                systemStack.BasicUnitPriceType.Value = basicUnitPriceType;
                systemStack.UpdateDate.Value = DateTime.Parse(systemUnitPriceData.BasicUnitPriceExtension.UpdateDate);
                systemStack.Locations = LocationUtility.GetBasicUnitPriceLocation(stackManager.Construction, BasicUnitPriceHierarchyCategoryType.Default, systemCategory, basicUnitPriceCode);
            }

            // Chooses default quantity corrections from the detail type and the stack's type by
            // passing an empty database correction list. Loss-area details use Loss, RentMachine
            // or MachineLoss corrections by type, and all three for any other type. Labor cost
            // details always use LaborCost, and material details use RentMaterial or Material, or
            // both. Other detail types get none, and Distinct drops duplicates by the entity's
            // equality.
            IEnumerable<CorrectionEntity> GetConstructionPackageDetailEstimateAreaUnitPricesNormalCorrectionList(StackManager stackManager, CorrectionMasterData correctionMaster, BasicUnitPriceStackEntity basicUnitPriceStack, IConstructionPackageDetailStack constructionPackageDetailStack)
            {
                var corrections = new List<CorrectionEntity>();
                // 積算明細単価を変更したらデフォルトで数量の補正がかかる仕様
                switch (constructionPackageDetailStack.ConstructionPackageDetailType.Value)
                {
                    case ConstructionPackageDetailType.NormalDetailEstimateAreaUnitPricesLoss:
                    case ConstructionPackageDetailType.SpecialDetailEstimateAreaUnitPricesLoss:
                    case ConstructionPackageDetailType.UnitPriceBasedDetailEstimateAreaUnitPricesLoss:
                        switch (basicUnitPriceStack.BasicUnitPriceType)
                        {
                            case BasicUnitPriceType.Loss:
                                corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>(), BasicUnitPriceType.Loss));
                                break;

                            case BasicUnitPriceType.RentMachine:
                                corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>(), BasicUnitPriceType.RentMachine));
                                break;

                            case BasicUnitPriceType.MachineLoss:
                                corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>(), BasicUnitPriceType.MachineLoss));
                                break;

                            default:
                                corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>(), BasicUnitPriceType.Loss));
                                corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>(), BasicUnitPriceType.RentMachine));
                                corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>(), BasicUnitPriceType.MachineLoss));
                                break;
                        }
                        break;

                    case ConstructionPackageDetailType.NormalDetailEstimateAreaUnitPricesLaborCost:
                    case ConstructionPackageDetailType.SpecialDetailEstimateAreaUnitPricesLaborCost:
                    case ConstructionPackageDetailType.UnitPriceBasedDetailEstimateAreaUnitPricesLaborCost:
                    case ConstructionPackageDetailType.PureLaborExpensesDetailEstimateAreaUnitPricesLaborCost:
                        corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>(), BasicUnitPriceType.LaborCost));
                        break;

                    case ConstructionPackageDetailType.NormalDetailEstimateAreaUnitPricesMaterial:
                    case ConstructionPackageDetailType.SpecialDetailEstimateAreaUnitPricesMaterial:
                    case ConstructionPackageDetailType.UnitPriceBasedDetailEstimateAreaUnitPricesMaterial:
                    case ConstructionPackageDetailType.PureLaborExpensesDetailEstimateAreaUnitPricesMetrial:
                        switch (basicUnitPriceStack.BasicUnitPriceType)
                        {
                            case BasicUnitPriceType.RentMaterial:
                                corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>(), BasicUnitPriceType.RentMaterial));
                                break;
                            case BasicUnitPriceType.Material:
                                corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>(), BasicUnitPriceType.Material));
                                break;
                            default:
                                corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>(), BasicUnitPriceType.RentMaterial));
                                corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(correctionMaster, Enumerable.Empty<BasicUnitPriceToCorrectionDBEntity>(), BasicUnitPriceType.Material));
                                break;
                        }
                        break;
                }
                return corrections.Distinct();
            }

            // The type is resolved from the aggregate category code and the stored type against
            // the aggregate master data. It then decides which stack class is built.
            var basicUnitPriceType = Core.Util.BasicUnitPriceAggregateUtility.GetBasicUnitPriceType(data.BasicUnitPriceExtension.BasicUnitPriceAggregateCategoryCode, data.BasicUnitPriceExtension.BasicUnitPriceType, stackManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData);
            switch (basicUnitPriceType)
            {
                case BasicUnitPriceType.BasicUnitPrice:
                case BasicUnitPriceType.Loss:
                case BasicUnitPriceType.LaborCost:
                case BasicUnitPriceType.RentMachine:
                case BasicUnitPriceType.RentMaterial:
                case BasicUnitPriceType.MachineLoss:
                case BasicUnitPriceType.Material:
                    return CreateGeneralBasicUnitPriceStackEntity(data, category, basicUnitPriceType);

                case BasicUnitPriceType.SundryExpenseRate:
                case BasicUnitPriceType.SundryExpenseRateRound:
                case BasicUnitPriceType.SundryExpenseRound:
                    {
                        // A sundry expense stack gets its process type from the basic unit price
                        // type, a quantity of 1, and the rate when SundryExpenseRate is present.
                        // It also gets all expense kind aggregates, which replace the set
                        // SetStackProperty took from the record.
                        var stack = new SundryExpenseStackEntity();
                        stack.SundryExpenseProcessType.Value = SundryExpenseUtility.GetSundryExpenseProcessType(basicUnitPriceType);
                        // SetSystemStackProperty runs before SetStackProperty. The two write
                        // different fields, so neither overwrites the other.
                        SetSystemStackProperty(stack, data, category, basicUnitPriceType);
                        SetStackProperty(stack, data);
                        stack.Quantity.Value = "1";
                        var rateInfo = data.SundryExpenseRate;
                        if (rateInfo != null)
                            stack.Rate.Value = rateInfo.Rate.ToString();
                        stack.ExpenseKindAggregates = stackManager.GetAllExpenseKindAggregates(upperIConstructionPackageDetailStack != null);
                        return stack;
                    }

                case BasicUnitPriceType.Memo:
                    {
                        // Memo stacks keep the record's expense aggregates and get no quantity or
                        // rate.
                        var stack = new MemoStackEntity();
                        SetSystemStackProperty(stack, data, category, basicUnitPriceType);
                        SetStackProperty(stack, data);
                        return stack;
                    }

                case BasicUnitPriceType.BusinessLossPrevention:
                case BasicUnitPriceType.TemporaryCost:
                    {
                        // The rate detail type is derived from the basic unit price type. As for
                        // sundry expenses, the quantity is 1 and all expense aggregates replace
                        // the record's set.
                        var stack = new RateDetailStackEntity { RateDetailType = { Value = SundryExpenseUtility.GetRateDetailType(basicUnitPriceType) } };
                        SetSystemStackProperty(stack, data, category, basicUnitPriceType);
                        SetStackProperty(stack, data);
                        stack.Quantity.Value = "1";
                        stack.ExpenseKindAggregates = stackManager.GetAllExpenseKindAggregates(upperIConstructionPackageDetailStack != null);
                        return stack;
                    }
            }
            // Any other resolved type throws NotSupportedException.
            throw new NotSupportedException();
        }

        /// <summary>
        /// 単価書登録に追加された基準単価を複製したスタックのインスタンスを取得します
        /// </summary>
        public static BasicUnitPriceStackEntity CreateRegistrationBasicUnitPriceStack(Core.Managers.StackManager stackManager, string basicUnitPriceCode)
        {
            // 登録単価を取得する。ここでは取得に失敗してはならない。
            var basicUnitPrice = stackManager
                .Construction.RegistrationBasicUnitPrices
                .Select(x => x.Item1)
                .FirstOrDefault(x => x.BasicUnitPriceCode.Value == basicUnitPriceCode);

            // A code missing from RegistrationBasicUnitPrices returns null.
            if (basicUnitPrice == null)
            {
                return null;
            }
            // スタックコピー
            var cloned = basicUnitPrice.Clone();
            // 補正条件の作成
            var corrections = new List<CorrectionEntity>();
            // Corrections are built from the clone's basic unit price type and from the clone
            // itself. All changes in this method, including the rebuilt Locations, are assignments
            // on the clone.
            corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceTypeCorrections(stackManager.Construction.DynamicMasterData.CorrectionMasterData, cloned.BasicUnitPriceType));
            corrections.AddRange(CorrectionCreationUtility.GetSiteClosingCorrections(cloned, stackManager.Construction.DynamicMasterData.CorrectionMasterData));
            cloned.Corrections.AddRange(corrections);
            // ロケーションの作成
            cloned.Locations = LocationUtility.GetBasicUnitPriceLocation(stackManager.Construction, cloned);

            // コピーしたスタックを返す
            return cloned;
        }

        /// <summary>
        /// 原本単価表の基準単価を複製したスタックのインスタンスを取得します
        /// </summary>
        public static BasicUnitPriceStackEntity CreateOriginalBasicUnitPriceStack(Core.Managers.StackManager stackManager, string basicUnitPriceCode)
        {
            // Original basic unit prices take a fixed edition and category from
            // OriginalBasicUnitPriceConstant and their fields from the original database record.
            // Null is returned when the code is not found.
            var stackSource = DBUtility.GetOriginalBasicUnitPrice(basicUnitPriceCode);
            if (stackSource is null)
            {
                return null;
            }
            var extension = stackSource.BasicUnitPriceExtension;

            // The expense aggregates depend on whether a construction package detail sits above
            // the currently selected stack (RpSelectedStackId), so the result depends on the
            // selection at call time. UnitPriceType is a plain cast here, where the general
            // creator uses ToEnum.
            var stack = new BasicUnitPriceStackEntity(Core.Util.BasicUnitPriceAggregateUtility.GetBasicUnitPriceType(extension.BasicUnitPriceAggregateCategoryCode, extension.BasicUnitPriceType, stackManager.Construction.DynamicMasterData.BasicUnitPriceAggregateMasterData), StackType.OriginalBasicUnitPrice)
            {
                BasicUnitPriceYear = { Value = OriginalBasicUnitPriceConstant.Year },
                BasicUnitPriceMonth = { Value = OriginalBasicUnitPriceConstant.Month },
                BasicUnitPriceRevision = { Value = OriginalBasicUnitPriceConstant.Revision },
                BasicUnitPriceCategoryCode = { Value = OriginalBasicUnitPriceConstant.CategoryCode },
                BasicUnitPriceCode = { Value = extension.BasicUnitPriceCode },
                DisplayCode = { Value = extension.BasicUnitPriceDisplayCode },
                DisplaySubCode = { Value = string.Empty },
                UnitPriceType = { Value = (UnitPriceType)extension.UnitPriceType },
                IsNotSiteClosingCorrectionTarget = { Value = extension.IsNotSiteClosingCorrectionTarget },
                SourceBaseUnitPrice = { Value = extension.UnitPrice.ToString() },
                BaseUnitPrice = { Value = extension.UnitPrice.ToString() },
                SourceUnitPrice = { Value = extension.UnitPrice.ToString() },
                UnitPrice = { Value = extension.UnitPrice.ToString() },
                Unit = { Value = extension.Unit },
                Name = { Value = extension.BasicUnitPriceName },
                StandardName = { Value = extension.BasicUnitPriceStandardName },
                UpdateDate = { Value = DateTime.Parse(extension.UpdateDate) },
                Document = { Value = string.Empty },
                SelectionUnitPrice = { Value = string.Empty },
                AggregateCategoryCode = { Value = extension.BasicUnitPriceAggregateCategoryCode },
                ExpenseKindAggregates = stackManager.GetExpenseKindAggregates(stackSource.ExpenseKindAggregates, stackManager.IsExistsUpperConstructionPackageDetail(stackManager.Construction.RpSelectedStackId.Value))
            };
            // The location is built from the finished stack's key and type, so it is set after the
            // initializer has run.
            stack.Locations = LocationUtility.GetBasicUnitPriceLocation(stackManager.Construction, stack);

            var corrections = new List<CorrectionEntity>();
            // Quantity corrections come from the record's correction links, and site closing
            // corrections are appended after them.
            corrections.AddRange(CorrectionCreationUtility.GetBasicUnitPriceDBToCorrections(stackManager.Construction.DynamicMasterData.CorrectionMasterData, stackSource.BasicUnitPriceToCorrections, stack.BasicUnitPriceType));
            corrections.AddRange(CorrectionCreationUtility.GetSiteClosingCorrections(stack, stackManager.Construction.DynamicMasterData.CorrectionMasterData));
            stack.Corrections.AddRange(corrections);
            return stack;
        }

        /// <summary>
        /// Returns an empty sequence when there is no correction record. Otherwise it finds the
        /// hierarchy category with the same edition and category code, which must exist because
        /// First throws when none matches. Each of that category's coefficients with the record's
        /// coefficient code becomes an entity of accomplish code and coefficient, and ToArray
        /// returns the result as an array.
        /// </summary>
        public static IEnumerable<MarketUnitPriceSiteClosingCoefficientEntity> CreateMarketUnitPriceSiteClosingCoefficients(ConstructionEntity construction, BasicUnitPriceCategoryEntity category, MarketUnitPriceSiteClosingCorrectionDBEntity source)
        {
            if(source is null) return Enumerable.Empty<MarketUnitPriceSiteClosingCoefficientEntity>();

            return construction
                .BasicUnitPriceAccessor.BasicUnitPriceHierarchyCategories.First(x =>
                    x.BasicUnitPriceYear == category.BasicUnitPriceYear &&
                    x.BasicUnitPriceMonth == category.BasicUnitPriceMonth &&
                    x.BasicUnitPriceRevision == category.BasicUnitPriceRevision &&
                    x.BasicUnitPriceCategoryCode == category.BasicUnitPriceCategoryCode
                ).MarketUnitPriceSiteClosingCoefficients.Where(x => x.CoefficientCode == source.CoefficientCode)
                .Select(x => new MarketUnitPriceSiteClosingCoefficientEntity(x.AccomplishCode, x.Coefficient))
                .ToArray();
        }

        /// <summary>
        /// Only the listed special and registered stack types return true. Every original, plain
        /// and structural type returns false.
        /// </summary>
        public static bool IsConvertSpecialUnitPriceEnabled(StackType stackType)
        {
            switch (stackType)
            {
                case StackType.SpecialBasicUnitPrice:
                case StackType.SpecialYardstick:
                case StackType.SpecialMachineOperation:
                case StackType.SpecialConstructionPackage:
                case StackType.RegistrationBasicUnitPrice:
                case StackType.SpecialSundryExpense:
                case StackType.SpecialRateDetail:
                case StackType.SpecialMemo:
                case StackType.SpecialSystemUnitPrice:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// True only when all three hold: the unit price kind database exists, the stack's PDF
        /// source is a price table or unit price PDF source, and the stack type is a classification
        /// or a plain or special basic unit price, yardstick, machine operation or construction
        /// package. Original types are not in the list.
        /// </summary>
        public static bool IsUpdateAnotherCandidate(IBaseStack stack)
        {
            bool IsUpdateAnotherCandidateStackType(StackType stackType)
            {
                return stackType == StackType.Classification
                    || stackType == StackType.BasicUnitPrice
                    || stackType == StackType.SpecialBasicUnitPrice
                    || stackType == StackType.Yardstick
                    || stackType == StackType.SpecialYardstick
                    || stackType == StackType.MachineOperation
                    || stackType == StackType.SpecialMachineOperation
                    || stackType == StackType.ConstructionPackage
                    || stackType == StackType.SpecialConstructionPackage;
            }

            // Reads the construction through App.RpConstructionManager, where most of this class
            // uses CoreContext.
            if (!App.RpConstructionManager.Value.Construction.ExistsUnitPriceKindDB.Value)
                return false;
            var source = PDFSourceUtility.GetPDFSourceFromStack(stack);
            // A null source, or a source of any other PDF source class, returns false before the
            // stack type is checked.
            if (source is null || !(source is PriceTablePDFSourceEntity) && !(source is UnitPricePDFSourceEntity))
                return false;
            return IsUpdateAnotherCandidateStackType(stack.StackType.Value);
        }
    }
}
