/*
 * The page of the data-collection upload: choosing files, choosing the unit-price kind, uploading.
 */
namespace Privizo.Function.DataCollect.ViewModels
{
    public enum FileUploadViewMode
    {
        FileSelect,
        UnitPriceKindSelect,
        Uploading,
    }
}
