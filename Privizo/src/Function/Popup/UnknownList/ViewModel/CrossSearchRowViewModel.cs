/*
 * Wraps one cross-search hit as a grid row for the unknown-item list. The constructor takes the
 * item from a CrossSearchItemAdapter and copies its fields once into reactive properties. Document
 * and statement-month columns are formatted differently depending on whether the source is a price
 * table header or a basic unit price header. The price colour follows RpIsInputUnitPrice through a
 * PropertyChanged handler wired at construction. GetStack turns the held item into a stack for the
 * construction's selected stack id, always with the SpecificStandard priority.
 */
using System;
using System.ComponentModel;
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Common.Converter;
using Privizo.Core;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.StackData;
using Privizo.Function.Common.Model;
using Privizo.Model.DocumentRegistration;
using Privizo.Model.Unknown;
using Privizo.Model;
using Privizo.Types;
using System.Windows.Media;

namespace Privizo.Function.Popup.UnknownList.ViewModel
{
	/// <summary>
	///   クロス検索行ViewModelです。
	/// </summary>
	public class CrossSearchRowViewModel : BindableBase, IUnknownListRowViewModel
	{
		#region プロパティ－ビュー関連

		/// <summary>
		///   表示コード情報ビジネスロジックを取得します。
		/// </summary>
		public DisplayCodeDataModel DisplayCodeData { get; }

		/// <summary>
		///   原本データを取得します。
		/// </summary>
		public ICrossSearchItem Source { get; }

		/// <summary>
		///   区分を取得します。
		/// </summary>
		public ReactivePropertySlim<KeywordComplementItemKindType> RpKind { get; } = new ReactivePropertySlim<KeywordComplementItemKindType>();

		/// <summary>
		///   登録種別テキストを取得します。
		/// </summary>
		public ReactivePropertySlim<string?> RpPriceTableTypeText { get; } = new ReactivePropertySlim<string?>();

		/// <summary>
		///   名称を取得します。
		/// </summary>
		public ReactivePropertySlim<string?> RpName { get; } = new ReactivePropertySlim<string?>();

		/// <summary>
		///   基準名称を取得します。
		/// </summary>
		public ReactivePropertySlim<string?> RpStandardName { get; } = new ReactivePropertySlim<string?>();

		/// <summary>
		///   単位を取得します。
		/// </summary>
		public ReactivePropertySlim<string?> RpUnit { get; } = new ReactivePropertySlim<string?>();

		/// <summary>
		///   単価を取得します。
		/// </summary>
		public ReactivePropertySlim<decimal?> RpUnitPrice { get; } = new ReactivePropertySlim<decimal?>();

		/// <summary>
		///   根拠を取得します。
		/// </summary>
		public ReactivePropertySlim<string?> RpDocument { get; } = new ReactivePropertySlim<string?>();

		/// <summary>
		///   発表年月を取得します。
		/// </summary>
		public ReactivePropertySlim<string?> RpStatementYearMonth { get; } = new ReactivePropertySlim<string?>();

		/// <summary>
		///   更新年月日を取得します。
		/// </summary>
		public ReactivePropertySlim<string?> RpUpdateDate { get; } = new ReactivePropertySlim<string?>();

		/// <summary>
		///   備考を取得します。
		/// </summary>
		public ReactivePropertySlim<string?> RpRemarks { get; } = new ReactivePropertySlim<string?>();

		/// <summary>
		///   直接単価背景色を取得します。
		/// </summary>
		public ReactivePropertySlim<Brush> RpUnitPriceColor { get; } = new ReactivePropertySlim<Brush>(Brushes.Black);

		/// <summary>
		///   直接単価が入力されているかどうかの値  (true:入力あり/false:入力なし) を取得します。
		/// </summary>
		public ReactivePropertySlim<bool> RpIsInputUnitPrice { get; } = new ReactivePropertySlim<bool>();

		/// <summary>
		///   最近使用しているかどうかの値  (true:使用している/false:使用していない) を取得します。
		/// </summary>
		public ReactivePropertySlim<bool> RpIsRecentStacked { get; } = new ReactivePropertySlim<bool>();

		/// <summary>
		///   未使用登録の基礎単価かどうかの値  (true:該当/false:未該当) を取得します。
		/// </summary>
		public ReactivePropertySlim<bool> RpIsUnusedRegistrationBasicUnitPrice { get; } = new ReactivePropertySlim<bool>();
		#endregion

		#region プロパティ－ロジック関連

		/// <summary>
		///   直接単価の優先度区分を取得します。
		/// </summary>
		public PriceTableStandardPriorityType PriorityType { get; } = PriceTableStandardPriorityType.SpecificStandard;
		#endregion

		#region コンストラクタ

		/// <summary>
		///   コンストラクタです。
		/// </summary>
		/// <param name="adapter">クロス検索項目アダプター (代入不可)</param>
		public CrossSearchRowViewModel(CrossSearchItemAdapter adapter)
		{
			// The adapter and its Item are both required; either being null throws
			// ArgumentNullException before any property is filled.
			if (adapter == null)
			{
				throw new ArgumentNullException();
			}

			// Source must be set first because every assignment below reads from it rather than
			// from the adapter.
			Source = adapter.Item ?? throw new ArgumentNullException();

			RpKind                       .Value = Source.Kind;
			RpPriceTableTypeText         .Value = Source.GetPriceTableTypeText();
			DisplayCodeData                     = new DisplayCodeDataModel
			{
				DisplayCode = Source.DisplayCode,
				DisplaySubCode = Source.DisplaySubCode,
			};
			RpName                       .Value = Source.Name;
			RpStandardName               .Value = Source.StandardName;
			RpUnit                       .Value = Source.Unit;
			// Only basic unit price kinds show a price; for every other kind the cell is null,
			// whatever UnitPrice the item holds.
			RpUnitPrice                  .Value = RpKind.Value.IsBasicUnitPrice()
			                                    ? Source.UnitPrice
			                                    : (decimal?)null;
			// The document comes from the concrete header type; an item of any other type shows
			// "-".
			RpDocument                   .Value = Source switch
			                                      {
			                                        PriceTableHeaderEntity it      => it.Document,
			                                        BasicUnitPriceHeaderEntity it2 => it2.Document,
			                                        _                              => "-"
			                                      };
			// A price table header shows its statement month converted by FormatConverter to a
			// Japanese calendar year. A basic unit price header shows SelectionUnitPrice in this
			// column instead. Anything else shows "-".
			RpStatementYearMonth         .Value = Source switch
			                                      {
			                                        PriceTableHeaderEntity        it  => FormatConverter.GetDisplayJapaneseCalendarYear(it.StatementYearMonth),
			                                        BasicUnitPriceHeaderEntity    it2 => it2.SelectionUnitPrice,
			                                        _                                 => "-"
			                                      };
			// Formats the date as a four-digit year, then a zero-padded two-digit month and day,
			// each followed by its Japanese year, month or day marker.
			RpUpdateDate                 .Value = Source.UpdateDate.ToString("yyyy年MM月dd日");
			RpRemarks                    .Value = Source.Remarks;
			// DateTime.MinValue marks an item that was never stacked, so any other timestamp flags
			// the row as recently used.
			RpIsRecentStacked            .Value = adapter.LatestStackedDateTime != DateTime.MinValue;
			// The handler is attached before the first SetUnitPriceColor call, so later changes to
			// RpIsInputUnitPrice recolour the price. The direct call sets the starting colour,
			// which is black because the flag starts false.
			RpIsInputUnitPrice.PropertyChanged += RpIsInputUnitPrice_PropertyChanged;
			SetUnitPriceColor();
		}
		#endregion

		#region パブリックメソッド

		/// <summary>
		///   スタック項目を取得します。
		/// </summary>
		/// <returns>単価表スタック又は基礎単価スタック</returns>
		public IStack GetStack()
		{
			// The selected stack id is read when GetStack is called, not when the row was built,
			// so the stack targets whatever node is selected at pick time.
			return Source.CreateStackByKeywordComplement(CoreContext.StackManager, PriorityType, CoreContext.StackManager.Construction.RpSelectedStackId.Value);
		}
		#endregion

		#region イベント

		/// <summary>
		///   プロパティ変更イベントです。
		/// </summary>
		/// <param name="sender">イベントソース</param>
		/// <param name="e">イベントオブジェクト</param>
		private void RpIsInputUnitPrice_PropertyChanged(object? sender, PropertyChangedEventArgs e)
		{
			// Recomputes the colour on every property change of RpIsInputUnitPrice.
			SetUnitPriceColor();
		}

		/// <summary>
		///   単価色をセットします。
		/// </summary>
		private void SetUnitPriceColor()
		{
			// Red when a direct unit price is input, black otherwise; this is the only place the
			// colour is set after construction.
			RpUnitPriceColor.Value = RpIsInputUnitPrice.Value
			                         ? Brushes.Red
			                         : Brushes.Black;
		}
		#endregion
	}
}
