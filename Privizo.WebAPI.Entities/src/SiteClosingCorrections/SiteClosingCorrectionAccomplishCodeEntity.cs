/*
 * Names one accomplish code, with a display name and free-text remarks.
 */
namespace Privizo.WebAPI.Entities.SiteClosingCorrections
{
    public class SiteClosingCorrectionAccomplishCodeEntity : CommonColumnEntity
    {
        public string AccomplishCode { get; set; }

        public string AccomplishName { get; set; }

        public string Remarks { get; set; }
    }
}
