/*
 * Switches a load balancer in and out of maintenance by moving one listener rule, the 503 rule,
 * between priority 1 and priority 1000. Lower numbers are evaluated first, so at 1 this rule
 * answers ahead of the others. IsMaintenanceMode reads the rule back and compares its priority
 * with the same constant. One client, fixed to ap-northeast-1, serves every call until Dispose.
 */
using Amazon;
using Amazon.ElasticLoadBalancingV2;
using Amazon.ElasticLoadBalancingV2.Model;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Privizo.MasterMaintenance.Pages.UpdateVersion.ViewModels
{
    /// <summary>
    /// ELB操作クラス
    /// </summary>
    public class ELBClient : IDisposable
    {
        private readonly AmazonElasticLoadBalancingV2Client client = new AmazonElasticLoadBalancingV2Client(RegionEndpoint.APNortheast1);
        /// <summary>
        /// Both the mode switch and the mode check use this value, so changing it keeps the two
        /// consistent.
        /// </summary>
        public static readonly int MaxRulePriority = 1;

        /// <summary>
        /// メンテナンスモードに移行する
        /// </summary>
        public Task MoveToMaintenanceMode() => SetRulePriorities(priority: MaxRulePriority);

        /// <summary>
        /// メンテナンスモードから脱け出す
        /// </summary>
        public Task ExitMaintenanceMode() => SetRulePriorities(priority: 1000);

        /// <summary>
        /// ルールの優先度を設定する
        /// </summary>
        private Task SetRulePriorities(int priority)
        {
            var request = new SetRulePrioritiesRequest();
            request.RulePriorities.Add(new RulePriorityPair() { Priority = priority, RuleArn = AwsArns.LoadBalancingRule503 });
            return client.SetRulePrioritiesAsync(request);
        }

        /// <summary>
        /// メンテナンスモードかどうかを取得する
        /// </summary>
        public async Task<bool> IsMaintenanceMode()
        {
            var request = new DescribeRulesRequest();
            request.RuleArns.Add(AwsArns.LoadBalancingRule503);

            var response = await client.DescribeRulesAsync(request);
            var rule = response.Rules.FirstOrDefault();
            // Priority comes back as a string. A missing rule or a non-numeric value, such as
            // "default" on a default rule, takes the throw branch instead of returning false.
            if (rule != null && int.TryParse(rule.Priority, out var priority))
            {
                return priority == MaxRulePriority;
            }
            else
            {
                // 不正な状態なので例外を投げる
                throw new InvalidOperationException("ルールが存在しないか優先度の値がおかしいです。");
            }
        }

        #region IDisposable Support

        public void Dispose()
        {
            client.Dispose();
        }
        #endregion
    }
}
