/*
 * Forwards a smaller set of properties than CoreContext to one IReportCoreContext set from
 * outside, giving reporting code its own access point.
 */
using Privizo.Core.Entities.Construction;
using Privizo.Core.Managers;

namespace Privizo.Core
{
    public static class ReportCoreContext
    {
        private static IReportCoreContext instance;
        public static ConstructionEntity Construction => instance.Construction;
        public static UnitPriceKindManager UnitPriceKindManager => instance.UnitPriceKindManager;
        public static RoundSettingManager RoundSettingManager => instance.RoundSettingManager;
        public static StackManager StackManager => instance.StackManager;

        public static bool IsPrepared => instance?.IsPrepared ?? false;

        /// <summary>
        /// Replaces any earlier instance. Until it is called, IsPrepared is the only property that
        /// can be read without a null failure.
        /// </summary>
        public static void SetInstance(IReportCoreContext instance)
        {
            ReportCoreContext.instance = instance;
        }
    }
}
