// Stand-in for the ArcGIS Pro host's edit events (ArcGIS.Desktop.Editing.Events). The host raises
// them; without the host nothing does, so a subscription is only its token.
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
        public static SubscriptionToken Subscribe(Func<EditCompletedEventArgs, Task> action, bool keepSubscriberAlive = false) =>
            new SubscriptionToken();
    }

    public class RowChangedEventArgs
    {
        public RowChangedEventArgs(Row row) => Row = row;

        public Row Row { get; }
    }

    public static class RowChangedEvent
    {
        public static SubscriptionToken Subscribe(Action<RowChangedEventArgs> action, Table table, bool keepSubscriberAlive = false) =>
            new SubscriptionToken();

        /// <summary>
        /// Empty here; in the host, unsubscribing with the token stops the action from being called
        /// for later row changes.
        /// </summary>
        public static void Unsubscribe(SubscriptionToken token)
        {
        }
    }
}
