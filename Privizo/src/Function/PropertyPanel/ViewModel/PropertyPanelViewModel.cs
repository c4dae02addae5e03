/*
 * Decides when the property panel redraws. It listens for changes to the selected stack id and for
 * undo/redo notifications, looks up the selected node's StackType, and passes it to
 * ShowPropertyAction. Between RemoveReferenceRaised and RefreshRaised the selection handler is
 * detached, then reattached after a redraw.
 */
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Privizo.Core.Entities.Stack;
using Privizo.Function.PropertyPanel.Bugakari.ViewModel;
using Privizo.Function.PropertyPanel.Common.ViewModel;
using Privizo.Function.PropertyPanel.Kikai.ViewModel;
using Privizo.Function.PropertyPanel.Kisotanka.ViewModel;
using Privizo.Function.PropertyPanel.Sekopa.ViewModel;
using Privizo.Function.PropertyPanel.SystemKisotanka.ViewModel;
using Privizo.Function.PropertyPanel.Uchiwake.ViewModel;
using Privizo.Function.PropertyPanel.Unknown.ViewModel;
using Privizo.Model.Notifiers.Singletons;
using Privizo.Types;
using System;

namespace Privizo.Function.PropertyPanel.ViewModel
{
    internal class PropertyPanelViewModel : PropertyPanelViewModelBase, IDisposable
    {
        public PropertyPanelViewModel()
        {
            // Subscribes to the RpSelectedStackId of whichever Construction is current at creation
            // time.
            App.RpConstructionManager.Value.Construction.RpSelectedStackId.PropertyChanged += RpSelectStackId_PropertyChanged;

            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised += UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised += UndoRedo_RefreshRaised;
        }

        private void RpSelectStackId_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ShowPropertyView();

        }

        public void ShowPropertyView()
        {
            var construction = App.RpConstructionManager.Value.StackManager.Construction;
            var stackNode = construction.StackNodes.GetStack(construction.RpSelectedStackId.Value);

            // ShowPropertyAction must be assigned before the first call. The view sets it in its
            // constructor, before Loaded fires.
            ShowPropertyAction.Invoke(stackNode.StackType.Value);
        }

        public Action<StackType> ShowPropertyAction { get; set; }

        private void UndoRedo_RemoveReferenceRaised(object? sender, EventArgs e)
        {
            // While detached, selection changes do not trigger a redraw.
            App.RpConstructionManager.Value.Construction.RpSelectedStackId.PropertyChanged -= RpSelectStackId_PropertyChanged;
        }

        private void UndoRedo_RefreshRaised(object? sender, AddUndoStackEventArgs e)
        {
            // The panel is redrawn first, then the selection handler is attached to the
            // Construction that is current after the undo or redo.
            ShowPropertyView();

            App.RpConstructionManager.Value.Construction.RpSelectedStackId.PropertyChanged += RpSelectStackId_PropertyChanged;
        }

        public void Dispose()
        {
            // All three subscriptions are removed, so the singleton notifier stops calling into
            // this instance.
            App.RpConstructionManager.Value.Construction.RpSelectedStackId.PropertyChanged -= RpSelectStackId_PropertyChanged;

            UndoRedoNotifierSingleton.Instance.RemoveReferenceRaised -= UndoRedo_RemoveReferenceRaised;
            UndoRedoNotifierSingleton.Instance.RefreshRaised -= UndoRedo_RefreshRaised;
        }
    }
}
