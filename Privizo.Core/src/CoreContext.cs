/*
 * Keeps one ICoreContext given from outside and forwards each static property to it, so code
 * anywhere can reach the open construction and its managers.
 */
using Privizo.Core.Entities.Construction;
using Privizo.Core.Managers;

namespace Privizo.Core
{
    public static class CoreContext
    {
        private static ICoreContext instance;
        public static ConstructionEntity Construction => instance.Construction;
        public static UnitPriceKindManager UnitPriceKindManager => instance.UnitPriceKindManager;
        public static RoundSettingManager RoundSettingManager => instance.RoundSettingManager;
        public static StackManager StackManager => instance.StackManager;
        public static CopyManager CopyManager => instance.CopyManager;

        public static BasicUnitPriceAggregateManager BasicUnitPriceAggregateManager =>
            instance.BasicUnitPriceAggregateManager;

        /// <summary>
        /// Only this property works before SetInstance: it returns false then, while the others
        /// would throw on the null instance.
        /// </summary>
        public static bool IsPrepared => instance?.IsPrepared ?? false;

        public static void SetInstance(ICoreContext instance)
        {
            CoreContext.instance = instance;
        }
    }
}
