/*
 * Holds one product key's licence data and works out its status from the validity dates.
 */
using System;
using Privizo.Types;

namespace Privizo.WebAPI.Entities.Licenses;

public class LicenseUserEntity : CommonColumnEntity
{
	public string ProductKey { get; set; } = null!;
	public LicenseKind LicenseKind { get; set; }
    public string HashedValue { get; set; } = null!;
    public DateTime ValidStartDate { get; set; }
	public DateTime? ValidEndDate { get; set; }
    public int UseCount { get; set; }

	/// <summary>
	/// Both ends of the range are inclusive, and a null end never expires. A start after now gives
	/// NotYetValid; any other now outside the range gives Expired. DateTime comparison ignores
	/// Kind, so now must use the same time basis as the stored dates.
	/// </summary>
	public LicenseStatus GetLicenseStatus(DateTime now) => ValidStartDate <= now && now <= (ValidEndDate ?? DateTime.MaxValue) ? LicenseStatus.Valid : ValidStartDate > now ? LicenseStatus.NotYetValid : LicenseStatus.Expired;
}
