/*
 * Wraps a stack and reads its code, display code and keyword kind once, when it is built. It
 * handles five stack kinds, the three that PriceTableRecentStackOrderer accepts plus basic and
 * system unit prices.
 */
using System;
using Privizo.Core.Interfaces.Stack;
using Privizo.Model.DocumentRegistration;
using Privizo.Types;

namespace Privizo.Model.RecentStackOrders
{
    public class RecentItemTemporary
    {
        public IStack Item { get; }
        public string Code { get; }
        public string DisplayCode { get; }
        public KeywordComplementItemKindType Kind { get; }

        public RecentItemTemporary(IStack stack)
        {
            // A null stack throws here, before the switch runs.
            this.Item = stack ?? throw new ArgumentNullException();

            (Code, DisplayCode, Kind) = Item switch
            {
                IYardstickStack yardStick =>
                    (yardStick.YardstickCode.Value, yardStick.DisplayCode.Value, yardStick.GetKeywordComplementItemKind()),
                IMachineOperationStack machineOperation =>
                    (machineOperation.MachineOperationCode.Value, machineOperation.DisplayCode.Value, machineOperation.GetKeywordComplementItemKind()),
                IConstructionPackageStack constructionPackage =>
                    (constructionPackage.ConstructionPackageCode.Value, constructionPackage.DisplayCode.Value, constructionPackage.GetKeywordComplementItemKind()),
                IBasicUnitPriceStack basicUnitPrice =>
                    (basicUnitPrice.BasicUnitPriceCode.Value, basicUnitPrice.DisplayCode.Value, basicUnitPrice.GetKeywordComplementItemKind()),
                ISystemUnitPriceStack systemUnitPrice =>
                    (systemUnitPrice.BasicUnitPriceCode.Value, systemUnitPrice.DisplayCode.Value, systemUnitPrice.GetKeywordComplementItemKind()),
                _ => throw new NotSupportedException()
            };
        }
    }
}
