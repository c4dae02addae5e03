/*
 * Opens the notation code dialog ("表記用コード") for an item; OK writes the code to the item. A
 * package breakdown line with an estimate area passes the code to the area's own row. The keyword
 * popup hands over the text typed so far as the code to start from.
 */
using System;
using System.Linq;
using Privizo.Core;
using Privizo.Core.Elements;
using Privizo.Core.Interfaces.Stack;
using Privizo.Function.PropertyPanel.Common.ViewModel;

namespace Privizo.Common
{
    public sealed class OpenNotationCodeDialogCommandSingleton
    {
        static readonly Lazy<OpenNotationCodeDialogCommandSingleton> _instance = new Lazy<OpenNotationCodeDialogCommandSingleton>(() => new OpenNotationCodeDialogCommandSingleton());
        public static OpenNotationCodeDialogCommandSingleton Instance => _instance.Value;

        OpenNotationCodeDialogCommandSingleton()
        {
        }

        public void Execute(StackIdElement stackId) => Execute((stackId, null));

        public void Execute((StackIdElement StackId, string NotationCode) parameter)
        {
            if (parameter.StackId is null)
                return;

            var stackNodes = CoreContext.Construction.StackNodes;
            var stack = stackNodes.GetStack(parameter.StackId);
            if (stack is IConstructionPackageDetailEstimateAreaUnitPriceStack)
            {
                stack = stackNodes.GetChildStacks(parameter.StackId).FirstOrDefault();
            }
            if (stack is IStack target)
            {
                HyoukiyouCodeViewModel.CreateOpenCommand(target, parameter.NotationCode).Execute();
            }
        }
    }
}
