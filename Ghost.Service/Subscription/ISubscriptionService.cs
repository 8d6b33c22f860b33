/*
 * Declares reading subscription info by tenant name and updating it with the same model type.
 */
using Ghost.Core.Types;
using Ghost.Model.Subscription;



namespace Ghost.Service.Subscription
{
    public interface ISubscriptionService
    {
        Result<SubscriptionListModel> GetSubscriptionInfo(string tenantName);
        Result Update(SubscriptionListModel model);
    }
}
