/*
 * The errors and warnings of the rows of the watched estimate, kept in one list for the error
 * panel: setting the estimate collects them from its rows, and UpdateStatus refreshes one row's.
 */
using Privizo.Core.Entities;
using Privizo.Core.Entities.Construction;
using Privizo.Core.Interfaces.Stack;
using System.Collections.ObjectModel;
using System.Linq;

namespace Privizo.Core.Errors
{
    /// <summary>One error or warning of one row.</summary>
    public class ErrorItem
    {
        public IBaseStack Entity { get; }
        public StatusEntity Status { get; }

        public ErrorItem(IBaseStack entity, StatusEntity status)
        {
            Entity = entity;
            Status = status;
        }
    }

    public class ErrorAggregationSingleton
    {
        public static ErrorAggregationSingleton Instance { get; } = new ErrorAggregationSingleton();

        public ConstructionEntity ConstructionEntity { get; private set; }

        public ObservableCollection<ErrorItem> Status { get; } = new ObservableCollection<ErrorItem>();

        private ErrorAggregationSingleton() { }

        /// <summary>Watches another estimate (none for null) and collects the errors of its rows.</summary>
        public static void SetInstanceConstruction(ConstructionEntity construction)
        {
            Instance.ConstructionEntity = construction;
            Instance.Status.Clear();
            if (construction == null)
            {
                return;
            }
            foreach (var stack in construction.StackNodes.Select(x => x.Stack))
            {
                Instance.UpdateStatus(stack);
            }
        }

        /// <summary>Replaces the listed errors of one row by its current ones.</summary>
        public void UpdateStatus(IBaseStack stack)
        {
            foreach (var item in Status.Where(x => x.Entity.StackId.Value == stack.StackId.Value).ToArray())
            {
                Status.Remove(item);
            }
            foreach (var status in stack.Status)
            {
                Status.Add(new ErrorItem(stack, status));
            }
        }
    }
}
