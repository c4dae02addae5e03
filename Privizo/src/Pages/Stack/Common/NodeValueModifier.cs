/*
 * Applies a single user edit to one node of the construction stack, such as a name, quantity, unit
 * price, survey value, memo or overhead rate, as an undoable step. Each public method passes a
 * field kind and two flags to ModifyCommon. ModifyCommon opens an undo transaction, normalizes
 * numeric input and returns early when nothing changed. It then picks the undo reason, runs a
 * special-node replacement for numeric fields, and dispatches on the node's runtime type to a
 * private modifier. Each modifier records a do/undo pair through UndoRedo.AddUndo, and both halves
 * recalculate totals and errors the same way. The transaction is closed with the chosen reason.
 */
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Common;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Types;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using System;
using System.Linq;

namespace Privizo.Pages.Stack.Common
{
    public static class NodeValueModifier
    {
        /// <summary>
        /// Shared by every call: ModifyCommon sets it on entry, and Construction and StackManager
        /// read it. A report call records no actions and clears it again at its end, so the
        /// recorded actions, which reach StackManager through that property when undone or redone,
        /// use the main context.
        /// </summary>
        static private bool IsReport;
        /// <summary>
        /// Picks the report context or the main context from IsReport on every access, not once.
        /// </summary>
        static private ConstructionEntity Construction { get => IsReport ? ReportCoreContext.Construction : CoreContext.Construction; }
        /// <summary>
        /// Same switch as Construction; all recalculation and error evaluation in the actions goes
        /// through this property.
        /// </summary>
        static private StackManager StackManager { get => IsReport ? ReportCoreContext.StackManager : CoreContext.StackManager; }

        /// <summary>
        /// A text field: no numeric normalization and no special-node replacement, so oldValue is
        /// compared with newValue exactly as typed.
        /// </summary>
        static public void ModifyName(StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            ModifyCommon(ModifyType.Name, false, false, targetId, oldValue, newValue, isReport);
        }

        static public void ModifyStandardName(StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            ModifyCommon(ModifyType.StandardName, false, false, targetId, oldValue, newValue, isReport);
        }

        /// <summary>
        /// Numeric, with special-node replacement: the input is normalized through DecimalToString
        /// before comparing, and the replacer receives oldValue before the change.
        /// </summary>
        static public void ModifyQuantity(StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            ModifyCommon(ModifyType.Quantity, true, true, targetId, oldValue, newValue, isReport);
        }

        static public void ModifyUnit(StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            ModifyCommon(ModifyType.Unit, false, false, targetId, oldValue, newValue, isReport);
        }

        /// <summary>
        /// The node's runtime type decides where the price is written. Construction packages,
        /// branches, basic and special basic unit-price nodes and plain leaves each take a
        /// different path in ModifyCommon.
        /// </summary>
        static public void ModifyUnitPrice(StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            ModifyCommon(ModifyType.UnitPrice, true, true, targetId, oldValue, newValue, isReport);
        }

        /// <summary>
        /// Accepted only for IBranchStack nodes, and shares ModifyUnitPriceBranch with the branch
        /// case of UnitPrice; any other node type throws NotSupportedException.
        /// </summary>
        static public void ModifySurveyUnitPrice(StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            ModifyCommon(ModifyType.SurveyUnitPrice, true, true, targetId, oldValue, newValue, isReport);
        }

        static public void ModifySummary(StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            ModifyCommon(ModifyType.Summary, false, false, targetId, oldValue, newValue, isReport);
        }

        static public void ModifyDisplaySubCode(StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            ModifyCommon(ModifyType.DisplaySubCode, false, false, targetId, oldValue, newValue, isReport);
        }

        static public void ModifyMemo(StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            ModifyCommon(ModifyType.Memo, false, false, targetId, oldValue, newValue, isReport);
        }

        /// <summary>
        /// Accepted only for IBranchStack nodes; after the change, the survey unit price, unit
        /// price, price and upper totals are recalculated in order.
        /// </summary>
        static public void ModifySurveyQuantity(StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            ModifyCommon(ModifyType.SurveyQuantity, true, true, targetId, oldValue, newValue, isReport);
        }

        /// <summary>
        /// Numeric, with special-node replacement, but its replacement reason is Effect, the same
        /// as the text fields; only ISundryExpenseStack nodes are accepted.
        /// </summary>
        static public void ModifySundryExpenseRate(StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            ModifyCommon(ModifyType.SundryExpenseRate, true, true, targetId, oldValue, newValue, isReport);
        }

        /// <summary>
        /// Each value maps to one pair of replacement reason and undo reason, and to one
        /// type-checked modifier, in the two switches of ModifyCommon.
        /// </summary>
        private enum ModifyType
        {
            Name,
            StandardName,
            Quantity,
            Unit,
            UnitPrice,
            SurveyUnitPrice,
            Summary,
            DisplaySubCode,
            Memo,
            SurveyQuantity,
            SundryExpenseRate,
        }

        /// <summary>
        /// isModifyingNumeric turns on DecimalToString normalization, and
        /// isModifyingWithSpecializing turns on SpecialNodeReplacer. Every public caller passes
        /// both flags with the same value.
        /// </summary>
        static private void ModifyCommon(ModifyType modifyType, bool isModifyingNumeric, bool isModifyingWithSpecializing, StackIdElement targetId, string oldValue, string newValue, bool isReport)
        {
            // In report mode the undo system is put into IsNotAddUndoMode for the whole call
            // before the transaction starts; the flag and IsReport are cleared again at the end.
            if (isReport) { UndoRedo.IsNotAddUndoMode = true; }
            // Every AddUndo issued by the modifiers below joins this transaction until
            // ExitTransactionMode closes it with the real reason.
            var undoRedoId = UndoRedo.StartTransactionMode();
            // Must be set before anything reads Construction or StackManager, including the
            // GetStack lookup further down.
            IsReport = isReport;

            // Numeric input is normalized first, so the no-change check compares oldValue with the
            // normalized text rather than the raw input.
            var regulatedNewValue = isModifyingNumeric ? newValue.DecimalToString() : newValue;
            // When the value is unchanged, no replacement, modifier or undo entry is made; the
            // empty transaction is closed and the report flags cleared as at the end. For text
            // fields the comparison is ordinal and case-sensitive.
            if (oldValue == regulatedNewValue)
            {
                UndoRedo.ExitTransactionMode(undoRedoId, AddUndoStackReasonType.None, null);
                if (isReport) { UndoRedo.IsNotAddUndoMode = false; IsReport = false; }
                return;
            }

            (SpecialStackReplaceReasonType specialReason, AddUndoStackReasonType addUndoReason) = modifyType switch
            {
                ModifyType.Name             => (SpecialStackReplaceReasonType.Effect, AddUndoStackReasonType.Name),
                ModifyType.StandardName     => (SpecialStackReplaceReasonType.Effect, AddUndoStackReasonType.StandardName),
                ModifyType.Quantity         => (SpecialStackReplaceReasonType.QuantityChanged, AddUndoStackReasonType.Quantity),
                ModifyType.Unit             => (SpecialStackReplaceReasonType.Effect, AddUndoStackReasonType.Unit),
                ModifyType.UnitPrice        => (SpecialStackReplaceReasonType.UnitPriceChanged, AddUndoStackReasonType.UnitPrice),
                ModifyType.SurveyUnitPrice  => (SpecialStackReplaceReasonType.SurveyUnitPriceChanged, AddUndoStackReasonType.SurveyUnitPrice),
                ModifyType.Summary          => (SpecialStackReplaceReasonType.Effect, AddUndoStackReasonType.Summary),
                ModifyType.DisplaySubCode   => (SpecialStackReplaceReasonType.Effect, AddUndoStackReasonType.DisplaySubCode),
                ModifyType.Memo             => (SpecialStackReplaceReasonType.Effect, AddUndoStackReasonType.Memo),
                ModifyType.SurveyQuantity   => (SpecialStackReplaceReasonType.SurveyQuantityChanged, AddUndoStackReasonType.SurveyQuantity),
                ModifyType.SundryExpenseRate=> (SpecialStackReplaceReasonType.Effect, AddUndoStackReasonType.SundryExpenseRate),
                _ => throw new NotSupportedException(),
            };

            // Built only for side effects, and the result is discarded. It receives the old value
            // before the node changes. For example, ModifyQuantity with "10" builds it with
            // QuantityChanged and "10", and the modifier then writes the normalized new value.
            if (isModifyingWithSpecializing)
                _ = new Model.DocumentRegistration.SpecialNodeReplacer(targetId, specialReason, oldValue, isReport);

            // The target is found by id in the current context's stack nodes; its runtime type
            // drives the dispatch below.
            var target = Construction.StackNodes.GetStack(targetId);

            // Type patterns are tested while the switch is evaluated, so a node of the wrong type
            // throws NotSupportedException before any value changes. The UnitPrice arms are
            // ordered from specific to general. A construction package is also treated as
            // IBranchStack (see ModifyUnitPriceConstructionPackage), so it must be matched before
            // the branch test. Basic unit-price nodes must be matched before the catch-all IStack
            // test.
            Action invoke = modifyType switch
            {
                ModifyType.Name => target is IStack t0
                    ? () => ModifyName(t0, regulatedNewValue)
                    : throw new NotSupportedException(),
                ModifyType.StandardName => target is IStack t0
                    ? () => ModifyStandardName(t0, regulatedNewValue)
                    : throw new NotSupportedException(),
                ModifyType.Quantity => target is IStack t1
                    ? () => ModifyQuantity(t1, regulatedNewValue)
                    : throw new NotSupportedException(),
                ModifyType.Unit => target is IStack t2
                    ? () => ModifyUnit(t2, regulatedNewValue)
                    : throw new NotSupportedException(),
                ModifyType.UnitPrice => target is IConstructionPackageStackCore t3
                    ? () => ModifyUnitPriceConstructionPackage(t3, regulatedNewValue)
                    : target is IBranchStack t4
                        ? () => ModifyUnitPriceBranch(t4, regulatedNewValue)
                        : target is IBasicUnitPriceStack t5
                            ? () => ModifyBasicUnitPrice(t5, regulatedNewValue)
                            : target is SpecialBasicUnitPriceStackEntity t6
                                ? () => ModifySpecialBasicUnitPrice(t6, regulatedNewValue)
                                : target is IStack t7
                                    ? () => ModifyUnitPriceLeaf(t7, regulatedNewValue)
                                    : throw new NotSupportedException(),
                ModifyType.SurveyUnitPrice => target is IBranchStack t8
                    ? () => ModifyUnitPriceBranch(t8, regulatedNewValue)
                    : throw new NotSupportedException(),
                ModifyType.Summary => target is IStack t9
                    ? () => ModifySummary(t9, regulatedNewValue)
                    : throw new NotSupportedException(),
                ModifyType.DisplaySubCode => target is IStack t10
                    ? () => ModifyDisplaySubCode(t10, regulatedNewValue)
                    : throw new NotSupportedException(),
                ModifyType.Memo => target is IStack t11
                    ? () => ModifyMemo(t11, regulatedNewValue)
                    : throw new NotSupportedException(),
                ModifyType.SurveyQuantity => target is IBranchStack t12
                    ? () => ModifySurveyQuantity(t12, regulatedNewValue)
                    : throw new NotSupportedException(),
                ModifyType.SundryExpenseRate => target is ISundryExpenseStack t13
                    ? () => ModifySundryExpenseRate(t13, regulatedNewValue)
                    : throw new NotSupportedException(),
                _ => throw new NotSupportedException()
            };
            // Runs the chosen modifier, which records its do/undo pair inside the open
            // transaction.
            invoke();

            // Closes the transaction with the reason chosen above, so the inner AddUndo calls,
            // each made with reason None, appear under this one reason. The view state saved with
            // it is the current document view type.
            UndoRedo.ExitTransactionMode(undoRedoId, addUndoReason, new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value));
            if (isReport) { UndoRedo.IsNotAddUndoMode = false; IsReport = false; }
        }

        /// <summary>
        /// The old value is copied before the pair is recorded; string.Copy throws on null, so
        /// Name.Value must be set. Both halves raise the aggregate request and re-check upper
        /// errors with the second argument true.
        /// </summary>
        static private void ModifyName(IStack target, string newValue)
        {
            var beforeValue = string.Copy(target.Name.Value);
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.Name.Value = newValue;
                    BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseCreateRequest(target);

                    // A name change alters no amounts, so only errors are re-evaluated; there is
                    // no CalculateUpper here.
                    StackManager.EvaluateUpperErrors(target.StackId, true);
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.Name.Value = beforeValue;
                    BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseCreateRequest(target);

                    StackManager.EvaluateUpperErrors(target.StackId, true);
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// The standard name only raises the aggregate request; it recalculates nothing and
        /// re-checks no errors.
        /// </summary>
        static private void ModifyStandardName(IStack target, string newValue)
        {
            var beforeValue = string.Copy(target.StandardName.Value);
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.StandardName.Value = newValue;
                    BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseCreateRequest(target);
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.StandardName.Value = beforeValue;
                    BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseCreateRequest(target);
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// Quantity drives amounts, so both halves rebuild the upper totals from this node, then
        /// evaluate errors on the new totals, and raise the aggregate request last.
        /// </summary>
        static private void ModifyQuantity(IStack target, string newValue)
        {
            var beforeValue = string.Copy(target.SourceQuantity.Value);
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.SourceQuantity.Value = newValue;
                    StackManager.CalculateUpper(target.StackId);
                    StackManager.EvaluateUpperErrors(target.StackId);
                    BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseCreateRequest(target);
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.SourceQuantity.Value = beforeValue;
                    StackManager.CalculateUpper(target.StackId);
                    StackManager.EvaluateUpperErrors(target.StackId);
                    BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseCreateRequest(target);
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// A unit change re-checks errors without the true argument that the name and price paths
        /// pass; no amounts are recalculated.
        /// </summary>
        static private void ModifyUnit(IStack target, string newValue)
        {
            var beforeValue = string.Copy(target.Unit.Value);
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.Unit.Value = newValue;
                    BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseCreateRequest(target);

                    StackManager.EvaluateUpperErrors(target.StackId);
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.Unit.Value = beforeValue;
                    BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseCreateRequest(target);

                    StackManager.EvaluateUpperErrors(target.StackId);
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// Both before-values are copied with a null check, because either field may be null here.
        /// </summary>
        static private void ModifyBasicUnitPrice(IBasicUnitPriceStack basic, string newValue)
        {
            var beforeSourceBaseUnitPriceValue = basic.SourceBaseUnitPrice.Value == null ? null : string.Copy(basic.SourceBaseUnitPrice.Value);
            var beforeInputUnitPriceValue = basic.InputUnitPrice.Value == null ? null : string.Copy(basic.InputUnitPrice.Value);
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    // The base price is overwritten, and the entered price cleared, only when the
                    // node's price type is EstimatedUnitPrice; other types keep these fields and
                    // go straight to the leaf update.
                    if (basic.UnitPriceType.Value == UnitPriceType.EstimatedUnitPrice)
                    {
                        basic.SourceBaseUnitPrice.Value = newValue;
                        basic.InputUnitPrice.Value = null;
                    }
                    // The shared leaf path then writes SourceUnitPrice, marks it as user input,
                    // and recalculates the node and its parent.
                    ModifyUnitPriceLeaf(basic, newValue);
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    if (basic.UnitPriceType.Value == UnitPriceType.EstimatedUnitPrice)
                    {
                        basic.SourceBaseUnitPrice.Value = beforeSourceBaseUnitPriceValue;
                        basic.InputUnitPrice.Value = beforeInputUnitPriceValue;
                    }
                    // The undo half passes the saved base price, not the saved SourceUnitPrice, to
                    // the leaf path, so the node's unit price is set from
                    // beforeSourceBaseUnitPriceValue.
                    ModifyUnitPriceLeaf(basic, beforeSourceBaseUnitPriceValue);
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// Cloning gives a detached copy of the addition-rate and coefficient corrections, so their
        /// fixed and selected flags can be restored on undo even after the live objects change.
        /// </summary>
        static private void ModifySpecialBasicUnitPrice(SpecialBasicUnitPriceStackEntity special, string newValue)
        {
            var beforeTargetCorrections = special.Corrections.Where(x => x.CorrectionOrigin.Value is CorrectionOriginType.AdditionRate or CorrectionOriginType.Coefficient).Clone();
            var beforeSourceBaseUnitPriceValue = special.SourceBaseUnitPrice.Value == null ? null : string.Copy(special.SourceBaseUnitPrice.Value);
            var beforeInputUnitPriceValue = special.InputUnitPrice.Value == null ? null : string.Copy(special.InputUnitPrice.Value);
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    // Entering a new base price releases every addition-rate and coefficient
                    // correction by clearing both its fixed and selected flags. Other correction
                    // origins are left alone.
                    foreach (var x in special.Corrections.Where(x => x.CorrectionOrigin.Value is CorrectionOriginType.AdditionRate or CorrectionOriginType.Coefficient).ToArray())
                    {
                        x.IsFixedByContext.Value = false;
                        x.IsSelected.Value = false;
                    }
                    // The new value replaces the base price, and clearing InputUnitPrice makes the
                    // base price the only price source before the leaf recalculation.
                    special.SourceBaseUnitPrice.Value = newValue;
                    special.InputUnitPrice.Value = null;
                    ModifyUnitPriceLeaf(special, newValue);
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    foreach (var beforeTargetCorrection in beforeTargetCorrections)
                    {
                        // Corrections are matched to the snapshot by CorrectionCode; First throws
                        // InvalidOperationException if a saved code is no longer present.
                        var x = special.Corrections.First(x => x.CorrectionCode.Value == beforeTargetCorrection.CorrectionCode.Value);
                        x.IsFixedByContext.Value = beforeTargetCorrection.IsFixedByContext.Value;
                        x.IsSelected.Value = beforeTargetCorrection.IsSelected.Value;
                    }
                    special.SourceBaseUnitPrice.Value = beforeSourceBaseUnitPriceValue;
                    special.InputUnitPrice.Value = beforeInputUnitPriceValue;
                    ModifyUnitPriceLeaf(special, beforeSourceBaseUnitPriceValue);
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// The shared leaf path, used directly by plain nodes and from inside the basic and special
        /// modifiers, whose own actions call it and so register a nested do/undo pair.
        /// </summary>
        static private void ModifyUnitPriceLeaf(IStack target, string newValue)
        {
            var beforeSourceUnitPriceValue = target.SourceUnitPrice.Value == null ? null : string.Copy(target.SourceUnitPrice.Value);
            var beforeIsUserInputUnitPrice = target.IsUserInputUnitPrice.Value;
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    // A null price is stored as an empty string on apply, while undo restores null
                    // as it was, so the two halves can leave different text in the field.
                    target.SourceUnitPrice.Value = newValue ?? string.Empty;
                    target.IsUserInputUnitPrice.Value = true;

                    // The order is fixed: the node's unit price first, then its price from that
                    // unit price, then the parent's totals from that price. Errors are checked
                    // last, on the result.
                    StackManager.CalculateUnitPrice(target.StackId);
                    StackManager.CalculatePrice(target.StackId);
                    // The parent is recalculated, not the node itself. A node with no parent
                    // throws a plain Exception here, so this path needs a non-root target.
                    StackManager.CalculateUpper(Construction.StackNodes.GetParentStackId(target.StackId) ?? throw new Exception());
                    StackManager.EvaluateUpperErrors(target.StackId, true);
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.SourceUnitPrice.Value = beforeSourceUnitPriceValue;
                    target.IsUserInputUnitPrice.Value = beforeIsUserInputUnitPrice;

                    StackManager.CalculateUnitPrice(target.StackId);
                    StackManager.CalculatePrice(target.StackId);
                    StackManager.CalculateUpper(Construction.StackNodes.GetParentStackId(target.StackId) ?? throw new Exception());
                    StackManager.EvaluateUpperErrors(target.StackId, true);
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// Used for both UnitPrice and SurveyUnitPrice on branch nodes; only the source survey
        /// price and the user-input flag are written.
        /// </summary>
        static private void ModifyUnitPriceBranch(IBranchStack target, string newValue)
        {
            var beforeSourceSurveyUnitPriceValue = target.SourceSurveyUnitPrice.Value == null ? null : string.Copy(target.SourceSurveyUnitPrice.Value);
            var beforeIsUserInputUnitPrice = target.IsUserInputUnitPrice.Value;
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.SourceSurveyUnitPrice.Value = newValue;
                    target.IsUserInputUnitPrice.Value = true;
                    // Unlike the leaf path, the totals are rebuilt from the branch node itself,
                    // with no separate unit-price or price step.
                    StackManager.CalculateUpper(target.StackId);
                    StackManager.EvaluateUpperErrors(target.StackId);
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.SourceSurveyUnitPrice.Value = beforeSourceSurveyUnitPriceValue;
                    target.IsUserInputUnitPrice.Value = beforeIsUserInputUnitPrice;
                    StackManager.CalculateUpper(target.StackId);
                    StackManager.EvaluateUpperErrors(target.StackId);
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// The cast to IBranchStack throws InvalidCastException if the package is not also a
        /// branch; the branch view is used for every field below.
        /// </summary>
        static private void ModifyUnitPriceConstructionPackage(IConstructionPackageStackCore target, string newValue)
        {
            var branch = target as IBranchStack ?? throw new InvalidCastException();
            var beforeSourceSurveyUnitPriceValue = branch.SourceSurveyUnitPrice.Value == null ? null : string.Copy(branch.SourceSurveyUnitPrice.Value);
            var beforeSurveyUnitPriceValue = branch.SurveyUnitPrice.Value == null ? null : string.Copy(branch.SurveyUnitPrice.Value);
            var beforeIsUserInputUnitPrice = branch.IsUserInputUnitPrice.Value;
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    // The same value is written to both the source survey price and the survey
                    // price, so SetUnitPrice takes it directly without deriving it from
                    // quantities.
                    branch.SourceSurveyUnitPrice.Value = newValue;
                    branch.SurveyUnitPrice.Value = newValue;
                    branch.IsUserInputUnitPrice.Value = true;

                    // SetUnitPrice and CalculatePrice update the package itself, then the parent's
                    // totals are rebuilt. As on the leaf path, a package with no parent throws.
                    StackManager.SetUnitPrice(branch.StackId);
                    StackManager.CalculatePrice(branch.StackId);
                    StackManager.CalculateUpper(Construction.StackNodes.GetParentStackId(branch.StackId) ?? throw new Exception());
                    StackManager.EvaluateUpperErrors(branch.StackId);
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    branch.SourceSurveyUnitPrice.Value = beforeSourceSurveyUnitPriceValue;
                    branch.SurveyUnitPrice.Value = beforeSurveyUnitPriceValue;
                    branch.IsUserInputUnitPrice.Value = beforeIsUserInputUnitPrice;

                    StackManager.SetUnitPrice(branch.StackId);
                    StackManager.CalculatePrice(branch.StackId);
                    StackManager.CalculateUpper(Construction.StackNodes.GetParentStackId(branch.StackId) ?? throw new Exception());
                    StackManager.EvaluateUpperErrors(branch.StackId);
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// A text-only field: no recalculation, aggregate request or error check in either half.
        /// </summary>
        static private void ModifySummary(IStack target, string newValue)
        {
            var beforeSummaryValue = string.Copy(target.Summary.Value);
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.Summary.Value = newValue;
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.Summary.Value = beforeSummaryValue;
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// Display-only: only the sub-code text is swapped, with no recalculation.
        /// </summary>
        static private void ModifyDisplaySubCode(IStack target, string newValue)
        {
            var beforeDisplaySubCodeValue = string.Copy(target.DisplaySubCode.Value);
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.DisplaySubCode.Value = newValue;
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.DisplaySubCode.Value = beforeDisplaySubCodeValue;
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// Memo text is swapped alone; string.Copy needs a non-null current memo.
        /// </summary>
        static private void ModifyMemo(IStack target, string newValue)
        {
            var beforeMemoValue = string.Copy(target.Memo.Value);
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.Memo.Value = newValue;
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.Memo.Value = beforeMemoValue;
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// A survey quantity change feeds the survey unit price. The chain runs in dependency
        /// order: survey unit price, unit price, price, upper totals, errors, then the aggregate
        /// request.
        /// </summary>
        static private void ModifySurveyQuantity(IBranchStack target, string newValue)
        {
            var beforeSurveyQuantityValue = string.Copy(target.SurveyQuantity.Value);
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.SurveyQuantity.Value = newValue;
                    StackManager.CalculateSurveyUnitPrice(target.StackId);
                    StackManager.SetUnitPrice(target.StackId);
                    StackManager.CalculatePrice(target.StackId);
                    StackManager.CalculateUpper(target.StackId);
                    StackManager.EvaluateUpperErrors(target.StackId);
                    BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseCreateRequest(target);
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.SurveyQuantity.Value = beforeSurveyQuantityValue;
                    StackManager.CalculateSurveyUnitPrice(target.StackId);
                    StackManager.SetUnitPrice(target.StackId);
                    StackManager.CalculatePrice(target.StackId);
                    StackManager.CalculateUpper(target.StackId);
                    StackManager.EvaluateUpperErrors(target.StackId);
                    BasicUnitPriceAggregateNotifierSingleton.Instance.RaiseCreateRequest(target);
                }),
                AddUndoStackReasonType.None
            );
        }

        /// <summary>
        /// The rate affects only the totals above, so both halves rebuild the upper totals from
        /// this node and then re-check errors; nothing below the node is recalculated.
        /// </summary>
        static private void ModifySundryExpenseRate(ISundryExpenseStack target, string newValue)
        {
            var beforeRateValue = string.Copy(target.Rate.Value);
            UndoRedo.AddUndo(
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.Rate.Value = newValue;
                    StackManager.CalculateUpper(target.StackId);
                    StackManager.EvaluateUpperErrors(target.StackId);
                }),
                new UndoRedoHistoryAction.RecordableAction(() =>
                {
                    target.Rate.Value = beforeRateValue;
                    StackManager.CalculateUpper(target.StackId);
                    StackManager.EvaluateUpperErrors(target.StackId);
                }),
                AddUndoStackReasonType.None
            );
        }
    }
}
