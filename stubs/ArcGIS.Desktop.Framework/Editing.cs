// Stand-in for the ArcGIS Pro host's edit events (ArcGIS.Desktop.Editing.Events). The host raises
// them; Publish delivers to the subscribers (row changes to those of the changed row's table).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ArcGIS.Core.Data;
using ArcGIS.Core.Events;
using ArcGIS.Desktop.Mapping;

namespace ArcGIS.Desktop.Editing.Events
{
    public enum EditCompletedType
    {
        Unknown,
        Operation,
        Undo,
        Redo,
        Save,
        Discard
    }

    public class EditCompletedEventArgs
    {
        public EditCompletedEventArgs(EditCompletedType completedType, IEnumerable<MapMember> members,
            SelectionSet creates, SelectionSet modifies, SelectionSet deletes)
        {
            CompletedType = completedType;
            Members = members.ToList();
            Creates = creates;
            Modifies = modifies;
            Deletes = deletes;
        }

        public EditCompletedType CompletedType { get; }

        /// <summary>
        /// The layers and tables the edit touched.
        /// </summary>
        public IReadOnlyList<MapMember> Members { get; }

        public SelectionSet Creates { get; }

        public SelectionSet Modifies { get; }

        public SelectionSet Deletes { get; }
    }

    public static class EditCompletedEvent
    {
        private static readonly EventSubscribers<EditCompletedEventArgs> Subscribers = new EventSubscribers<EditCompletedEventArgs>();

        public static SubscriptionToken Subscribe(Func<EditCompletedEventArgs, Task> action, bool keepSubscriberAlive = false) =>
            Subscribers.Subscribe(action);

        public static Task Publish(EditCompletedEventArgs args) => Subscribers.Publish(args);
    }

    public class RowChangedEventArgs
    {
        public RowChangedEventArgs(Row row) => Row = row;

        public Row Row { get; }
    }

    public static class RowChangedEvent
    {
        private static readonly Dictionary<Table, EventSubscribers<RowChangedEventArgs>> Subscribers =
            new Dictionary<Table, EventSubscribers<RowChangedEventArgs>>();

        public static SubscriptionToken Subscribe(Action<RowChangedEventArgs> action, Table table, bool keepSubscriberAlive = false)
        {
            lock (Subscribers)
            {
                if (!Subscribers.TryGetValue(table, out var subscribers))
                {
                    Subscribers[table] = subscribers = new EventSubscribers<RowChangedEventArgs>();
                }

                return subscribers.Subscribe(action);
            }
        }

        public static void Unsubscribe(SubscriptionToken token)
        {
            lock (Subscribers)
            {
                foreach (var subscribers in Subscribers.Values)
                {
                    subscribers.Unsubscribe(token);
                }
            }
        }

        /// <summary>
        /// Delivers a changed row of the table to the table's subscribers.
        /// </summary>
        public static Task Publish(Table table, RowChangedEventArgs args)
        {
            EventSubscribers<RowChangedEventArgs> subscribers;
            lock (Subscribers)
            {
                Subscribers.TryGetValue(table, out subscribers);
            }

            return subscribers?.Publish(args) ?? Task.CompletedTask;
        }
    }
}
