/*
 * How the unknown-item list is shown: as a popup on the grid or as a modal window. ProcessingType
 * is what the user chose to do with the unknown item.
 */
namespace Privizo.Function.Popup.UnknownList.View
{
    public enum UnknownListViewType
    {
        Popup,
        ModalWindow,
    }

    public enum ProcessingType
    {
        None,
        Replace,
        ToClassification,
        ToSpecialYardstick,
        ToSpecialBasicUnitPrice,
    }
}
