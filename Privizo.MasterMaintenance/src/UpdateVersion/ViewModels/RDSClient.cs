/*
 * Wraps the AWS RDS client in single operations used to copy a database: snapshot creation and
 * deletion, instance rename, restore, reconfiguration and deletion. Each changing method sends its
 * request and then blocks on WaitDBStatus or WaitSnapshotStatus. These poll every five seconds
 * until the resource reaches a target status, where "notfound" means it no longer exists, and the
 * caller throws InvalidOperationException when polling gives up. GetInstance and GetSnapshot turn
 * not-found errors into null, which the wait loops use to detect deletion. One AmazonRDSClient
 * serves every call and is released by Dispose.
 */
using Amazon;
using Amazon.RDS;
using Amazon.RDS.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Privizo.MasterMaintenance.Pages.UpdateVersion.ViewModels
{
     public class RDSClient : IDisposable
    {
        /// <summary>
        /// Fixed to the ap-northeast-1 region, so every identifier passed in is looked up there.
        /// </summary>
        readonly AmazonRDSClient client = new AmazonRDSClient(RegionEndpoint.APNortheast1);

        /// <summary>
        /// スナップショットを作成する。
        /// </summary>
        public async Task CreateSnapshot(string dbInstanceIdentifier, string dbSnapshotIdentifier)
        {
            var req = new CreateDBSnapshotRequest
            {
                DBInstanceIdentifier = dbInstanceIdentifier,
                DBSnapshotIdentifier = dbSnapshotIdentifier
            };
            await client.CreateDBSnapshotAsync(req);
            // The API call only starts the snapshot; waiting for "available" means a caller can
            // restore from it as soon as this returns.
            if (!await WaitSnapshotStatus(dbSnapshotIdentifier, "available")) throw new InvalidOperationException("スナップショット" + dbSnapshotIdentifier + "の状態を確認できませんでした。");
        }

        /// <summary>
        /// DBインスタンスをリネームして削除保護を解除する。
        /// </summary>
        public async Task RenameAndProtectionOffDBInstance(string srcId, string destId)
        {
            var req = new ModifyDBInstanceRequest
            {
                DBInstanceIdentifier = srcId,
                NewDBInstanceIdentifier = destId,
                DeletionProtection = false,
                ApplyImmediately = true
            };
            await client.ModifyDBInstanceAsync(req);
            // After the rename the source identifier stops resolving, so waiting for "notfound" on
            // srcId is how completion is detected; the instance under destId is not checked here.
            if (!await WaitDBStatus(srcId, "notfound")) throw new InvalidOperationException("DBインスタンス" + srcId + "の状態を確認できませんでした。");
        }

        /// <summary>
        /// DBインスタンスの自動バックアップを無効にする。
        /// </summary>
        public async Task ChangeDBInstanceBeforeUsing(string srcId, string destId)
        {
            var req = new ModifyDBInstanceRequest
            {
                DBInstanceIdentifier = destId,
                BackupRetentionPeriod = 0,
                ApplyImmediately = true
            };
            await client.ModifyDBInstanceAsync(req);
            // Returns only once destId reports "available" after the backup change.
            if (!await WaitDBStatus(destId, "available")) throw new InvalidOperationException("DBインスタンス" + destId + "の状態を確認できませんでした。");
        }

        /// <summary>
        /// 削除保護を有効にしてスナップショットから復元する。
        /// </summary>
        public async Task RestoreDBInstance(string snapshotId, string destOldDBId, string destId)
        {
            var req = new RestoreDBInstanceFromDBSnapshotRequest
            {
                DBSnapshotIdentifier = snapshotId,
                DBInstanceIdentifier = destId,
                DeletionProtection = true
            };

            // Network, size and parameter settings are copied from the instance under destOldDBId,
            // so it must still exist: call this after RenameAndProtectionOffDBInstance and before
            // DeleteDBInstance removes it.
            var oldSrv = await GetInstance(destOldDBId);

            req.VpcSecurityGroupIds.AddRange(oldSrv.VpcSecurityGroups.Select(x => x.VpcSecurityGroupId));
            req.DBInstanceClass = oldSrv.DBInstanceClass;
            // Only the first parameter group of the old instance is carried over.
            req.DBParameterGroupName = oldSrv.DBParameterGroups.First().DBParameterGroupName;

            await client.RestoreDBInstanceFromDBSnapshotAsync(req);
            if (!await WaitDBStatus(destId, "available")) throw new InvalidOperationException("DBインスタンス" + destId + "の状態を確認できませんでした。");
        }

        /// <summary>
        /// スナップショットを作成せずにDBインスタンスを削除する。
        /// </summary>
        public async Task DeleteDBInstance(string dbId)
        {
            var req = new DeleteDBInstanceRequest
            {
                DBInstanceIdentifier = dbId,
                SkipFinalSnapshot = true
            };
            // SkipFinalSnapshot removes the instance without leaving a backup behind.
            await client.DeleteDBInstanceAsync(req);
            if (!await WaitDBStatus(dbId, "notfound")) throw new InvalidOperationException("DBインスタンス" + dbId + "の状態を確認できませんでした。");
        }

        /// <summary>
        /// スナップショットを削除する。
        /// </summary>
        public async Task DeleteSnapshot(string snapshotId)
        {
            var req = new DeleteDBSnapshotRequest
            {
                DBSnapshotIdentifier = snapshotId
            };
            await client.DeleteDBSnapshotAsync(req);
            if (!await WaitSnapshotStatus(snapshotId, "notfound")) throw new InvalidOperationException("スナップショット" + snapshotId + "の状態を確認できませんでした。");
        }

        /// <summary>
        /// DBの状態を待つ。
        /// </summary>
        public Task<bool> WaitDBStatus(string dbId, string status)
        {
            // Runs the blocking poll on a pool thread. waitCount counts only polls that threw,
            // whether from the API or from the missing-instance case below. Five such failures end
            // the loop with false, while a poll that simply sees another status loops again.
            return Task.Run(() =>
            {
                var waitCount = 0;
                while (waitCount < 5)
                {
                    try
                    {
                        // Sleeps before every poll, so even an immediate match takes at least five
                        // seconds.
                        Task.Delay(5000).Wait();
                        var dbInstance = GetInstance(dbId).Result;
                        if (dbInstance == null)
                        {
                            if (status == "notfound") return true;
                            // A missing instance when another status is expected is thrown so the
                            // catch below counts it as a failed attempt.
                            throw new DBInstanceNotFoundException("DBインスタンス" + dbId + "は存在しません。");
                        }
                        else if (dbInstance.DBInstanceStatus == status) return true;
                    }
                    catch (Exception) { ++waitCount; }
                }
                return false;
            });
        }

        /// <summary>
        /// スナップショットの状態を待つ。
        /// </summary>
        Task<bool> WaitSnapshotStatus(string snapshotId, string status)
        {
            // Same loop as WaitDBStatus, matched against the snapshot's Status field.
            return Task.Run(() =>
            {
                var waitCount = 0;
                while (waitCount < 5)
                {
                    try
                    {
                        Task.Delay(5000).Wait();
                        var dbInstance = GetSnapshot(snapshotId).Result;
                        if (dbInstance == null)
                        {
                            if (status == "notfound") return true;
                            throw new DBInstanceNotFoundException("スナップショット" + snapshotId + "は存在しません。");
                        }
                        if (dbInstance.Status == status) return true;
                    }
                    catch (Exception) { ++waitCount; }
                }
                return false;
            });
        }

        /// <summary>
        /// DBインスタンスを取得する。
        /// </summary>
        public async Task<DBInstance> GetInstance(string dbId)
        {
            var req = new DescribeDBInstancesRequest
            {
                DBInstanceIdentifier = dbId
            };

            // Only a not-found error maps to null; any other service error propagates to the
            // caller.
            try
            {
                var res = await client.DescribeDBInstancesAsync(req);
                return res.DBInstances.First();
            }
            catch (DBInstanceNotFoundException) { }
            return null;
        }

        /// <summary>
        /// スナップショットを取得する。
        /// </summary>
        public async Task<DBSnapshot> GetSnapshot(string snapshotId)
        {
            // Only manual snapshots are searched, which is the kind CreateSnapshot makes.
            var req = new DescribeDBSnapshotsRequest
            {
                SnapshotType = "manual",
                DBSnapshotIdentifier = snapshotId
            };

            try
            {
                var res = await client.DescribeDBSnapshotsAsync(req);
                return res.DBSnapshots.First();
            }
            catch (DBSnapshotNotFoundException) { }
            return null;
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
