/*
 * Ties one unit price kind, given by district code, year, month and revision, to a report version
 * and its category code and name. Priority is an Int16, so it ranges from -32768 to 32767.
 */
using System;

namespace Privizo.WebAPI.Entities.UnitPriceKinds
{
    public class UnitPriceKindToReportEntity
    {
        public string UnitPriceDistrictCode { get; set; }

        public string UnitPriceYear { get; set; }

        public string UnitPriceMonth { get; set; }

        public Int16 UnitPriceRevision { get; set; }

        public string ReportYear { get; set; }

        public string ReportMonth { get; set; }

        public Int16 ReportRevision { get; set; }

        public string ReportCategoryCode { get; set; }

        public string ReportCategoryName { get; set; }

        public Int16 Priority { get; set; }
    }
}
