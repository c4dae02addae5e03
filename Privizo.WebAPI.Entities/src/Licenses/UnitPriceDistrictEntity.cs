/*
 * Names one unit price district with its display order and the unit price years listed under it.
 */
using Privizo.Types;
using System.Collections.Generic;

namespace Privizo.WebAPI.Entities.Licenses;

public class UnitPriceDistrictEntity : CommonColumnEntity
{
	public string UnitPriceDistrictCode { get; set; } = null!;
	public string UnitPriceDistrictName { get; set; } = null!;
	public long DisplayOrder { get; set; }
	public IEnumerable<UnitPriceYearsEntity> UnitPriceYears { get; set; } = null!;
}
