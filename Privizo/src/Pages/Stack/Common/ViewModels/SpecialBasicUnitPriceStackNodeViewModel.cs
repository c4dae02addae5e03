/*
 * Row view model for a special basic unit-price stack. It colours the unit price by whether a
 * price was input and whether the user entered it. It allows registration to the database only
 * when the name, unit and unit price are all filled.
 */
using System;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class SpecialBasicUnitPriceStackNodeViewModel : StackNodeViewModel
    {
        /// <summary>
        /// Casts Stack on every read, so it throws InvalidCastException if the row holds another
        /// stack type.
        /// </summary>
        private SpecialBasicUnitPriceStackEntity SpecialBasicUnitPriceStack => (SpecialBasicUnitPriceStackEntity)Stack;

        public IPDFSource PDFSource { get; private set; }

        #region RpUserInputUnitPrice

        public ReactivePropertySlim<string> RpUserInputUnitPrice { get; }

        #endregion

        #region RpUnitPriceIsReadOnly

        public override ReadOnlyReactivePropertySlim<bool> RpUnitPriceIsReadOnly { get; }

        #endregion

        /// <summary>
        /// The stack's PDF source and input price (kept in step with the model); the unit price's
        /// colour follows the input price and the user-input flag.
        /// </summary>
        public SpecialBasicUnitPriceStackNodeViewModel(IStackNode stackNode, bool isReport = false)
            : base(stackNode, isReport)
        {
            PDFSource = SpecialBasicUnitPriceStack.PDFSource;
            RpStackIconType.Value = StackIconType.SpecialBasicUnitPrice;
            RpUserInputUnitPrice = SpecialBasicUnitPriceStack.InputUnitPrice.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(Disposable);
            RpUnitPriceIsReadOnly = RpIsReadOnly.ToReadOnlyReactivePropertySlim().AddTo(Disposable);
            RpUserInputUnitPrice.Select(_ => true).Merge(RpIsUserInputUnitPrice.Select(_ => true))
                .Subscribe(_ => InputUnitPrice_PropertyChanged()).AddTo(Disposable);
        }

        private void InputUnitPrice_PropertyChanged()
        {
            var isColor = !string.IsNullOrEmpty(SpecialBasicUnitPriceStack.InputUnitPrice.Value);
            var isUserInput = SpecialBasicUnitPriceStack.IsUserInputUnitPrice.Value;

            // Any non-empty input price gives red, whatever the user-input flag says. Otherwise a
            // user-entered price gives green, and neither case gives black.
            var unitPriceColor = (isColor, isUserInput) switch
            {
                (false, false) => System.Windows.Media.Brushes.Black,
                (false, true) => System.Windows.Media.Brushes.Green,
                (_, _) => System.Windows.Media.Brushes.Red,
            };

            SetUnitPriceColor(unitPriceColor);
        }

        #region IStackNodeViewModel

        public override bool IsEnableAddDatabase()
        {
            if (!IsEnabledAddDatabaseCommon())
            {
                return false;
            }

            // The common checks must pass first; then whitespace-only text counts as empty in all
            // three fields.
            return !string.IsNullOrWhiteSpace(RpName.Value) &&
                   !string.IsNullOrWhiteSpace(RpUnit.Value) &&
                   !string.IsNullOrWhiteSpace(RpUnitPrice.Value);
        }

        #endregion
    }
}
