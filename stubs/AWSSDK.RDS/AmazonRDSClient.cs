// Stand-in for AWSSDK.RDS's Amazon.RDS.AmazonRDSClient (the package is not served here). AWS is not
// reached from this build: every call fails with an AmazonServiceException that names the missing
// service; nothing is answered in its place.
using System;
using System.Threading.Tasks;
using Amazon.RDS.Model;
using Amazon.Runtime;

namespace Amazon.RDS
{
    public class AmazonRDSClient : IDisposable
    {
        public AmazonRDSClient(RegionEndpoint region)
        {
            Region = region;
        }

        public RegionEndpoint Region { get; }

        /// <summary>
        /// Gives a plain Task, not the SDK's Task&lt;CreateDBSnapshotResponse&gt;; the three other
        /// untyped calls below differ from the SDK in the same way.
        /// </summary>
        public Task CreateDBSnapshotAsync(CreateDBSnapshotRequest request) => Unavailable<object>("CreateDBSnapshot");

        public Task ModifyDBInstanceAsync(ModifyDBInstanceRequest request) => Unavailable<object>("ModifyDBInstance");

        public Task RestoreDBInstanceFromDBSnapshotAsync(RestoreDBInstanceFromDBSnapshotRequest request) => Unavailable<object>("RestoreDBInstanceFromDBSnapshot");

        public Task DeleteDBInstanceAsync(DeleteDBInstanceRequest request) => Unavailable<object>("DeleteDBInstance");

        public Task DeleteDBSnapshotAsync(DeleteDBSnapshotRequest request) => Unavailable<object>("DeleteDBSnapshot");

        public Task<DescribeDBInstancesResponse> DescribeDBInstancesAsync(DescribeDBInstancesRequest request) => Unavailable<DescribeDBInstancesResponse>("DescribeDBInstances");

        public Task<DescribeDBSnapshotsResponse> DescribeDBSnapshotsAsync(DescribeDBSnapshotsRequest request) => Unavailable<DescribeDBSnapshotsResponse>("DescribeDBSnapshots");

        /// <summary>
        /// Empty here, while the SDK's client releases its HTTP resources on Dispose.
        /// </summary>
        public void Dispose()
        {
        }

        private Task<T> Unavailable<T>(string operation)
        {
            return Task.FromException<T>(new AmazonServiceException(
                $"Amazon RDS ({Region?.SystemName}) can't be reached from this build: AWSSDK.RDS is not served here and its stand-in sends nothing, so {operation} was not done."));
        }
    }
}
