// Stand-in for the ArcGIS Pro SDK's event subscriptions (ArcGIS.Core.Events): the token a
// subscription returns.
namespace ArcGIS.Core.Events
{
    public class SubscriptionToken
    {
    }
}
