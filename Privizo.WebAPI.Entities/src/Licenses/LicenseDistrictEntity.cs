/*
 * Heads a nested chain: a licence district holds orderers, each orderer holds unit price
 * districts, and each of those holds its unit price years.
 */
using System.Collections.Generic;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.Licenses;

public class LicenseDistrictEntity : CommonColumnEntity
{
	public string LicenseDistrictCode { get; set; } = null!;
	public string LicenseDistrictName { get; set; } = null!;
	public short ProjectKindCode { get; set; }
	public IEnumerable<OrdererEntity> Orderers { get; set; } = null!;
}
