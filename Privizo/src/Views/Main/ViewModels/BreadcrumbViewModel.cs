/*
 * Builds breadcrumb items for a target stack. An optional fixed root item points at the
 * construction's root stack id, followed by one item for each StackEntity that
 * StackManager.GetBreadcrumbs returns, in that order. Each item's select command raises Selected
 * with the item's own stack id, so the owner can navigate. Instances come only from Create or
 * CreateRootless, which fill the items right away.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Privizo.Core.Elements;
using Privizo.Core.Entities;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.Managers;

namespace Privizo.Views.Main.ViewModels
{
    public class BreadcrumbViewModel : BindableBase, IDisposable
    {
        public ObservableCollection<BreadcrumbItemViewModel> Items { get; } = new ObservableCollection<BreadcrumbItemViewModel>();
        public event EventHandler<BreadcrumbSelectedEventArgs> Selected;

        public class BreadcrumbItemViewModel : BindableBase, IDisposable
        {
            public BreadcrumbItemViewModel(NameElement name, StackIdElement stackId)
            {
                // The displayed name stays synchronized with the NameElement; the item's Dispose
                // releases that link.
                RpName = name.ToReactivePropertyAsSynchronized(x => x.Value);
                StackId = stackId;
            }

            /// <summary>
            /// A plain string is wrapped in a new NameElement, so that item follows no existing
            /// entity name.
            /// </summary>
            public BreadcrumbItemViewModel(string name, StackIdElement stackId) : this(new NameElement(name), stackId) { }
            public ReactiveProperty<string> RpName { get; }
            public ReactiveCommand RcSelect { get; } = new ReactiveCommand();
            public StackIdElement StackId { get; }

            protected virtual void Dispose(bool disposing)
            {
                if (disposing)
                {
                    RpName.Dispose();
                }
            }

            public void Dispose()
            {
                Dispose(true);
            }
        }

        public class BreadcrumbSelectedEventArgs : EventArgs
        {
            public BreadcrumbSelectedEventArgs(StackIdElement stackId)
            {
                StackId = stackId;
            }

            public StackIdElement StackId { get; }
        }

        /// <summary>
        /// CreateRootless sets this to false in an object initializer, before CreateItems reads it.
        /// </summary>
        private bool isCreateRoot = true;
        private BreadcrumbViewModel() { }

        /// <summary>
        /// The manager is looked up from the current construction on every access, not cached.
        /// </summary>
        private StackManager StackManager => App.RpConstructionManager.Value.StackManager;
        private void CreateItems(StackIdElement targetStackId)
        {
            Items.Clear();
            if (isCreateRoot)
            {
                Items.Add(new BreadcrumbItemViewModel("積上編集トップ", StackManager.Construction.StackNodes.RootStackId));
            }
            // Breadcrumb entries whose Stack is not a StackEntity are left out.
            foreach (var stack in StackManager.GetBreadcrumbs(targetStackId).Select(x => x.Stack).OfType<StackEntity>())
            {
                Items.Add(new BreadcrumbItemViewModel(stack.Name, stack.StackId));
            }
            foreach (var item in Items)
            {
                // Each lambda captures its own loop item, so every command reports its own stack
                // id; with no subscriber, nothing happens.
                item.RcSelect.Subscribe(() => Selected?.Invoke(this, new BreadcrumbSelectedEventArgs(item.StackId)));
            }
        }

        public static BreadcrumbViewModel Create(StackIdElement targetStackId)
        {
            var result = new BreadcrumbViewModel();
            result.CreateItems(targetStackId);
            return result;
        }

        public static BreadcrumbViewModel CreateRootless(StackIdElement targetStackId)
        {
            var result = new BreadcrumbViewModel() { isCreateRoot = false };
            result.CreateItems(targetStackId);
            return result;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing each item releases its name synchronization.
                foreach (var item in Items)
                {
                    item.Dispose();
                }
            }
        }

        // このコードは、破棄可能なパターンを正しく実装できるように追加されました。
        public void Dispose()
        {
            // このコードを変更しないでください。クリーンアップ コードを上の Dispose(bool disposing) に記述します。
            Dispose(true);
        }
    }
}
