/*
 * Loads the memo of the selected line into an editable text property for the memo popup. Outside
 * the designer, the constructor runs Initialize, which resolves the target through GetTargetStack
 * and copies the stack's Memo value into RpMemoText once. Later edits to RpMemoText are not
 * written back by anything here. Dispose releases Disposable and clears the popup instance held by
 * DocumentManager.
 */
using NLog;
using Prism.Interactivity.InteractionRequest;
using Reactive.Bindings;
using Privizo.Common;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Function.Popup.Bases.ViewModel;
using Privizo.Types;
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;

namespace Privizo.Function.Popup.Memo.ViewModel
{
    internal class MemoPopupViewModel : PopupViewModelBase, IDisposable
    {
        public StackEntity TargetStack { get; set; }

        public ReactivePropertySlim<string> RpMemoText { get; private set; } = new ReactivePropertySlim<string>();

        public ReactiveCommand RcClose { get; } = new ReactiveCommand();

        public InteractionRequest<Confirmation> PopupCloseRequest { get; } = new InteractionRequest<Confirmation>();

        public CompositeDisposable Disposable { get; } = new CompositeDisposable();


        public MemoPopupViewModel() : base()
        {
            // Initialize runs only at run time, so in the designer TargetStack stays null and
            // RpMemoText keeps its default.
            if (!DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                Initialize();
            }
        }

        public override BaseStackEntity GetTargetStack()
        {
            var targetStackId = Core.CoreContext.Construction.RpSelectedStackId.Value;
            if (targetStackId is null)
            {
                return null;
            }

            BaseStackEntity targetStack = Core.CoreContext.Construction.StackNodes.GetStack(targetStackId);
            // For either of the two area unit price entry types, the stack returned is the first
            // one GetChildStacks gives for its id; First throws InvalidOperationException if that
            // call returns no stacks.
            if ((targetStack is ConstructionPackageDetailEstimateAreaUnitPriceStackEntity) ||
                (targetStack is SpecialConstructionPackageDetailEstimateAreaUnitPriceStackEntity))
            {
                //メモ対象スタックが数量記入欄の場合はその親(入力行)スタックを取得する
                return Core.CoreContext.Construction.StackNodes.GetChildStacks(targetStack.StackId).First();
            }

            return targetStack;
        }

        private void Initialize()
        {
            // The "as" cast leaves TargetStack null when the resolved stack is not a StackEntity,
            // and also when nothing is selected. The null check below then skips loading, so
            // RpMemoText stays null.
            TargetStack = GetTargetStack() as StackEntity;

            if (TargetStack is not null)
            {
                this.RpMemoText.Value = TargetStack.Memo.Value;
            }
        }

        public void Dispose()
        {
            this.Disposable.Dispose();

            // The popup instance is cleared only after the subscriptions are released, and this
            // happens on every Dispose call.
            DocumentManager.ClearPopupInstance();
        }
    }
}
