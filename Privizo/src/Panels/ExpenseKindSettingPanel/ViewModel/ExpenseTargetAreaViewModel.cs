/*
 * Wraps one expense target area entity for display. The linked area's name is resolved once at
 * construction, and the main-area flag is recomputed every time the owning expense raises
 * ExpenseCalculated. The status type stays synchronized with the entity's value and is owned by
 * Disposable. Dispose unhooks the event handler and disposes that subscription.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Entities.Expenses;
using Privizo.Types;

namespace Privizo.Panels.ExpenseKindSettingPanel.ViewModel
{
   public class ExpenseTargetAreaViewModel : BindableBase, IDisposable
   {
      private ExpenseEntity expense;

      public ReactivePropertySlim<bool> RpIsMainArea { get; private set; } = new ReactivePropertySlim<bool>();
      protected CompositeDisposable Disposable { get; } = new CompositeDisposable();

      public ExpenseTargetAreaViewModel(ExpenseTargetAreaEntity entity, ExpenseEntity expense)
      {
         this.Entity = entity;
         this.expense = expense;
         // The handler ties this view model to the expense's lifetime until Dispose detaches it.
         this.expense.ExpenseCalculated += ExpenseCalculated;

         this.UpdateIsMainArea();

         // A null link id or an id with no matching area gives an empty name. The name is not
         // refreshed if the link changes later.
         var expenseTarget = expense.ExpenseTargetAreas.FirstOrDefault(y => y.ExpenseTargetAreaId == entity.LinkExpenseTargetAreaId);
         this.LinkAreaName = expenseTarget == null ? string.Empty : expenseTarget.ExpenseTargetAreaName;

         // Synchronized with the entity's value in both directions, and released through
         // Disposable.
         this.RpExpenseTargetAreaStatusType = entity.ExpenseTargetAreaStatusType.ToReactivePropertySlimAsSynchronized(x => x.Value).AddTo(this.Disposable);

      }
      public ExpenseTargetAreaEntity Entity { get; private set; }
      public int ExpenseTargetAreaId => this.Entity.ExpenseTargetAreaId;
      public string ExpenseTargetAreaName => this.Entity.ExpenseTargetAreaName;
      public string LinkAreaName { get; }
      public ReactivePropertySlim<ExpenseTargetAreaStatusType> RpExpenseTargetAreaStatusType { get; }

      private void ExpenseCalculated(object sender, EventArgs e)
      {
         this.UpdateIsMainArea();
      }

      /// <summary>
      /// The flag is true only with more than one area and when the entity is the expense's
      /// MainArea, so a lone area is never shown as main.
      /// </summary>
      private void UpdateIsMainArea()
      {
         this.RpIsMainArea.Value = this.expense.ExpenseTargetAreas.Count() > 1 && this.Entity == this.expense.MainArea;
      }

      #region Dispose
      public void Dispose()
      {
         this.expense.ExpenseCalculated -= ExpenseCalculated;
         this.Disposable.Dispose();
      }
      #endregion
   }
}
