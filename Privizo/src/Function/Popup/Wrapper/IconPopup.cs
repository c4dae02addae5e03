/*
 * Shows a small conversion popup for one estimate line and, when the user confirms, applies that
 * conversion as one undoable transaction. Open first sorts the node into a process kind. It stores
 * that kind and the target stack id in the instance, then opens a view showing the current and
 * target icon types. Nothing changes while the popup is open: Popup_ClosedEvent reads the stored
 * kind and id and, only if the view's command was clicked, runs either the special-stack
 * replacement or the upper/lower classification toggle. Both actions wrap their edits between
 * StartTransactionMode and ExitTransactionMode, so each is recorded as one step together with the
 * stack view ids.
 */
using System;
using System.Linq;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.ClassificationSummary;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Function.Popup.Icon.Model;
using Privizo.Function.Popup.Icon.View;
using Privizo.Function.Popup.Wrapper.Bases;
using Privizo.Model.DocumentRegistration;
using Privizo.Pages.Stack.Common.ViewModels;
using Privizo.Types;
using static Privizo.Types.DocumentRegistrationTypes;
using PopupBase = System.Windows.Controls.Primitives.Popup;

namespace Privizo.Function.Popup.Wrapper
{
    /// <summary>
    /// Open must run before the close event, because the close handler relies on PopupProcessKind
    /// and TargetStackId as Open left them.
    /// </summary>
    public class IconPopup : BasePopup
    {
        /// <summary>
        /// None means the node gets no popup: Open stops before storing a target or opening the
        /// view.
        /// </summary>
        private enum PopupProcessType
        {
            None,
            ReplaceToSpecialStack,
            ChangeLowerClassification
        }

        #region プロパティ

        /// <summary>
        ///     特殊歩掛へ置き換え
        /// </summary>
        private Action<StackIdElement> ReplaceToSpecialStack { get; }

        /// <summary>
        ///     下位工種欄に変わるときにsummaryを変更する
        /// </summary>
        private Action<StackIdElement> ChangeLowerClassification { get; }

        /// <summary>
        ///     ポップアップ操作対象の見積階層ID
        /// </summary>
        private StackIdElement TargetStackId { get; set; }

        /// <summary>
        ///     PopopProcessの種類
        /// </summary>
        private PopupProcessType PopupProcessKind { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        ///     コントラクタ
        /// </summary>
        /// <param name="popup">親要素Popupコントロール</param>
        public IconPopup(PopupBase popup) : base(popup)
        {
            // Both actions are bound to the static local methods here; the close handler invokes
            // them through these delegates with the stored target id.
            ReplaceToSpecialStack = ReplaceToSpecialStackLocal;
            ChangeLowerClassification = ChangeLowerClassificationLocal;
        }

        #endregion

        #region メソッド

        /// <summary>
        ///     ポップアップを開く
        /// </summary>
        /// <param name="node">見積階層</param>
        public override void Open(StackNodeViewModel node)
        {
            if (node == null)
            {
                return;
            }

            // Clicking an icon while the popup is open acts as a toggle: it closes the popup and
            // ignores the new node, leaving the stored kind and target unchanged.
            if (Popup.IsOpen)
            {
                ClosePopup();
                return;
            }

            // The kind is stored before the None check, so a node that gets no popup still
            // overwrites the previous kind.
            PopupProcessKind = GetPopupProcessType(node);
            if (PopupProcessKind == PopupProcessType.None)
            {
                return;
            }

            // The id is wrapped in a new element now because the action runs later, in the close
            // handler, and must target this node.
            TargetStackId = new StackIdElement(node.StackId.Value);

            // The view is given the pair of icon types to show: the node's current type and the
            // type the action turns it into.
            var view = new IconPopupView
            {
                StackType = GetStackType(node)
            };

            OpenPopup(view);
        }

        /// <summary>
        /// ポップアップを開く
        /// </summary>
        /// <param name="node">工事費内訳書見積階層</param>
        public override void Open(ConstructionPackageDetailStackNodeViewModel node)
        {
            if (node == null)
            {
                return;
            }

            if (Popup.IsOpen)
            {
                ClosePopup();
                return;
            }

            // Same flow as the other overload, but only construction package detail lines backed
            // by an estimate area unit price qualify.
            PopupProcessKind = GetPopupProcessType(node);
            if (PopupProcessKind == PopupProcessType.None)
            {
                return;
            }

            TargetStackId = new StackIdElement(node.StackId.Value);

            var view = new IconPopupView
            {
                StackType = GetStackType(node)
            };

            OpenPopup(view);
        }

        /// <summary>
        ///     ポップアップを閉じる
        /// </summary>
        public override void Close()
        {
            ClosePopup();
        }

        /// <summary>
        ///     ポップアップClosed時実行イベント
        /// </summary>
        /// <param name="sender">イベント発生要素</param>
        /// <param name="e">イベント引数</param>
        protected override void Popup_ClosedEvent(object sender, EventArgs e)
        {
            // The action runs only if the view is an IconPopupView whose command flag is set;
            // closing the popup any other way leaves the estimate unchanged.
            if (View is IconPopupView view && view.ViewModelObj.RpIsCommandClicked.Value)
            {
                switch (PopupProcessKind)
                {
                    case PopupProcessType.ReplaceToSpecialStack:
                        ReplaceToSpecialStack?.Invoke(TargetStackId);
                        break;
                    case PopupProcessType.ChangeLowerClassification:
                        ChangeLowerClassification?.Invoke(TargetStackId);
                        break;
                    default:
                        throw new NotSupportedException();
                }
            }

            // The base handler runs after the action, whether or not one was applied.
            base.Popup_ClosedEvent(sender, e);
        }

        /// <summary>
        /// PopupProcessKindを取得
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private PopupProcessType GetPopupProcessType(StackNodeViewModel node)
        {
            // Every price item type listed, including original and registration variants, can be
            // replaced by its special form; a classification line qualifies only through its
            // parent.
            switch (node.RpStackType.Value)
            {
                case StackType.BasicUnitPrice:
                case StackType.OriginalBasicUnitPrice:
                case StackType.RegistrationBasicUnitPrice:
                case StackType.Yardstick:
                case StackType.OriginalYardstick:
                case StackType.MachineOperation:
                case StackType.OriginalMachineOperation:
                case StackType.ConstructionPackage:
                case StackType.OriginalConstructionPackage:
                    return PopupProcessType.ReplaceToSpecialStack;
                case StackType.Classification:
                    // The toggle is offered only when the parent is a classification that is not
                    // itself lower. Example: root parent gives None; a classification parent with
                    // IsLowerClassification false gives ChangeLowerClassification; a null parent
                    // makes the ?. yield null, and null == false is false, so None.
                    var parent = CoreContext.Construction.StackNodes.GetParentStack(node.StackId);
                    if (!(parent is RootStackEntity) && ((ClassificationStackEntity)parent)?.IsLowerClassification.Value == false)
                    {
                        return PopupProcessType.ChangeLowerClassification;
                    }

                    return PopupProcessType.None;
                default:
                    return PopupProcessType.None;
            }
        }

        /// <summary>
        /// PopupProcessKindを取得
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private PopupProcessType GetPopupProcessType(ConstructionPackageDetailStackNodeViewModel node)
        {
            // A detail line qualifies when its stack is an estimate area unit price entity, its
            // first child is not an UnknownStackEntity and the view model reports an estimate area
            // node. With no children FirstOrDefault gives null, which is not an
            // UnknownStackEntity, so an entity without children still passes the child test.
            var estimateAreaUnitPrice =
                CoreContext.Construction.StackNodes.GetStack(node.StackId) as
                    ConstructionPackageDetailEstimateAreaUnitPriceStackEntity;
            if (estimateAreaUnitPrice != null &&
                !(CoreContext.Construction.StackNodes.GetChildStacks(estimateAreaUnitPrice.StackId).FirstOrDefault() is
                    UnknownStackEntity))
            {
                if (node.RpHasEstimateAreaNode.Value)
                {
                    return PopupProcessType.ReplaceToSpecialStack;
                }
            }

            return PopupProcessType.None;
        }

        /// <summary>
        /// 表示するスタックの歩掛種類を取得
        /// </summary>
        /// <param name="node">見積階層</param>
        /// <returns>取得した歩掛</returns>
        private ConvertStackTypeListItemModel GetStackType(StackNodeViewModel node)
        {
            // Each case pairs the node's current icon with the special icon it converts to; all
            // three unit price variants map to SpecialBasicUnitPrice.
            switch (node.RpStackType.Value)
            {
                case StackType.BasicUnitPrice:
                    return new ConvertStackTypeListItemModel(StackIconType.BasicUnitPrice,
                        StackIconType.SpecialBasicUnitPrice);
                case StackType.OriginalBasicUnitPrice:
                    return new ConvertStackTypeListItemModel(StackIconType.OriginalBasicUnitPrice,
                        StackIconType.SpecialBasicUnitPrice);
                case StackType.RegistrationBasicUnitPrice:
                    return new ConvertStackTypeListItemModel(StackIconType.RegistrationBasicUnitPrice,
                        StackIconType.SpecialBasicUnitPrice);
                case StackType.Yardstick:
                    // Yardstick and machine operation pairs also carry the price table text; if
                    // the node is not the expected view model type, an empty string is passed
                    // instead.
                    var yardstickNode1 = node as YardstickStackNodeViewModel;
                    return new ConvertStackTypeListItemModel(StackIconType.Yardstick, StackIconType.SpecialYardstick,
                        yardstickNode1 != null ? yardstickNode1.RpPriceTableTypeText.Value : string.Empty);
                case StackType.OriginalYardstick:
                    var yardstickNode2 = node as YardstickStackNodeViewModel;
                    return new ConvertStackTypeListItemModel(StackIconType.OriginalYardstick,
                        StackIconType.SpecialYardstick,
                        yardstickNode2 != null ? yardstickNode2.RpPriceTableTypeText.Value : string.Empty);
                case StackType.MachineOperation:
                    var machineOperationNode1 = node as MachineOperationStackNodeViewModel;
                    return new ConvertStackTypeListItemModel(StackIconType.MachineOperation,
                        StackIconType.SpecialMachineOperation,
                        machineOperationNode1 != null ? machineOperationNode1.RpPriceTableTypeText.Value : string.Empty);
                case StackType.OriginalMachineOperation:
                    var machineOperationNode2 = node as MachineOperationStackNodeViewModel;
                    return new ConvertStackTypeListItemModel(StackIconType.OriginalMachineOperation,
                        StackIconType.SpecialMachineOperation,
                        machineOperationNode2 != null ? machineOperationNode2.RpPriceTableTypeText.Value : string.Empty);
                case StackType.ConstructionPackage:
                    return new ConvertStackTypeListItemModel(StackIconType.ConstructionPackage,
                        StackIconType.SpecialConstructionPackage);
                case StackType.OriginalConstructionPackage:
                    return new ConvertStackTypeListItemModel(StackIconType.OriginalConstructionPackage,
                        StackIconType.SpecialConstructionPackage);
                case StackType.Classification:
                    // A classification always converts to the opposite level: a lower one shows
                    // LowerClassification to Classification, otherwise Classification to
                    // LowerClassification.
                    var classificationStackNodeVM = (ClassificationStackNodeViewModel)node;
                    if (classificationStackNodeVM.RpIsLowerClassification.Value)
                    {
                        return new ConvertStackTypeListItemModel(StackIconType.LowerClassification,
                            StackIconType.Classification);
                    }

                    return new ConvertStackTypeListItemModel(StackIconType.Classification,
                        StackIconType.LowerClassification);
                default:
                    // Open calls this only after a non-None kind, and every type that yields one
                    // has a case above, so Open does not reach this branch.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 表示するスタックの歩掛種類を取得
        /// </summary>
        /// <param name="node">工事費内訳書見積階層</param>
        /// <returns>取得した歩掛</returns>
        private ConvertStackTypeListItemModel GetStackType(ConstructionPackageDetailStackNodeViewModel node)
        {
            if (node.RpHasEstimateAreaNode.Value)
            {
                return new ConvertStackTypeListItemModel(StackIconType.ConstructionPackageDetails,
                    StackIconType.SpecialConstructionPackageDetails);
            }

            throw new NotSupportedException();
        }

        /// <summary>
        ///     特殊歩掛に置き換える
        /// </summary>
        /// <param name="targetStackId">対象歩掛のスタックID</param>
        private static void ReplaceToSpecialStackLocal(StackIdElement targetStackId)
        {
            // The returned transaction id is handed back to ExitTransactionMode, so all undo
            // entries added in between form one step.
            var beforeTransactionId = UndoRedo.StartTransactionMode();
            // The display and selected ids are captured before the replacement, so the recorded
            // view pairs them with the ids read again at exit.
            var beforeDisplayStackId = App.RpConstructionManager.Value.Construction.RpDisplayStackId.Clone().Value;
            var beforeSelectedStackId = App.RpConstructionManager.Value.Construction.RpSelectedStackId.Clone().Value;
            // This entry, added before the replacement, has an empty first action and runs
            // CalculateUpper and EvaluateUpperErrors for the target in its second; the entry after
            // the replacement mirrors it, so the recalculation is registered on both sides of the
            // replaced nodes.
            UndoRedo.AddUndo(() =>
                {
                },
                () =>
                {
                    CoreContext.StackManager.CalculateUpper(targetStackId);
                    CoreContext.StackManager.EvaluateUpperErrors(targetStackId, true);
                }, AddUndoStackReasonType.None);

            // Constructing SpecialNodeReplacer performs the replacement; the list of replaced ids
            // is read and discarded.
            _ = new SpecialNodeReplacer(
                targetStackId,
                SpecialStackReplaceReasonType.Operation, null, false).ReplacedStackIds;

            UndoRedo.AddUndo(() =>
                {
                    CoreContext.StackManager.CalculateUpper(targetStackId);
                    CoreContext.StackManager.EvaluateUpperErrors(targetStackId, true);
                },
                () =>
                {
                },
                AddUndoStackReasonType.None);
            UndoRedo.ExitTransactionMode(beforeTransactionId, AddUndoStackReasonType.SpecialStack,
                new UndoRedoStackView(
                    App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                    DocumentViewType.Stack, beforeDisplayStackId, beforeSelectedStackId,
                    App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                    App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
        }

        /// <summary>
        ///     対象階層IDを下位工種欄に変える
        /// </summary>
        /// <param name="targetStackId">対象歩掛のスタックID</param>
        private static void ChangeLowerClassificationLocal(StackIdElement targetStackId)
        {
            // Unlike the replacement, no view ids are captured first; the ids read at exit fill
            // both the before and after positions.
            var transactionId = UndoRedo.StartTransactionMode();

            // The summary rewriting rules come from ten application settings, five for a
            // classification and five for a lower classification, each cast directly to the type
            // the entity takes.
            var settingData = new ClassificationSummaryConditionsEntity(
                (string)App.SettingsData["SetClassificationToSummarySetting_ForwardSentence"],
                (string)App.SettingsData["SetClassificationToSummarySetting_BackwardSentence"],
                (int)App.SettingsData["SetClassificationToSummarySetting_SelectedDigitIndex"],
                (bool)App.SettingsData["SetClassificationToSummarySetting_CheckBoxIsChecked"],
                (ReWriteSummaryType)App.SettingsData["SetClassificationToSummarySetting_ReWriteSummaryType"],
                (string)App.SettingsData["SetLowerClassificationToSummarySetting_ForwardSentence"],
                (string)App.SettingsData["SetLowerClassificationToSummarySetting_BackwardSentence"],
                (int)App.SettingsData["SetLowerClassificationToSummarySetting_SelectedDigitIndex"],
                (bool)App.SettingsData["SetLowerClassificationToSummarySetting_CheckBoxIsChecked"],
                (ReWriteSummaryType)App.SettingsData["SetLowerClassificationToSummarySetting_ReWriteSummaryType"]);

            var node = (ClassificationStackEntity) CoreContext.Construction.StackNodes.GetStack(targetStackId);
            // The level is flipped by passing the negation of the current flag: a line that is not
            // lower becomes lower, and the reverse.
            CoreContext.StackManager.ChangeClassification(node, !node.IsLowerClassification.Value, settingData);

            UndoRedo.ExitTransactionMode(transactionId, AddUndoStackReasonType.LowerClassification,
                new UndoRedoStackView(
                    App.RpConstructionManager.Value.Construction.DocumentViewType.DocumentViewType.Value,
                    DocumentViewType.Stack, App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                    App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value,
                    App.RpConstructionManager.Value.Construction.RpDisplayStackId.Value,
                    App.RpConstructionManager.Value.Construction.RpSelectedStackId.Value));
        }


        #endregion
    }
}
