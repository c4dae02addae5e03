/*
 * Resolves an unknown item in the cost breakdown from the [不明] list. It either exchanges the
 * item's node for a stack chosen in the list, or converts the item's own unknown stack into a
 * classification, special yardstick or special basic unit price. Replace wraps the exchange in an
 * undo transaction and records the display and selected stack IDs from before and after the
 * change. After a plain replacement it carries the replaced stack's PDF source over to the new
 * stack and, where the new node allows it, hands that node to the reconfigure-condition command.
 */
using System;

using Privizo.Core;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Elements;
using Privizo.Core.UndoRedo;
using Privizo.Core.Util;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.Popup.UnknownList.View;
using Privizo.Function.Popup.UnknownList.ViewModel;
using Privizo.Model.DocumentRegistration;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Common;
using Privizo.Types;
using Privizo.Model.Location.Utilities;
using Privizo.Core.Interfaces.PDFSource;
using System.Windows.Controls.Primitives;

namespace Privizo.Function.Common.Utility
{
    /// <summary>
    /// [ UnknownListView ] ユーティリティ
    /// </summary>
    public static class UnknownListViewUtility
    {
        /// <summary>
        /// 置き換え機能（[不明] -> 置換 / 分類 / 特殊ヤードスティック / 特殊基本単価）
        /// </summary>
        /// <param name="currentNodeStackId">対象ID</param>
        /// <param name="unknownListViewState">[不明]ポップアップ or [不明]モーダル遷移</param>
        /// <param name="popup">[不明]ポップアップ</param>
        /// <param name="unknownPopupView">[不明]リストView</param>
        /// <param name="process">機能</param>
        public static void Replace(StackIdElement currentNodeStackId, UnknownListViewType unknownListViewState, UnknownListView unknownPopupView = null, ProcessingType process = ProcessingType.None, System.Windows.Controls.Primitives.Popup popup = null)
        {
            //チェック
            if (unknownPopupView == null) throw new Exception();

            // None does nothing and is checked before the undo transaction is opened.
            if (process == ProcessingType.None) return;

            // [Undo] トランザクション開始
            var groupId = UndoRedo.StartTransactionMode();

            //開始時表示ID記録
            var currentDisplayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
            // Both IDs are read before any change so the undo view entry can return to the view
            // the user started from.
            var currentSelectedStackId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;

            var popupVm = unknownPopupView.ViewModelObj;
            var selectStackNodeEntity = CoreContext.Construction.StackNodes.GetStackNode(currentNodeStackId);
            // The exchanger is bound to the node being replaced, and every branch below swaps
            // through it.
            var exchanger = new NodeExchanger(selectStackNodeEntity);

            //ノード交換
            StackIdElement scopeEndStackId = null;

            var isMoveDocumentViewType = true;
            if (process == ProcessingType.Replace)
            {
                // A replacement takes its new stack from the replace source held by the list's
                // view model.
                var workAreaStack = popupVm.RpReplaceSource.Value.GetStack();

                switch (unknownListViewState)
                {
                    case UnknownListViewType.Popup:
                        // In popup mode the popup's Child must also be set, so popup must then be
                        // passed.
                        if (popup.Child == null || workAreaStack == null) { UndoRedo.BreakTransactionMode(); return; }
                        break;
                    case UnknownListViewType.ModalWindow:
                        if (workAreaStack == null) { UndoRedo.BreakTransactionMode(); return; }
                        break;

                    default: throw new NotSupportedException();
                }

                // A basic unit price stack gets its locations computed from the construction
                // before it is put into the tree.
                if (workAreaStack is IBasicUnitPriceStack basicNewStack)
                {
                    basicNewStack.Locations = LocationUtility.GetBasicUnitPriceLocation(CoreContext.Construction, basicNewStack);
                }

                // Returns the ID of the node that now holds the new stack; that ID builds the view
                // model below and decides whether the group is committed.
                scopeEndStackId = exchanger.ExchangeInheritPDFSource(workAreaStack);

                using (var stackNodeViewModel = StackNodeViewModelFactory.Create(CoreContext.Construction.StackNodes.GetStackNode(scopeEndStackId), false))
                {
                    //退避したエンティティからの情報を転記する
                    InheritReconfigureInformationToTargetPDFSource(PDFSourceUtility.GetPDFSourceFromStack(selectStackNodeEntity.Stack), ref workAreaStack);

                    //条件再設定が可能な場合は条件再設定を実行する
                    if (stackNodeViewModel.IsEnabledReconfigureCondition())
                    {
                        // When reconfiguration is possible, the group is closed before the command
                        // runs, so the command's own changes are not part of it.
                        // isMoveDocumentViewType then skips the commit further down.
                        UndoRedo.ExitTransactionMode(groupId,
            Types.AddUndoStackReasonType.ReplaceStack,
            new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Privizo.Types.DocumentViewType.Stack, currentDisplayStackId, currentSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value)
        );
                        ReconfigureConditionCommandSingleton.Instance.Execute(stackNodeViewModel);

                        isMoveDocumentViewType = false;
                    }

                    //ポップアップからの置き換えは最近使用した項目に追加する
                    if (unknownListViewState == UnknownListViewType.Popup)
                    {
                        // Only replacements made from the popup are added to the recent items; the
                        // modal window path is not.
                        App.PrivizoMainWindowViewModel.UnknownRecentStackOrderer.AddRecent(workAreaStack);
                    }
                }
            }
            else
            {
                // Conversions act on the target unknown stack held by the list, which must be set.
                var replaceChangeStack = popupVm.RpTargetUnknownStack.Value;
                if (replaceChangeStack == null) throw new Exception();

                switch (process)
                {
                    case ProcessingType.ToClassification:
                        // Each conversion builds a new stack from the unknown one and swaps it in
                        // the same way; the returned ID marks the new node.
                        scopeEndStackId = exchanger.Exchange(replaceChangeStack.ToClassification());
                        break;

                    case ProcessingType.ToSpecialYardstick:
                        scopeEndStackId = exchanger.Exchange(replaceChangeStack.ToSpecialYardstick());
                        break;

                    case ProcessingType.ToSpecialBasicUnitPrice:
                        scopeEndStackId = exchanger.Exchange(replaceChangeStack.ToSpecialBasicUnitPrice());
                        break;

                    default: throw new NotSupportedException();
                };
            }

            // Commits the group with the before and after view IDs when an exchange produced a
            // node and the reconfigure path has not already closed it.
            if (isMoveDocumentViewType && scopeEndStackId != null)
            {
                UndoRedo.ExitTransactionMode(groupId,
            Types.AddUndoStackReasonType.ReplaceStack,
            new UndoRedoStackView(App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value, Privizo.Types.DocumentViewType.Stack, currentDisplayStackId, currentSelectedStackId, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value, App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value)
                );
                return;
            }

            // Reached when no node ID was produced, or after the reconfigure path has closed the
            // group.
            UndoRedo.BreakTransactionMode();
        }

        #region 変更元情報

        /// <summary>
        /// 交換先のStackに、交換元のPDF元を引き継ぐ
        /// </summary>
        /// <param name="pdfSource"></param>
        private static void InheritReconfigureInformationToTargetPDFSource(IPDFSource pdfSource, ref IStack newStack)
        {
            // Only these six entity types take the PDF source, and any other stack is left
            // unchanged. newStack is never reassigned, so the caller's variable keeps the same
            // object.
            if (newStack is ClassificationStackEntity classificationStackEntity)
            {
                classificationStackEntity.PDFSource = pdfSource;
            }
            else if (newStack is PriceTableStackEntity priceTableStackEntity)
            {
                priceTableStackEntity.PDFSource = pdfSource;
            }
            else if (newStack is BasicUnitPriceStackEntity basicUnitPriceStackEntity)
            {
                basicUnitPriceStackEntity.PDFSource = pdfSource;
            }
            else if (newStack is SystemUnitPriceStackEntity systemUnitPriceStackEntity)
            {
                systemUnitPriceStackEntity.PDFSource = pdfSource;
            }
            else if (newStack is SpecialYardstickStackEntity specialYardstickStackEntity)
            {
                specialYardstickStackEntity.PDFSource = pdfSource;
            }
            else if (newStack is SpecialBasicUnitPriceStackEntity specialBasicUnitPriceStackEntity)
            {
                specialBasicUnitPriceStackEntity.PDFSource = pdfSource;
            }
        }

        #endregion
    }
}
