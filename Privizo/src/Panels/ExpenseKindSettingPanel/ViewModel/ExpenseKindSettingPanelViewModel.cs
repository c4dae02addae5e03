/*
 * Hosts the expense-kind settings core for this panel and keeps it in step with undo and redo. The
 * constructor subscribes to the undo/redo notifier singleton and builds the core from the current
 * construction's Expense. A refresh reloads the core and may switch it to the confirm view, while
 * a remove-reference event disposes the core. Dispose releases the core and detaches both
 * handlers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Prism.Mvvm;
using Privizo.Common;
using Privizo.Core;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Panels.ExpenseKindSettingPanel.Types;

namespace Privizo.Panels.ExpenseKindSettingPanel.ViewModel
{
   internal class ExpenseKindSettingPanelViewModel : BindableBase, IDisposable
   {
      public ExpenseKindSettingPanelViewModel()
      {
         // In the designer the constructor returns before subscribing, so Core stays null.
         if (DesignerProperties.GetIsInDesignMode(new DependencyObject())) { return; }

         UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
         UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;
         Core = new ExpenseKindSettingCoreViewModel(CoreContext.Construction.Expense, ExpenseKindSettingViewPanelType.ExpenseKindSettingPanel);
      }

      public ExpenseKindSettingCoreViewModel Core { get; }

      private void UndoRedo_RemoveReferenceRaised(object sender, EventArgs e)
      {
         this.Core.Dispose();
      }

      /// <summary>
      /// Reloads the core from Expense and rebuilds its root conditions before comparing anything,
      /// so the comparison sees the restored state.
      /// </summary>
      private void UndoRedo_RefreshRaised(object sender, AddUndoStackEventArgs e)
      {
         this.Core.Initialize(CoreContext.Construction.Expense);

         this.Core.RecreateCurrentRootConditions();

         // The Start view has no selected target area to compare, so nothing more is done.
         if (this.Core.RpViewType.Value == ExpenseKindViewType.Start) { return; }

         var beforeExpenseKindType = this.Core.RpSelectedExpenseTargetArea.Value.Entity.ExpenseKind;

         if (beforeExpenseKindType.ConditionState != Privizo.Types.ExpenseKindConditionStateType.Valid) { return; }

         var afterExpenseKindType = this.Core.CreateExpenseKindEntity();

         // The state counts as unchanged only when both the keys and the entity match. Otherwise
         // the previously selected settings are loaded back and the view moves to Confirm.
         if (afterExpenseKindType.EqualsExpenseKindKeys(beforeExpenseKindType) && afterExpenseKindType.EqualsExpenseKindEntity(beforeExpenseKindType)) { return; }

         this.Core.LoadSettings(beforeExpenseKindType);
         this.Core.RpViewType.Value = ExpenseKindViewType.Confirm;

      }

      #region Dispose
      public void Dispose()
      {
         this.Core.Dispose();

         UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
         UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
      }
      #endregion

   }
}
