/*
 * The tabs of the material selection, in tab order: recommended, registered and own basic unit
 * prices.
 */
namespace Privizo.Function.DaikaHyouSentaku.ViewModel
{
    public enum TabPageType
    {
        Recommendation = 0,
        Registration = 1,
        Original = 2,
    }
}
