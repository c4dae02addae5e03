/*
 * The open estimate and its managers, as CoreContext hands them out; ConstructionManager is one.
 */
using Privizo.Core.Entities.Construction;
using Privizo.Core.Managers;

namespace Privizo.Core
{
    public interface ICoreContext
    {
        ConstructionEntity Construction { get; }
        UnitPriceKindManager UnitPriceKindManager { get; }
        RoundSettingManager RoundSettingManager { get; }
        StackManager StackManager { get; }
        CopyManager CopyManager { get; }
        BasicUnitPriceAggregateManager BasicUnitPriceAggregateManager { get; }
        bool IsPrepared { get; }
    }

    /// <summary>
    /// The estimate a report is made from, as ReportCoreContext hands it out; ReportConstructionManager is one.
    /// </summary>
    public interface IReportCoreContext
    {
        ConstructionEntity Construction { get; }
        UnitPriceKindManager UnitPriceKindManager { get; }
        RoundSettingManager RoundSettingManager { get; }
        StackManager StackManager { get; }
        bool IsPrepared { get; }
    }
}
