/*
 * Maps a tree node to the screen model class for its stack type, passing on whether the node
 * belongs to the report tree. Related stack types share one class; for example, BasicUnitPrice,
 * OriginalBasicUnitPrice and RegistrationBasicUnitPrice all produce a
 * BasicUnitPriceStackNodeViewModel, while the Special variants get their own classes. Root nodes
 * are rejected, and detail rows of a construction package are shown with the model of their parent
 * package.
 */
using System;
using Privizo.Core;
using Privizo.Core.Interfaces.Stack;
using Privizo.Types;

namespace Privizo.Pages.Stack.Common.ViewModels
{
    public static class StackNodeViewModelFactory
    {
        public static StackNodeViewModel Create(IStackNode stackNode, bool isReport)
        {
            // The switch reads the stack type's current value once. Any type that has no case
            // reaches the default branch and throws NotImplementedException.
            switch (stackNode.Stack.StackType.Value)
            {
                #region 共通
                case StackType.Root:
                    // The root has no row model, so asking for one fails with
                    // NotSupportedException rather than returning null.
                    throw new NotSupportedException();
                case StackType.Classification:
                    return new ClassificationStackNodeViewModel(stackNode, isReport);
                #endregion

                #region 基礎単価
                case StackType.BasicUnitPrice:
                case StackType.OriginalBasicUnitPrice:
                case StackType.RegistrationBasicUnitPrice:
                    return new BasicUnitPriceStackNodeViewModel(stackNode, isReport);
                case StackType.SpecialBasicUnitPrice:
                    return new SpecialBasicUnitPriceStackNodeViewModel(stackNode, isReport);
                #endregion

                #region 市場価格（物件査定）
                case StackType.Yardstick:
                case StackType.OriginalYardstick:
                    return new YardstickStackNodeViewModel(stackNode, isReport);
                case StackType.SpecialYardstick:
                    return new SpecialYardstickStackNodeViewModel(stackNode, isReport);
                #endregion

                #region 機械
                case StackType.MachineOperation:
                case StackType.OriginalMachineOperation:
                    return new MachineOperationStackNodeViewModel(stackNode, isReport);
                case StackType.SpecialMachineOperation:
                    return new SpecialMachineOperationStackNodeViewModel(stackNode, isReport);
                #endregion

                #region 施工パッケージ
                case StackType.ConstructionPackage:
                case StackType.OriginalConstructionPackage:
                    return new ConstructionPackageStackNodeViewModel(stackNode, isReport);
                case StackType.SpecialConstructionPackage:
                    return new SpecialConstructionPackageStackNodeViewModel(stackNode, isReport);
                // Package details are not given a model of their own. The factory looks up the
                // parent node in the report or main construction, matching isReport, and builds
                // the model for that node instead.
                case StackType.ConstructionPackageDetails:
                case StackType.SpecialConstructionPackageDetails:
                    // This is a recursive call. If the parent is itself a details row it recurses
                    // again, and if the parent is the root it throws NotSupportedException from
                    // that case.
                    return Create(isReport
                        ? ReportCoreContext.Construction.StackNodes.GetStackNode(stackNode.ParentStackId)
                        : CoreContext.Construction.StackNodes.GetStackNode(stackNode.ParentStackId),
                        isReport
                    );
                #endregion

                #region 諸経費
                case StackType.SundryExpense:
                    return new SundryExpenseStackNodeViewModel(stackNode, isReport);
                #endregion

                #region 歩掛
                case StackType.RateDetail:
                    return new RateDetailStackNodeViewModel(stackNode, isReport);
                #endregion

                #region <<!DEVELOP_MODE!>> メモ
                case StackType.Memo:
                    return new MemoStackNodeViewModel(stackNode, isReport);
                #endregion

                #region 調整代価
                case StackType.AdjustmentPrice:
                    return new AdjustmentPriceViewModel(stackNode, isReport);
                #endregion

                #region Unknown
                case StackType.Unknown:
                    return new UnknownStackNodeViewModel(stackNode, isReport);
                #endregion

                default:
                    throw new NotImplementedException();
            }
        }
    }
}
