/*
 * Distinguishes a system license from a data license, each with a Display name.
 */
namespace Privizo.Types
{
    public enum LicenseKind
    {
        [global::System.ComponentModel.DataAnnotations.Display(Name = "システム")]
        System = 0,
        [global::System.ComponentModel.DataAnnotations.Display(Name = "データ")]
        Data = 1,
    }
}
