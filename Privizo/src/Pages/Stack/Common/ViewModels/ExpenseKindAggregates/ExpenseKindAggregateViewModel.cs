/*
 * Builds a newline-separated text of the names of the expense groupings whose selection flag is
 * set, and republishes it in RpDisplayStrings whenever one of those flags changes. Each grouping's
 * IsSelected change is routed to IsSelected_PropertyChanged, which rebuilds the whole text from
 * scratch. The text therefore always reflects every current flag, not only the one that changed.
 * Names are looked up in the report master data or the normal master data, depending on IsReport.
 * Dispose detaches the same handler from every grouping.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Privizo.Core;
using Privizo.Core.Entities.Expenses;
using Privizo.Core.Entities.Master.ExpenseKindAggregates;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Privizo.Pages.Stack.Common.ViewModels.ExpenseKindAggregates
{
    public class ExpenseKindAggregateViewModel : BindableBase, IDisposable
    {
        public ReactiveProperty<string> RpDisplayStrings { get; }

        protected IBaseStack TargetStack { get; set; }

        private IEnumerable<ExpenseKindAggregateEntity> TargetExpenseKindAggregates { get; set; }

        protected virtual StackManager StackManager => !IsReport ? CoreContext.StackManager : ReportCoreContext.StackManager;

        protected bool IsReport { get; set; }

        /// <summary>
        /// Shows the names of the stack's selected expense groupings (none for a stack that has
        /// none) and follows each grouping's flag.
        /// </summary>
        public ExpenseKindAggregateViewModel(IBaseStack stack, bool isReport = false)
        {
            TargetStack = stack;
            IsReport = isReport;
            TargetExpenseKindAggregates = ((stack as IStack)?.ExpenseKindAggregates ?? Enumerable.Empty<ExpenseKindAggregateEntity>()).ToArray();
            RpDisplayStrings = new ReactiveProperty<string>(string.Empty);
            foreach (var expenseKindAggregate in TargetExpenseKindAggregates)
            {
                expenseKindAggregate.IsSelected.PropertyChanged += IsSelected_PropertyChanged;
            }
            CreateExpenseKindAggregateStrings();
        }

        private void IsSelected_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CreateExpenseKindAggregateStrings();
        }

        private void CreateExpenseKindAggregateStrings()
        {
            string displayStrings = string.Empty;
            // The master list is copied to an array once per rebuild, so the lookup below does not
            // re-enumerate the source for each selected grouping.
            var expenseKindAggregates = IsReport ? ReportCoreContext.Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregates.ToArray() : CoreContext.Construction.DynamicMasterData.ExpenseKindAggregateMasterData.ExpenseKindAggregates.ToArray();
            foreach (var expenseKindAggregate in TargetExpenseKindAggregates)
            {
                if (expenseKindAggregate.IsSelected.Value)
                {
                    // A separator is added only after some text exists, so two selected groupings
                    // named A and B yield "A", a newline, then "B", with no leading or trailing
                    // newline.
                    if (!string.IsNullOrEmpty(displayStrings))
                    {
                        displayStrings += Environment.NewLine;
                    }

                    // Groupings are matched to master rows by code value; FirstOrDefault returns
                    // null when no master row has that code.
                    var expenseKindAggregateMaster = expenseKindAggregates.FirstOrDefault(x => x.ExpenseKindAggregateCode.Value == expenseKindAggregate.ExpenseKindAggregateCode.Value);
                    // When the code has no master row, an empty name is appended in its place.
                    displayStrings += expenseKindAggregateMaster == null ? string.Empty : expenseKindAggregateMaster.ExpenseKindAggregateName.Value;
                }
            }

            RpDisplayStrings.Value = displayStrings;
        }

        /// <summary>注意：イベント購読の解消は必ず呼びましょう。</summary>
        public void Dispose()
        {
            foreach (var expenseKindAggregate in TargetExpenseKindAggregates)
            {
                expenseKindAggregate.IsSelected.PropertyChanged -= IsSelected_PropertyChanged;
            }
        }
    }
}
