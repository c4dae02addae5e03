/*
 * Converts the given item into a special basic unit price (its price tables above become their
 * special forms) as one undo step; the property panel's and the row menu's "特別対応単価に変換".
 */
using System;
using Privizo.Core.Entities.Stack;
using Privizo.Core.UndoRedo;
using Privizo.Model.DocumentRegistration;
using Privizo.Types;

namespace Privizo.Common
{
    public sealed class ConvertSpecialUnitPriceCommandSingleton
    {
        static readonly Lazy<ConvertSpecialUnitPriceCommandSingleton> _instance = new Lazy<ConvertSpecialUnitPriceCommandSingleton>(() => new ConvertSpecialUnitPriceCommandSingleton());
        public static ConvertSpecialUnitPriceCommandSingleton Instance => _instance.Value;

        ConvertSpecialUnitPriceCommandSingleton()
        {
        }

        public void Execute(StackNodeEntity stackNode)
        {
            var construction = App.RpConstructionManager.Value.Construction;
            Guid? undoGuid = UndoRedo.StartTransactionMode();
            var displayStackId = construction.RpDisplayStackId.Clone().Value;
            var selectedStackId = construction.RpSelectedStackId.Clone().Value;

            var replacer = new SpecialBasicUnitPriceReplacer(stackNode.Stack.StackId);

            // Nothing replaced (an estimated unit price, or an item outside a price table chain)
            // leaves no undo step.
            if (replacer.ReplaceRootStackId is null)
            {
                UndoRedo.BreakTransactionMode();
                return;
            }
            UndoRedo.ExitTransactionMode(undoGuid, AddUndoStackReasonType.SpecialStack, new UndoRedoStackView(construction.DocumentViewType.DocumentViewType.Value, DocumentViewType.Stack, displayStackId, selectedStackId, construction.RpDisplayStackId.Value, construction.RpSelectedStackId.Value));
        }
    }
}
