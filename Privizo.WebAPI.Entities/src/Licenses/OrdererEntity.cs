/*
 * Holds one orderer with its default stack view type, fix level and display order, and the unit
 * price districts listed under it.
 */
using System.Collections.Generic;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.Licenses;

public class OrdererEntity : CommonColumnEntity
{
	public string OrdererCode { get; set; } = null!;
	public string OrdererName { get; set; } = null!;
	public StackViewType DefaultStackViewType { get; set; }
	public int DefaultStackFixLevel { get; set; }
	public long DisplayOrder { get; set; }
	public IEnumerable<UnitPriceDistrictEntity> UnitPriceDistricts { get; set; } = null!;
}
