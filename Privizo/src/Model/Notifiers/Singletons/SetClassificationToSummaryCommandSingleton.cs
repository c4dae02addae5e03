/*
 * Runs the main window's "set classification to summary" command (集計表指定): the summaries of
 * the estimate's classifications are rewritten by the rules of the stack settings
 * (SetClassificationToSummarySetting_* and SetLowerClassificationToSummarySetting_*) through
 * StackManager.SetClassificationToSummary, recorded as one undo step.
 */
using System;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.UndoRedo;
using Privizo.Types;

namespace Privizo.Model.Notifiers.Singletons
{
    public sealed class SetClassificationToSummaryCommandSingleton
    {
        /// <summary>
        /// Lazy builds the one instance on the first read of Instance, and its default thread-safe
        /// mode means concurrent first reads still create it only once.
        /// </summary>
        static readonly Lazy<SetClassificationToSummaryCommandSingleton> _instance = new Lazy<SetClassificationToSummaryCommandSingleton>(() => new SetClassificationToSummaryCommandSingleton());
        public static SetClassificationToSummaryCommandSingleton Instance => _instance.Value;

        /// <summary>
        /// The constructor is private, so Instance is the only way to reach the object.
        /// </summary>
        SetClassificationToSummaryCommandSingleton()
        {
        }

        public void Execute(object parameter)
        {
            // With no open document there is nothing to rewrite, so the method returns before any
            // undo transaction is started.
            if (!DocumentManager.ExistsAnyDocument())
                return;

            // The construction is taken once here, and its view type and stack ids are read after
            // the rewrite to describe the undo step.
            var construction = App.RpConstructionManager.Value.Construction;
            // The id returned here must be passed to ExitTransactionMode, so that the changes made
            // between the two calls form one undo step.
            var transactionId = UndoRedo.StartTransactionMode();
            // The first five settings rule the classifications and the last five the lower
            // classifications. Each value is read by key and cast to its type. A stored value of
            // another type makes the cast throw InvalidCastException, and a null value makes the
            // int and bool casts throw.
            CoreContext.StackManager.SetClassificationToSummary(new ClassificationSummaryConditionsEntity(
                forwardSentence: (string)App.SettingsData["SetClassificationToSummarySetting_ForwardSentence"],
                backwardSentence: (string)App.SettingsData["SetClassificationToSummarySetting_BackwardSentence"],
                selectedDigitIndex: (int)App.SettingsData["SetClassificationToSummarySetting_SelectedDigitIndex"],
                checkBoxIsChecked: (bool)App.SettingsData["SetClassificationToSummarySetting_CheckBoxIsChecked"],
                reWriteSummaryType: (ReWriteSummaryType)App.SettingsData["SetClassificationToSummarySetting_ReWriteSummaryType"],
                lowerClassificationForwardSentence: (string)App.SettingsData["SetLowerClassificationToSummarySetting_ForwardSentence"],
                lowerClassificationBackwardSentence: (string)App.SettingsData["SetLowerClassificationToSummarySetting_BackwardSentence"],
                lowerClassificationSelectedDigitIndex: (int)App.SettingsData["SetLowerClassificationToSummarySetting_SelectedDigitIndex"],
                lowerClassificationCheckBoxIsChecked: (bool)App.SettingsData["SetLowerClassificationToSummarySetting_CheckBoxIsChecked"],
                lowerClassificationReWriteSummaryType: (ReWriteSummaryType)App.SettingsData["SetLowerClassificationToSummarySetting_ReWriteSummaryType"]));
            // The step is recorded with reason MergeBetweenClassificationSummary. Its view holds
            // the document's current view type, the Stack view type, and the current display and
            // selected stack ids, given twice.
            UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.MergeBetweenClassificationSummary,
                new UndoRedoStackView(construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack,
                    construction.RpDisplayStackId.Value, construction.RpSelectedStackId.Value,
                    construction.RpDisplayStackId.Value, construction.RpSelectedStackId.Value));
        }
    }
}
