/*
 * Screen model for an overhead-rate row that adds an editable rate and a processing type to the
 * shared row model. Rate edits go to NodeValueModifier, and model rate changes come back with the
 * edit handler detached. A change of processing type, or a notice from the round-setting notifier,
 * recomputes the rate's read-only state and the standard name shown.
 */
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Model.Notifiers;
using Reactive.Bindings;
using System;
using Privizo.Types;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class SundryExpenseStackNodeViewModel
        : SystemUnitPriceStackNodeViewModel
    {
        /// <summary>
        /// Disposed together with this model, so round-setting notices stop reaching
        /// RoundSettingNotifier_Received.
        /// </summary>
        private RoundSettingNotifier roundSettingNotifier;
        #region Properties

        public ReactivePropertySlim<int>
            RpSundryExpenseNumber
        { get; }

        public ReactivePropertySlim<string>
            RpRate
        { get; }

        public ReactivePropertySlim<bool>
            RpRateIsReadOnly
        { get; }

        public ReactivePropertySlim<SundryExpenseProcessType>
            RpSundryExpenseProcessType
        { get; }

        /// <summary>
        /// 諸経費モデル
        /// </summary>
        private SundryExpenseStackEntity SundryExpenseStack { get; }
        #endregion

        /// <summary>
        /// The number, rate and processing type of the sundry-expense stack: the rate is edited
        /// through NodeValueModifier and follows the model, the type decides the rate's read-only
        /// state and the standard name shown, again on every round-setting notice.
        /// </summary>
        public SundryExpenseStackNodeViewModel(IStackNode stackNode, bool isReport = false)
            : base(stackNode, isReport)
        {
            SundryExpenseStack = (SundryExpenseStackEntity)stackNode.Stack;
            RpSundryExpenseNumber = new ReactivePropertySlim<int>(SundryExpenseStack.SundryExpenseNumber.Value);
            RpRate = new ReactivePropertySlim<string>(SundryExpenseStack.Rate.Value);
            RpRateIsReadOnly = new ReactivePropertySlim<bool>(false);
            RpSundryExpenseProcessType = new ReactivePropertySlim<SundryExpenseProcessType>(SundryExpenseStack.SundryExpenseProcessType.Value);
            RpStackIconType.Value = StackIconType.SystemUnitPrice;

            RpSundryExpenseProcessType.Subscribe(OnSundryExpenseProcessTypeChanged);
            RpRate.PropertyChanged += RpRate_PropertyChanged;
            SundryExpenseStack.Rate.PropertyChanged += ModelRate_PropertyChanged;
            roundSettingNotifier = new RoundSettingNotifier();
            roundSettingNotifier.Received += RoundSettingNotifier_Received;
        }

        /// <summary>
        /// 変更後の諸経費区分
        /// </summary>
        private void OnSundryExpenseProcessTypeChanged(SundryExpenseProcessType type)
        {
            // The round setting decides which processing type applies, and its display name
            // becomes the standard name.
            var processType = Construction.RoundSetting.Other.GetApplySundryExpenseProcessType(type);
            // Read-only depends on the requested type, not the applied one: a Round type locks the
            // rate field.
            RpRateIsReadOnly.Value = type == SundryExpenseProcessType.Round;
            // The standard name is written from code here, so its edit handler is detached to keep
            // this write from reaching the model as a user edit.
            RpStandardName.PropertyChanged -= RpStandardName_PropertyChanged;
            RpStandardName.Value = processType.GetDisplayName();
            RpStandardName.PropertyChanged += RpStandardName_PropertyChanged;
        }

        #region Events<PropertyChanged>

        private void RpRate_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Passes the model's current rate as the old value and the edited text as the new one.
            NodeValueModifier.ModifySundryExpenseRate(SundryExpenseStack.StackId, SundryExpenseStack.Rate.Value, RpRate.Value, IsReport);
        }
        #endregion

        #region Events<ModelPropertyChanged>

        private void ModelRate_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            var element = sender as RateElement ?? throw new ArgumentException();
            RpRate.PropertyChanged -= RpRate_PropertyChanged;
            RpRate.Value = element.Value;
            RpRate.PropertyChanged += RpRate_PropertyChanged;
        }
        #endregion


        private void RoundSettingNotifier_Received(object sender, EventArgs e)
        {
            // A change in the round setting can change the applied type, so the current type is
            // run through the same path again.
            OnSundryExpenseProcessTypeChanged(RpSundryExpenseProcessType.Value);
        }

        #region Dispose

        private bool disposedValue;
        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    //自身が持つエンティティのイベントをデタッチ
                    SundryExpenseStack.Rate.PropertyChanged -= ModelRate_PropertyChanged;
                    roundSettingNotifier.Dispose();
                }

                base.Dispose(disposing);

                disposedValue = true;
            }
        }
        #endregion
    }
}
