/*
 * One expense target area offered by the stack-area popup: the construction's area, or a named
 * placeholder with its id when no construction is open.
 */
using System;
using Privizo.Core.Entities.Expenses;

namespace Privizo.Function.Popup.StackArea.ViewModel
{
    public class ExpenseTargetAreaItem : IDisposable
    {
        public int Id { get; }

        public string Name { get; }

        public ExpenseTargetAreaEntity Entity { get; }

        public ExpenseTargetAreaItem(ExpenseTargetAreaEntity entity) : this(entity.ExpenseTargetAreaId, entity.ExpenseTargetAreaName)
        {
            Entity = entity;
        }

        public ExpenseTargetAreaItem(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public void Dispose()
        {
        }
    }
}
