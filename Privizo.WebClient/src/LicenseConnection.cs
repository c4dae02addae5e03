/*
 * Calls the license actions. Starting use and activation post the product key and machine key and
 * return a result entity, deactivation posts only the key and returns nothing, and the district
 * lookup is a GET with the key as its query. Post and Get come from the base class, so bodies are
 * MessagePack and any non-200 status throws ApiRequestException.
 */
using Privizo.WebAPI.Entities.Licenses;
using System.Threading.Tasks;

namespace Privizo.WebClient
{
    public class LicenseConnection : ConnectionBase
    {
        public Task<StartUsingLicenseResultEntity> StartUsingLicense(string productKey, string clientMachineKey)
        {
            return Post<StartUsingLicenseResultEntity>(this.WebApi("License/StartUsingLicense"),
                new
                {
                    productKey,
                    clientMachineKey,
                });
        }
        /// <summary>
        /// The key goes into the query through PathBuilder.CombineQuery rather than into a body.
        /// </summary>
        public Task<LicenseDistrictEntity> GetLicenseDistrict(string productKey)
        {
            return Get<LicenseDistrictEntity>(this.WebApi("License/GetLicenseDistrict"),
                new
                {
                    productKey,
                });
        }
        public Task<ActivateLicenseResultEntity> ActivateLicense(string productKey, string clientMachineKey)
        {
            return Post<ActivateLicenseResultEntity>(this.WebApi("License/ActivateLicense"),
                new
                {
                    productKey,
                    clientMachineKey,
                });
        }
        /// <summary>
        /// Uses the body-less Post overload, so success means only that the 200 status check
        /// passed.
        /// </summary>
        public Task DeactivateLicense(string productKey)
        {
            return Post(this.WebApi("License/DeactivateLicense"),
                 new
                 {
                     productKey
                 });
        }
    }
}
