/*
 * A screen of the price-table selection that takes the focus when it becomes the top layer.
 */
namespace Privizo.Function.DaikaHyouSentaku.View
{
    public interface IDaikaNavigationTargetView
    {
        void FocusAny();
    }
}
