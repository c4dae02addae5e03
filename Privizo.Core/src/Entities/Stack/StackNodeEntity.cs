/*
 * A place in the estimate tree: a row and the id of its parent row. Path may be reassigned to
 * make views that show the node re-read it.
 */
using Prism.Mvvm;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;

namespace Privizo.Core.Entities.Stack
{
    public class StackNodeEntity : BindableBase, IStackNode
    {
        private string path = string.Empty;

        public IBaseStack Stack { get; }

        public StackIdElement ParentStackId { get; }

        public string Path
        {
            get => path;
            set { path = value; RaisePropertyChanged(); }
        }

        [Newtonsoft.Json.JsonConstructor]
        public StackNodeEntity(StackIdElement parentStackId, IBaseStack stack)
        {
            ParentStackId = parentStackId;
            Stack = stack;
        }

        public static StackNodeEntity<T> Create<T>(StackIdElement parentStackId, T stack) where T : IBaseStack
            => new StackNodeEntity<T>(parentStackId, stack);
    }

    public class StackNodeEntity<T> : StackNodeEntity where T : IBaseStack
    {
        public new T Stack => (T)base.Stack;

        public StackNodeEntity(StackIdElement parentStackId, T stack) : base(parentStackId, stack)
        {
        }
    }
}
