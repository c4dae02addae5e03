// Stand-in for AWSSDK.RDS's Amazon.RDS.Model (the package is not served here): the requests,
// responses, data and exceptions that the version switch uses, in the SDK's 3.x shape (lists start
// empty).
using System;
using System.Collections.Generic;

namespace Amazon.RDS.Model
{
    public class CreateDBSnapshotRequest
    {
        public string DBInstanceIdentifier { get; set; }

        public string DBSnapshotIdentifier { get; set; }
    }

    public class ModifyDBInstanceRequest
    {
        public string DBInstanceIdentifier { get; set; }

        public string NewDBInstanceIdentifier { get; set; }

        /// <summary>
        /// A plain bool here, whereas the SDK's 3.x requests keep such values nullable behind IsSet
        /// methods and send only the ones that were set; in this stub false and unset can't be told
        /// apart, and the same holds for the other bool and int fields.
        /// </summary>
        public bool DeletionProtection { get; set; }

        public bool ApplyImmediately { get; set; }

        public int BackupRetentionPeriod { get; set; }
    }

    public class RestoreDBInstanceFromDBSnapshotRequest
    {
        public string DBSnapshotIdentifier { get; set; }

        public string DBInstanceIdentifier { get; set; }

        public bool DeletionProtection { get; set; }

        public List<string> VpcSecurityGroupIds { get; set; } = new List<string>();

        public string DBInstanceClass { get; set; }

        public string DBParameterGroupName { get; set; }
    }

    public class DeleteDBInstanceRequest
    {
        public string DBInstanceIdentifier { get; set; }

        public bool SkipFinalSnapshot { get; set; }
    }

    public class DeleteDBSnapshotRequest
    {
        public string DBSnapshotIdentifier { get; set; }
    }

    public class DescribeDBInstancesRequest
    {
        public string DBInstanceIdentifier { get; set; }
    }

    public class DescribeDBSnapshotsRequest
    {
        public string SnapshotType { get; set; }

        public string DBSnapshotIdentifier { get; set; }
    }

    public class DescribeDBInstancesResponse
    {
        public List<DBInstance> DBInstances { get; set; } = new List<DBInstance>();
    }

    public class DescribeDBSnapshotsResponse
    {
        public List<DBSnapshot> DBSnapshots { get; set; } = new List<DBSnapshot>();
    }

    public class DBInstance
    {
        public string DBInstanceStatus { get; set; }

        public string DBInstanceClass { get; set; }

        public List<VpcSecurityGroupMembership> VpcSecurityGroups { get; set; } = new List<VpcSecurityGroupMembership>();

        public List<DBParameterGroupStatus> DBParameterGroups { get; set; } = new List<DBParameterGroupStatus>();
    }

    public class VpcSecurityGroupMembership
    {
        public string VpcSecurityGroupId { get; set; }
    }

    public class DBParameterGroupStatus
    {
        public string DBParameterGroupName { get; set; }
    }

    public class DBSnapshot
    {
        public string Status { get; set; }
    }

    public class DBInstanceNotFoundException : Amazon.Runtime.AmazonServiceException
    {
        public DBInstanceNotFoundException(string message)
            : base(message)
        {
        }
    }

    public class DBSnapshotNotFoundException : Amazon.Runtime.AmazonServiceException
    {
        public DBSnapshotNotFoundException(string message)
            : base(message)
        {
        }
    }
}
