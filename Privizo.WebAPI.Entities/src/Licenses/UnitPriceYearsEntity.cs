/*
 * Identifies one year, month and revision of unit price data for a district, repeating the
 * district code so that a row stands alone.
 */
using Privizo.Types;

namespace Privizo.WebAPI.Entities.Licenses;

public class UnitPriceYearsEntity : CommonColumnEntity
{
	public string UnitPriceDistrictCode { get; set; } = null!;
	public string UnitPriceYear { get; set; } = null!;
	public string UnitPriceMonth { get; set; } = null!;
	public short UnitPriceRevision { get; set; }
	public short IsDownloadTarget { get; set; }
	public bool IsOldData { get; set; }
}
