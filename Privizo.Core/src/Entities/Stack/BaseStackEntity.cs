/*
 * Base of every row of the estimate tree: its id, its kind and its errors and warnings. A row
 * built from another gets a new id.
 */
using Prism.Mvvm;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using System;
using System.Collections.ObjectModel;

namespace Privizo.Core.Entities.Stack
{
    public abstract class BaseStackEntity : BindableBase, IBaseStack
    {
        public StackIdElement StackId { get; set; } = new StackIdElement(Guid.NewGuid());

        public abstract StackTypeElement StackType { get; }

        public ObservableCollection<StatusEntity> Status { get; } = new ObservableCollection<StatusEntity>();

        protected BaseStackEntity()
        {
        }

        protected BaseStackEntity(IBaseStack source)
        {
        }
    }
}
