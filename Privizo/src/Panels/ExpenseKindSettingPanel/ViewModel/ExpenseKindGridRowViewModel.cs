/*
 * Presents one expense-kind database record as a read-only grid row. Every property reads straight
 * through to the record, so the row shows the record's current values and raises no change
 * notifications of its own.
 */
using System;
using Prism.Mvvm;
using Privizo.SQLite.DBEntities;

namespace Privizo.Panels.ExpenseKindSettingPanel.ViewModel
{
	/// <summary>費目一覧の行</summary>
	public sealed class ExpenseKindGridRowViewModel : BindableBase
	{
		private readonly ExpenseKindDBEntity value;
		/// <summary>費目分類コード</summary>
		public string ExpenseKindCategoryCode { get => value.ExpenseKindCategoryCode; }
		/// <summary>費目コード</summary>
		public string ExpenseKindCode { get => value.ExpenseKindCode; }
		/// <summary>費目名</summary>
		public string ExpenseKindName { get => value.ExpenseKindName; }
		/// <summary>更新日</summary>
		public DateTime UpdateDate { get => value.UpdateDate; }
		/// <summary>備考</summary>
		public string Comment { get => value.Remarks; }
		/// <summary>表示順</summary>
		public long DisplayOrder { get => value.DisplayOrder; }

		public ExpenseKindGridRowViewModel(ExpenseKindDBEntity value)
		{
			// A null record throws ArgumentException here, so the getters never need null checks.
			this.value = value ?? throw new ArgumentException();
		}
	}
}
