/*
 * Tree row for a basic unit-price item that colours its unit price and unit by where the values
 * come from. The handlers for the item's input price, unit-conversion flag and unit recompute
 * those colours. Dispose detaches the price and conversion handlers after the base class has
 * released its own resources. The row can be offered for adding to the price database only when it
 * is a registration item with a name, unit and price.
 */
using Privizo.Core.Entities.Stack;
using Privizo.Function.Common.ViewModel;
using Privizo.Types;
using System;
using System.Windows.Media;
using System.ComponentModel;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Interfaces.PDFSource;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public class BasicUnitPriceStackNodeViewModel : StackNodeViewModel
    {
        /// <summary>
        /// The estimate item whose values drive the colours.
        /// </summary>
        private readonly BasicUnitPriceStackEntity stack;

        #region IDisposableインターフェイスの実装

        // 重複する呼び出しを検出するには
        private bool disposedValue = false;

        #endregion

        public IPDFSource PDFSource { get; private set; }

        /// <summary>
        /// 集計コード本体
        /// </summary>
        public ReactivePropertySlim<string> AggregateCategoryCode { get; }

        public ReactivePropertySlim<string> SelectionUnitPrice { get; }

        public ReactivePropertySlim<DateTime> RpUpdateDate { get; }
        public ReactivePropertySlim<string> RpDocument { get; }

        public ReactivePropertySlim<UnitPriceType> RpUnitPriceType { get; }
        public ReactivePropertySlim<string> RpUserInputUnitPrice { get; }
        public override ReadOnlyReactivePropertySlim<bool> RpUnitPriceIsReadOnly { get; }

        public ReactivePropertySlim<string> RpSourceUnit { get; }
        public ReactivePropertySlim<decimal> RpUnitConversionFactor { get; }
        public ReactivePropertySlim<bool> RpHasConvertibleUnits { get; }
        public ReactivePropertySlim<bool> RpIsUnitConverted { get; }

        /// <summary>
        /// The basic unit price's own fields kept in step with the stack, its icon by kind (own,
        /// registered or master), and the colours of its unit price and unit, which follow the
        /// input price, the unit conversion and the unit.
        /// </summary>
        public BasicUnitPriceStackNodeViewModel(IStackNode stackNode, bool isReport = false)
            : base(stackNode, isReport)
        {
            this.stack = (BasicUnitPriceStackEntity)stackNode.Stack;
            this.PDFSource = this.stack.PDFSource;
            this.RpStackIconType.Value = this.stack.StackType.Value == StackType.OriginalBasicUnitPrice ? StackIconType.OriginalBasicUnitPrice
                : this.stack.StackType.Value == StackType.RegistrationBasicUnitPrice ? StackIconType.RegistrationBasicUnitPrice
                : StackIconType.BasicUnitPrice;

            this.AggregateCategoryCode = this.stack.AggregateCategoryCode.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.SelectionUnitPrice = this.stack.SelectionUnitPrice.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpUpdateDate = this.stack.UpdateDate.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpDocument = this.stack.Document.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpUnitPriceType = this.stack.UnitPriceType.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpUserInputUnitPrice = this.stack.InputUnitPrice.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpUnitPriceIsReadOnly = this.RpIsReadOnly.ToReadOnlyReactivePropertySlim().AddTo(this.Disposable);
            this.RpSourceUnit = this.stack.SourceUnit.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpUnitConversionFactor = this.stack.UnitConversionFactor.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpHasConvertibleUnits = this.stack.HasConvertibleUnits.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);
            this.RpIsUnitConverted = this.stack.IsUnitConverted.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);

            this.SetUnitPriceColor();
            this.SetUnitColor();
            this.stack.InputUnitPrice.PropertyChanged += this.InputUnitPrice_PropertyChanged;
            this.stack.IsUnitConverted.PropertyChanged += this.IsUnitConverted_PropertyChanged;
            this.RpUnit.PropertyChanged += this.Unit_PropertyChanged;
        }

        private void InputUnitPrice_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.SetUnitPriceColor();
        }
        private void IsUnitConverted_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.SetUnitPriceColor();
            this.SetUnitColor();
        }
        private void Unit_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.SetUnitColor();
        }
        /// <summary>
        /// A user-input price shows green, then a converted unit shows blue, then no input price
        /// shows black, and anything else shows red. For example, a converted item with no user
        /// input is blue whatever its input price.
        /// </summary>
        private void SetUnitPriceColor()
        {
            this.RpUnitPriceColor.Value =
                this.RpIsUserInputUnitPrice.Value ? Brushes.Green
                : this.stack.IsUnitConverted.Value ? Brushes.Blue
                : string.IsNullOrEmpty(this.stack.InputUnitPrice.Value) ? Brushes.Black
                : Brushes.Red
                ;
        }
        /// <summary>
        /// Blue only when the unit has been converted and now differs from the source unit; a
        /// conversion back to the same unit shows black.
        /// </summary>
        private void SetUnitColor()
        {
            this.RpUnitColor.Value =
                this.stack.IsUnitConverted.Value
                && this.stack.Unit.Value != this.stack.SourceUnit.Value
                ? Brushes.Blue
                : Brushes.Black
                ;
        }

        /// <summary>
        /// Requires the shared base checks, stack type RegistrationBasicUnitPrice and a non-blank
        /// name, unit and price; whitespace-only text counts as blank.
        /// </summary>
        public override bool IsEnableAddDatabase()
        {
            if (!base.IsEnabledAddDatabaseCommon())
                return false;

            return this.stack.StackType.Value == StackType.RegistrationBasicUnitPrice
                 && !string.IsNullOrWhiteSpace(this.RpName.Value)
                 && !string.IsNullOrWhiteSpace(this.RpUnit.Value)
                 && !string.IsNullOrWhiteSpace(this.RpUnitPrice.Value);
        }

        #region IDisposableインターフェイスの実装

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        protected override void Dispose(bool disposing)
        {
            // A flag of its own, separate from the base class's, so a second call skips both the
            // base call and the unsubscription.
            if (!disposedValue)
            {
                // 基底クラスのDisposeを呼び出す
                base.Dispose(disposing);

                if (disposing)
                {
                    this.stack.InputUnitPrice.PropertyChanged -= this.InputUnitPrice_PropertyChanged;
                    this.stack.IsUnitConverted.PropertyChanged -= this.IsUnitConverted_PropertyChanged;
                }

                disposedValue = true;
            }
        }

        #endregion
    }
}
