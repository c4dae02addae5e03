/*
 * Puts back the item a special stack was made from ("元に戻す"): the price table it copied is built
 * again from the unit price database, and a basic unit price is read again from the database it
 * came from (the master, the user's own prices or the registered ones). The swap is one undo step.
 */
using System;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Entities.Stack;
using Privizo.Core.Interfaces.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Model.DocumentRegistration;
using Privizo.Types;

namespace Privizo.Common
{
    public sealed class SpecialStackReturnSourceStackCommandSingleton
    {
        static readonly Lazy<SpecialStackReturnSourceStackCommandSingleton> _instance = new Lazy<SpecialStackReturnSourceStackCommandSingleton>(() => new SpecialStackReturnSourceStackCommandSingleton());
        public static SpecialStackReturnSourceStackCommandSingleton Instance => _instance.Value;

        SpecialStackReturnSourceStackCommandSingleton()
        {
        }

        public void Execute(StackIdElement stackId)
        {
            var construction = App.RpConstructionManager.Value.Construction;
            var stackNode = construction.StackNodes.GetStackNode(stackId);
            IStack source = stackNode?.Stack switch
            {
                SpecialBasicUnitPriceStackEntity special => GetBasicUnitPriceSource(special.Source),
                SpecialYardstickStackEntity special => special.Source,
                SpecialMachineOperationStackEntity special => special.Source,
                SpecialConstructionPackageStackEntity special => special.Source,
                _ => null,
            };
            if (source is null)
                return;

            Guid? undoGuid = UndoRedo.StartTransactionMode();
            var displayStackId = construction.RpDisplayStackId.Clone().Value;
            var selectedStackId = construction.RpSelectedStackId.Clone().Value;

            new NodeExchanger(stackNode).Exchange(source);

            UndoRedo.ExitTransactionMode(undoGuid, AddUndoStackReasonType.ReplaceStack, new UndoRedoStackView(construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, displayStackId, selectedStackId, construction.RpDisplayStackId.Value, construction.RpSelectedStackId.Value));
        }

        private static IStack GetBasicUnitPriceSource(BasicUnitPriceStackEntity source)
        {
            if (source is null)
                return null;

            return source.StackType.Value switch
            {
                StackType.OriginalBasicUnitPrice => DocumentRegistrationUtility.CreateOriginalBasicUnitPriceStack(CoreContext.StackManager, source.BasicUnitPriceCode.Value),
                StackType.RegistrationBasicUnitPrice => DocumentRegistrationUtility.CreateRegistrationBasicUnitPriceStack(CoreContext.StackManager, source.BasicUnitPriceCode.Value),
                _ => DocumentRegistrationUtility.CreateSpecialStackReturnSourceBasicUnitPriceStack(source),
            };
        }
    }
}
