// Stand-in for AWSSDK.ElasticLoadBalancingV2's Amazon.ElasticLoadBalancingV2 client and model (the
// package is not served here), in the SDK's 3.x shape (request lists start empty). AWS is not
// reached from this build: every call fails with an AmazonServiceException that names the missing
// service; nothing is answered in its place.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Amazon.ElasticLoadBalancingV2.Model;
using Amazon.Runtime;

namespace Amazon.ElasticLoadBalancingV2
{
    public class AmazonElasticLoadBalancingV2Client : IDisposable
    {
        public AmazonElasticLoadBalancingV2Client(RegionEndpoint region)
        {
            Region = region;
        }

        public RegionEndpoint Region { get; }

        public Task SetRulePrioritiesAsync(SetRulePrioritiesRequest request) => Unavailable<object>("SetRulePriorities");

        public Task<DescribeRulesResponse> DescribeRulesAsync(DescribeRulesRequest request) => Unavailable<DescribeRulesResponse>("DescribeRules");

        public void Dispose()
        {
        }

        private Task<T> Unavailable<T>(string operation)
        {
            return Task.FromException<T>(new AmazonServiceException(
                $"Elastic Load Balancing ({Region?.SystemName}) can't be reached from this build: AWSSDK.ElasticLoadBalancingV2 is not served here and its stand-in sends nothing, so {operation} was not done."));
        }
    }
}

namespace Amazon.ElasticLoadBalancingV2.Model
{
    public class SetRulePrioritiesRequest
    {
        public List<RulePriorityPair> RulePriorities { get; set; } = new List<RulePriorityPair>();
    }

    public class RulePriorityPair
    {
        public int Priority { get; set; }

        public string RuleArn { get; set; }
    }

    public class DescribeRulesRequest
    {
        public List<string> RuleArns { get; set; } = new List<string>();
    }

    public class DescribeRulesResponse
    {
        public List<Rule> Rules { get; set; } = new List<Rule>();
    }

    public class Rule
    {
        public string Priority { get; set; }
    }
}
