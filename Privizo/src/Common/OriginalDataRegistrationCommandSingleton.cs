/*
 * Adds the given row's item to the user's own database ("データベースに追加"): a basic unit price
 * to the original basic unit prices, a price table to the original price tables.
 */
using System;
using Privizo.Core.Interfaces.Stack;
using Privizo.Model.OriginalBasicUnitPrice;
using Privizo.Model.OriginalPriceTables;
using Privizo.Pages.Stack.Common.ViewModels;

namespace Privizo.Common
{
    public sealed class OriginalDataRegistrationCommandSingleton
    {
        static readonly Lazy<OriginalDataRegistrationCommandSingleton> _instance = new Lazy<OriginalDataRegistrationCommandSingleton>(() => new OriginalDataRegistrationCommandSingleton());
        public static OriginalDataRegistrationCommandSingleton Instance => _instance.Value;

        OriginalDataRegistrationCommandSingleton()
        {
        }

        public void Execute(StackNodeViewModel stackNode)
        {
            switch (stackNode.Stack)
            {
                case IBasicUnitPriceCore:
                    OriginalBasicUnitPriceDBManager.Regist(new[] { stackNode.Stack });
                    break;
                case IPriceTableStack:
                    OriginalPriceTableDBManager.Regist(new[] { stackNode.Stack });
                    break;
            }
        }
    }
}
