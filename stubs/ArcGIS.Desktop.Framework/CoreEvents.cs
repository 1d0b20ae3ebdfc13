// Stand-in for the ArcGIS Pro host's project events (ArcGIS.Desktop.Core.Events). The host raises
// them; without the host nothing does, so a subscription is only its token.
using System;
using System.Threading.Tasks;
using ArcGIS.Core.Events;

namespace ArcGIS.Desktop.Core.Events
{
    public class ProjectClosingEventArgs
    {
    }

    public static class ProjectClosingEvent
    {
        public static SubscriptionToken Subscribe(Func<ProjectClosingEventArgs, Task> action, bool keepSubscriberAlive = false) =>
            new SubscriptionToken();
    }
}
