/*
 * Turns one keyword-complement search hit into a row that the suggestion list can bind to. The
 * constructor reads everything from the adapter's item once and copies it into reactive
 * properties, so later changes to the item do not show up here. Only the unit-price color stays
 * live: it is recomputed from RpIsInputUnitPrice whenever that flag changes. The document and
 * period columns depend on the concrete header type of the item, and any other kind shows "-".
 */
#region

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common.Converter;
using Privizo.Core.StackData;
using Privizo.Function.Common.Model;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.KeywordComplement;
using Privizo.Types;

#endregion


namespace Privizo.Function.Popup.KeywordComplement.ViewModel {
    public class KeywordComplementRowViewModel : BindableBase {
        public DisplayCodeDataModel DisplayCodeData { get; private set; }
        
        /// <summary>
        /// The wrapped item; the constructor derives every column below from it.
        /// </summary>
        public IKeywordComplementItem Source { get; }

        public ReactivePropertySlim<KeywordComplementItemKindType> RpKind { get; } =
            new ReactivePropertySlim<KeywordComplementItemKindType>(KeywordComplementItemKindType.DEFAULT);

        public ReactivePropertySlim<string> RpPriceTableTypeText { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpName { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpStandardName { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpUnit { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<decimal?> RpUnitPrice { get; } = new ReactivePropertySlim<decimal?>();
        public ReactivePropertySlim<string> RpDocument { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpStatementYearMonth { get; } = new ReactivePropertySlim<string>();

        public ReactivePropertySlim<string> RpUpdateDate { get; } = new ReactivePropertySlim<string>();
        public ReactivePropertySlim<string> RpRemarks { get; } = new ReactivePropertySlim<string>();

        /// <summary>
        /// Starts black; SetUnitPriceColor overwrites it at the end of the constructor and again on
        /// each change of RpIsInputUnitPrice.
        /// </summary>
        public ReactivePropertySlim<Brush> RpUnitPriceColor { get; } =
            new ReactivePropertySlim<Brush>(Brushes.Black);

        public ReactivePropertySlim<bool> RpIsInputUnitPrice { get; } = new ReactivePropertySlim<bool>();
        public ReactivePropertySlim<bool> RpIsRecentStacked { get; } = new ReactivePropertySlim<bool>();
        

        /// <summary>
        /// Starts false, and the constructor leaves it unset.
        /// </summary>
        public ReactivePropertySlim<bool> RpIsUnusedRegistrationBasicUnitPrice { get; } = new ReactivePropertySlim<bool>();

        public KeywordComplementRowViewModel(KeywordComplementItemAdapter adapter) {
            if (adapter == null) {
                throw new ArgumentNullException(nameof(adapter));
            }

            // A null item is also rejected, reported under the adapter's parameter name, so Source
            // is never null after construction.
            this.Source = adapter.Item ?? throw new ArgumentNullException(nameof(adapter));

            this.RpKind.Value = this.Source.Kind;
            this.RpPriceTableTypeText.Value = this.Source.GetPriceTableTypeText();
            this.DisplayCodeData = new DisplayCodeDataModel() {
                DisplayCode = this.Source.DisplayCode,
                DisplaySubCode = this.Source.DisplaySubCode
            };
            this.RpName.Value = this.Source.Name;
            this.RpStandardName.Value = this.Source.StandardName;
            this.RpUnit.Value = this.Source.Unit;

            // Only kinds for which IsBasicUnitPrice holds show a price; every other kind gets null
            // instead of its stored UnitPrice.
            this.RpUnitPrice.Value = RpKind.Value.IsBasicUnitPrice() ? this.Source.UnitPrice : (decimal?) null;

            this.RpDocument.Value = this.Source switch {
                    PriceTableHeaderEntity priceTableHeaderEntity => priceTableHeaderEntity.Document,
                    BasicUnitPriceHeaderEntity basicUnitPriceHeaderEntity => basicUnitPriceHeaderEntity.Document,
                    _ => "-"
            };
            // A price table header supplies a year-month converted by
            // GetDisplayJapaneseCalendarYear, while a basic-unit-price header fills this column
            // with its SelectionUnitPrice text.
            this.RpStatementYearMonth.Value = this.Source switch {
                    PriceTableHeaderEntity priceTableHeaderEntity => FormatConverter.GetDisplayJapaneseCalendarYear(priceTableHeaderEntity.StatementYearMonth),
                    BasicUnitPriceHeaderEntity basicUnitPriceHeaderEntity => basicUnitPriceHeaderEntity
                                                                             .SelectionUnitPrice,
                    _ => "-"
            };
            // Formats as a four-digit year, a two-digit month and a two-digit day, each followed
            // by its Japanese unit character.
            this.RpUpdateDate.Value = this.Source.UpdateDate.ToString("yyyy年MM月dd日");
            this.RpRemarks.Value = this.Source.Remarks;

            // DateTime.MinValue stands for never stacked, so any later timestamp marks the row as
            // recently stacked.
            this.RpIsRecentStacked.Value = adapter.LatestStackedDateTime > DateTime.MinValue;

            // Because the handler is attached here, setting the flag at any time after
            // construction still updates the brush.
            this.RpIsInputUnitPrice.PropertyChanged += this.RpIsInputUnitPrice_PropertyChanged;

            this.SetUnitPriceColor();
        }

        private void RpIsInputUnitPrice_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            this.SetUnitPriceColor();
        }

        private void SetUnitPriceColor() {
            // True gives red for a user-entered price; false gives black.
            this.RpUnitPriceColor.Value = this.RpIsInputUnitPrice.Value ? Brushes.Red : Brushes.Black;
        }
    }
}
