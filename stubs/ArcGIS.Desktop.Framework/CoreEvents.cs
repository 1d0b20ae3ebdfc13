// Stand-in for the ArcGIS Pro host's project events (ArcGIS.Desktop.Core.Events). The host raises
// them; Publish delivers to the subscribers.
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
        private static readonly EventSubscribers<ProjectClosingEventArgs> Subscribers = new EventSubscribers<ProjectClosingEventArgs>();

        public static SubscriptionToken Subscribe(Func<ProjectClosingEventArgs, Task> action, bool keepSubscriberAlive = false) =>
            Subscribers.Subscribe(action);

        public static Task Publish(ProjectClosingEventArgs args) => Subscribers.Publish(args);
    }
}
