/*
 * Edits two parallel numbering formats, one for classifications and one for lower classifications.
 * Each format has a leading text, a trailing text, a digit index, a check box and a rewrite type.
 * The change handlers rebuild a format's preview by formatting the number 1 with the chosen count
 * of zero digits between the two texts. IsUpdateTarget compares all ten values with
 * Properties.Settings.Default, and Save writes them there, persists them, then rebuilds
 * App.SettingsData from the settings.
 */
using System;
using System.Linq;
using System.Text;
using Prism.Interactivity.InteractionRequest;
using Reactive.Bindings;
using Reactive.Bindings.Notifiers;
using Privizo.Common;

namespace Privizo.Function.StackSetting.ViewModel
{
    public class SetClassificationToSummarySettingViewModel : AbstractSettingViewModel
    {
        public InteractionRequest<MessageBoxConfirmation> ShowMessageRequest { get; } = new InteractionRequest<MessageBoxConfirmation>();

        public ReactivePropertySlim<string> RpForwardSentence { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpBackwardSentence { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpPreview { get; } = new ReactivePropertySlim<string>();
        /// <summary>
        /// Zero-based: index n means the number is written with n + 1 digits.
        /// </summary>
        public ReactivePropertySlim<int> RpSelectedDigitIndex { get; } = new ReactivePropertySlim<int>();
        public ReactivePropertySlim<bool> RpCheckBoxIsChecked { get; } = new ReactivePropertySlim<bool>(false);
        /// <summary>
        /// The check box and rewrite type are stored and compared, but they do not enter the
        /// preview.
        /// </summary>
        public ReactiveProperty<Types.ReWriteSummaryType> RpClassificationReWriteSummaryType { get; }
            = new ReactiveProperty<Types.ReWriteSummaryType>(Types.ReWriteSummaryType.Numbering);

        public ReactivePropertySlim<string> RpLowerClassificationForwardSentence { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpLowerClassificationBackwardSentence { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpLowerClassificationPreview { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<int> RpLowerClassificationSelectedDigitIndex { get; } = new ReactivePropertySlim<int>();
        public ReactivePropertySlim<bool> RpLowerClassificationCheckBoxIsChecked { get; } = new ReactivePropertySlim<bool>(false);
        public ReactivePropertySlim<string> RpErrorMessage { get; } = new ReactivePropertySlim<string>();
        public ReactiveProperty<Types.ReWriteSummaryType> RpLowerClassificationReWriteSummaryType { get; } 
            = new ReactiveProperty<Types.ReWriteSummaryType>(Types.ReWriteSummaryType.Numbering);

        public SetClassificationToSummarySettingViewModel()
        {
            RpForwardSentence.Subscribe(OnForwardSentenceChanged);
            RpBackwardSentence.Subscribe(OnBackwardSentenceChanged);
            RpSelectedDigitIndex.Subscribe(OnSelectedDigitIndexChanged);
            RpLowerClassificationForwardSentence.Subscribe(OnLowerClassificationForwardSentenceChanged);
            RpLowerClassificationBackwardSentence.Subscribe(OnLowerClassificationBackwardSentenceChanged);
            RpLowerClassificationSelectedDigitIndex.Subscribe(OnLowerClassificationSelectedDigitIndexChanged);
        }

        /// <summary>
        /// Loads the saved formats, the reverse of Save.
        /// </summary>
        protected override void InitializeInternal()
        {
            RpForwardSentence.Value = Properties.Settings.Default.SetClassificationToSummarySetting_ForwardSentence;
            RpBackwardSentence.Value = Properties.Settings.Default.SetClassificationToSummarySetting_BackwardSentence;
            RpSelectedDigitIndex.Value = Properties.Settings.Default.SetClassificationToSummarySetting_SelectedDigitIndex;
            RpCheckBoxIsChecked.Value = Properties.Settings.Default.SetClassificationToSummarySetting_CheckBoxIsChecked;
            RpClassificationReWriteSummaryType.Value = Properties.Settings.Default.SetClassificationToSummarySetting_ReWriteSummaryType;

            RpLowerClassificationForwardSentence.Value = Properties.Settings.Default.SetLowerClassificationToSummarySetting_ForwardSentence;
            RpLowerClassificationBackwardSentence.Value = Properties.Settings.Default.SetLowerClassificationToSummarySetting_BackwardSentence;
            RpLowerClassificationSelectedDigitIndex.Value = Properties.Settings.Default.SetLowerClassificationToSummarySetting_SelectedDigitIndex;
            RpLowerClassificationCheckBoxIsChecked.Value = Properties.Settings.Default.SetLowerClassificationToSummarySetting_CheckBoxIsChecked;
            RpLowerClassificationReWriteSummaryType.Value = Properties.Settings.Default.SetLowerClassificationToSummarySetting_ReWriteSummaryType;
        }

        public override string Title { get { return "内訳の摘要"; } }

        /// <summary>
        /// Always true, because no value on this page is rejected.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        public override bool IsUpdateTarget()
        {
            bool isUpdate = false;
            // Every comparison runs, and any single difference makes the page an update target.
            // These classification strings call Equals on the current value, so RpForwardSentence
            // and RpBackwardSentence must be non-null here.
            if (!RpForwardSentence.Value.Equals(Properties.Settings.Default.SetClassificationToSummarySetting_ForwardSentence))
            {
                isUpdate = true;
            }

            if (!RpBackwardSentence.Value.Equals(Properties.Settings.Default.SetClassificationToSummarySetting_BackwardSentence))
            {
                isUpdate = true;
            }

            if (!RpSelectedDigitIndex.Value.Equals(Properties.Settings.Default.SetClassificationToSummarySetting_SelectedDigitIndex))
            {
                isUpdate = true;
            }

            if (!RpCheckBoxIsChecked.Value.Equals(Properties.Settings.Default.SetClassificationToSummarySetting_CheckBoxIsChecked))
            {
                isUpdate = true;
            }

            if (!RpClassificationReWriteSummaryType.Value.Equals(Properties.Settings.Default.SetClassificationToSummarySetting_ReWriteSummaryType))
            {
                isUpdate = true;
            }
            // The lower-classification strings use static object.Equals, so two nulls count as
            // equal and a null on either side does not throw.
            if (!Equals(RpLowerClassificationForwardSentence.Value, Properties.Settings.Default.SetLowerClassificationToSummarySetting_ForwardSentence))
            {
                isUpdate = true;
            }

            if (!Equals(RpLowerClassificationBackwardSentence.Value, Properties.Settings.Default.SetLowerClassificationToSummarySetting_BackwardSentence))
            {
                isUpdate = true;
            }

            if (!RpLowerClassificationSelectedDigitIndex.Value.Equals(Properties.Settings.Default.SetLowerClassificationToSummarySetting_SelectedDigitIndex))
            {
                isUpdate = true;
            }

            if (!RpLowerClassificationCheckBoxIsChecked.Value.Equals(Properties.Settings.Default.SetLowerClassificationToSummarySetting_CheckBoxIsChecked))
            {
                isUpdate = true;
            }

            if (!RpLowerClassificationReWriteSummaryType.Value.Equals(Properties.Settings.Default.SetLowerClassificationToSummarySetting_ReWriteSummaryType))
            {
                isUpdate = true;
            }
            return isUpdate;
        }

        public override void Save()
        {
            // Values are first assigned to the in-memory settings.
            // Properties.Settings.Default.Save below then persists all of them.
            Properties.Settings.Default.SetClassificationToSummarySetting_ForwardSentence = RpForwardSentence.Value;
            Properties.Settings.Default.SetClassificationToSummarySetting_BackwardSentence = RpBackwardSentence.Value;
            Properties.Settings.Default.SetClassificationToSummarySetting_SelectedDigitIndex = RpSelectedDigitIndex.Value;
            Properties.Settings.Default.SetClassificationToSummarySetting_CheckBoxIsChecked = RpCheckBoxIsChecked.Value;
            Properties.Settings.Default.SetClassificationToSummarySetting_ReWriteSummaryType = RpClassificationReWriteSummaryType.Value;

            Properties.Settings.Default.SetLowerClassificationToSummarySetting_ForwardSentence = RpLowerClassificationForwardSentence.Value;
            Properties.Settings.Default.SetLowerClassificationToSummarySetting_BackwardSentence = RpLowerClassificationBackwardSentence.Value;
            Properties.Settings.Default.SetLowerClassificationToSummarySetting_SelectedDigitIndex = RpLowerClassificationSelectedDigitIndex.Value;
            Properties.Settings.Default.SetLowerClassificationToSummarySetting_CheckBoxIsChecked = RpLowerClassificationCheckBoxIsChecked.Value;
            Properties.Settings.Default.SetLowerClassificationToSummarySetting_ReWriteSummaryType = RpLowerClassificationReWriteSummaryType.Value;

            Properties.Settings.Default.Save();

            // Cleared before the refill, so App.SettingsData ends up with one
            // Name-to-PropertyValue entry per settings property value, including the values just
            // saved.
            App.SettingsData.Clear();
            foreach (System.Configuration.SettingsPropertyValue o in Properties.Settings.Default.PropertyValues)
            {
                App.SettingsData.Add(o.Name, o.PropertyValue);
            }
        }

        private void SetRpPreview()
        {
            // The format string is RpSelectedDigitIndex + 1 zeros, a custom numeric format that
            // pads with leading zeros. Index 2 gives "000", so 1 becomes "001". Texts "(" and ")"
            // then give the preview "(001)". A null text joins as empty.
            int demoNumbering = 1;
            var demoNumberingString = string.Empty;
            StringBuilder sb = new StringBuilder();
            for (var i = 0; i < RpSelectedDigitIndex.Value + 1; i++) sb.Append("0");
            demoNumberingString = demoNumbering.ToString(sb.ToString());
            RpPreview.Value = RpForwardSentence.Value + demoNumberingString + RpBackwardSentence.Value;
        }

        /// <summary>
        /// Same as SetRpPreview, but it reads only the lower-classification properties and writes
        /// RpLowerClassificationPreview.
        /// </summary>
        private void SetRpPreviewLowerClassification()
        {
            int demoNumbering = 1;
            var demoNumberingString = string.Empty;
            StringBuilder sb = new StringBuilder();
            for (var i = 0; i < RpLowerClassificationSelectedDigitIndex.Value + 1; i++) sb.Append("0");
            demoNumberingString = demoNumbering.ToString(sb.ToString());
            RpLowerClassificationPreview.Value = RpLowerClassificationForwardSentence.Value + demoNumberingString + RpLowerClassificationBackwardSentence.Value;
        }

        /// <summary>
        /// The handlers ignore their argument and rebuild from all current property values, so the
        /// order in which the inputs change makes no difference to the preview.
        /// </summary>
        private void OnForwardSentenceChanged(string value)
        {
            SetRpPreview();
        }

        private void OnBackwardSentenceChanged(string value)
        {
            SetRpPreview();
        }

        private void OnSelectedDigitIndexChanged(int value)
        {
            SetRpPreview();
        }

        /// <summary>
        /// Lower-classification counterparts, which update only the lower preview.
        /// </summary>
        private void OnLowerClassificationForwardSentenceChanged(string value)
        {
            SetRpPreviewLowerClassification();
        }

        private void OnLowerClassificationBackwardSentenceChanged(string value)
        {
            SetRpPreviewLowerClassification();
        }

        private void OnLowerClassificationSelectedDigitIndexChanged(int value)
        {
            SetRpPreviewLowerClassification();
        }
    }
}
