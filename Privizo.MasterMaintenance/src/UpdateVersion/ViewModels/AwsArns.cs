/*
 * Holds the ARN of the listener rule that answers with a 503 response, the one rule that ELBClient
 * reprioritizes and inspects.
 */
namespace Privizo.MasterMaintenance.Pages.UpdateVersion.ViewModels
{
    class AwsArns
    {
        /// <summary>
        /// トラフィックを503レスポンスに設定するルール
        /// </summary>
        public static readonly string LoadBalancingRule503 = "arn:aws:elasticloadbalancing:ap-northeast-1:ACCOUNT_ID:listener-rule/app/LOAD_BALANCER_NAME/LOAD_BALANCER_ID/LISTENER_ID/RULE_ID";
    }
}
