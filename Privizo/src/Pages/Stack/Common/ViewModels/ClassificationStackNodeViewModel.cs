/*
 * A classification row extends the branch row with a PDF source, a lower-classification flag, an
 * icon type and its own rule for showing the lower icon. The icon is chosen once, at construction,
 * from the flag and the parent's stack type. Any change to the stack's Summary makes StackManager
 * refresh the stack node view models; that handler is removed on disposal.
 */
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.PDFSource;
using Privizo.Core.Interfaces.Stack;
using System.ComponentModel;
using Privizo.Pages.Stack.Common;
using System;
using Privizo.Types;
using Reactive.Bindings;
using Privizo.Views.Main.ViewModels;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public sealed class ClassificationStackNodeViewModel : BranchStackNodeViewModel
    {
        public IPDFSource PDFSource { get; private set; } 
        public ReactivePropertySlim<bool> RpIsLowerClassification { get; set; } = new ReactivePropertySlim<bool>(mode: ReactivePropertyMode.Default);

        public ClassificationStackNodeViewModel(IStackNode stackNode, bool isReport = false) : base(stackNode, isReport)
        {
            // The cast throws if the node's stack is not an IClassificationStack.
            var stack = (IClassificationStack)stackNode.Stack;
            PDFSource = stack.PDFSource;

            // The flag is copied once and not kept in sync, so later changes on the stack do not
            // reach it or the icon.
            RpIsLowerClassification.Value = stack.IsLowerClassification.Value;

            RpStackIconType.Value = GetStackIconType();

            stack.Summary.PropertyChanged += Summary_PropertyChanged;
        }

        /// <summary>
        /// The checks run in order: the lower flag wins, then a parent of type Root gives
        /// Classification0, and anything else gives Classification. For example, an unflagged child
        /// of the root gets Classification0.
        /// </summary>
        private StackIconType GetStackIconType()
        {
            var parentStackNode = Construction.StackNodes.GetStackNode(ParentStackId);
            if (RpIsLowerClassification.Value)
                return StackIconType.LowerClassification;
            else if (parentStackNode.Stack.StackType.Value == StackType.Root)
                return StackIconType.Classification0;
            else
                return StackIconType.Classification;
        }

        protected override bool IsVisibleLowerIcon()
        {
            // 積上下階を開く
            var target = StackManager.Construction.StackNodes.GetStackNode(StackId);
            // For a ClassificationStackEntity, its live IsLowerClassification flag is also
            // checked; otherwise only level and summary decide. For example, level 3 with a
            // StackFixLevel of 2 shows the icon, since 3 >= 2. A whitespace-only summary counts as
            // empty.
            if (target != null && target.Stack is ClassificationStackEntity c)
            {
                // 下階層にするに設定されていたら表示する。
                if (c.IsLowerClassification.Value
                    // もしくは、停止分類階層を超えた下階層が表示できる状態であれば表示する。
                    || RpLevel.Value >= Construction.StackFixLevel.Value
                    // また、もしくは、積数が描かれていたら、下階層のボタンを表示する。
                    || !string.IsNullOrWhiteSpace(RpSummary.Value))
                {
                    return IsEnabledLower();
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (RpLevel.Value >= Construction.StackFixLevel.Value
                    || !string.IsNullOrWhiteSpace(RpSummary.Value))
                {
                    return IsEnabledLower();
                }
                else
                {
                    return false;
                }
            }
        }

        private void Summary_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            StackManager.RefreshStackNodeViewModels();
        }

        #region IDisposable Support
        /// <summary>
        /// Guards against running the cleanup twice, so the base class is disposed only once.
        /// </summary>
        private bool disposedValue = false;

        protected override void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (Stack is IClassificationStack c)
                    {
                        c.Summary.PropertyChanged -= Summary_PropertyChanged;
                    }
                }
                base.Dispose(disposing);

                disposedValue = true;
            }
        }
        #endregion
    }
}
