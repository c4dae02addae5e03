/*
 * Stores a salt string and an iteration count for one product key.
 */
using Privizo.Types;

namespace Privizo.WebAPI.Entities.Licenses;

public class LicenseUserSaltEntity : CommonColumnEntity
{
	public string ProductKey { get; set; } = null!;
    public string Salt { get; set; } = null!;
    public int Iteration { get; set; }
}
