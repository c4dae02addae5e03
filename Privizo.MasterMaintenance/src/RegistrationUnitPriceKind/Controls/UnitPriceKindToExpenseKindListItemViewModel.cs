/*
 * Holds one expense rate entry as a read-only list item for the unit price kind screen: the
 * constructor fixes start year, month, revision, category code and name, and DisplayValue combines
 * them into one display line. Copy and Paste in the view model move these items between lists
 * without changing them.
 */
using System;
using Privizo.Common.Converter;

namespace Privizo.MasterMaintenance.Pages.RegistrationUnitPriceKind.Controls
{
	/// <summary>
	/// [ViewModel] 単価種類（経費率）　コントロールビューモデルクラス
	/// </summary>
	public class UnitPriceKindToExpenseKindListItemViewModel
	{
		/// <summary>経費率適用開始年度</summary>
		public String ExpenseKindYear { get; private set; }

		/// <summary>経費率適用開始月度</summary>
		public String ExpenseKindMonth { get; private set; }

		/// <summary>経費率適用開始回数</summary>
		public Int16 ExpenseKindRevision { get; private set; }

		/// <summary>単価区分計上コード</summary>
		public String ExpenseKindCategoryCode { get; private set; }

		/// <summary>単価区分計上名</summary>
		public String ExpenseKindCategoryName { get; private set; }

		/// <summary>
		/// 表示名
		/// </summary>
		public string DisplayValue
		{
			// Same layout as the basic unit price item: the period text from
			// FormatConverter.GetDisplayYear, then " - ", then code and name joined by a
			// full-width colon.
			get { return String.Format("{0} - {1}", FormatConverter.GetDisplayYear(ExpenseKindYear, ExpenseKindMonth, ExpenseKindRevision), String.Format("{0}：{1}", ExpenseKindCategoryCode, ExpenseKindCategoryName)); }
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		/// <param name="expenseKindYear"></param>
		/// <param name="expenseKindMonth"></param>
		/// <param name="expenseKindRevision"></param>
		/// <param name="expenseKindCategoryCode"></param>
		/// <param name="expenseKindCategoryName"></param>
		public UnitPriceKindToExpenseKindListItemViewModel(string expenseKindYear, string expenseKindMonth, short expenseKindRevision, string expenseKindCategoryCode, string expenseKindCategoryName)
		{
			ExpenseKindYear = expenseKindYear;
			ExpenseKindMonth = expenseKindMonth;
			ExpenseKindRevision = expenseKindRevision;
			ExpenseKindCategoryCode = expenseKindCategoryCode;
			ExpenseKindCategoryName = expenseKindCategoryName;
		}
	}
}
