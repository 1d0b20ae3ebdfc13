// Stand-in for the ArcGIS Pro host's map events (ArcGIS.Desktop.Mapping.Events). The host raises
// them; Publish delivers to the subscribers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ArcGIS.Core.Events;

namespace ArcGIS.Desktop.Mapping.Events
{
    public class LayerEventsArgs
    {
        public LayerEventsArgs(IEnumerable<Layer> layers) => Layers = layers;

        public IEnumerable<Layer> Layers { get; }
    }

    public class StandaloneTableEventArgs
    {
        public StandaloneTableEventArgs(IEnumerable<StandaloneTable> tables) => Tables = tables;

        public IEnumerable<StandaloneTable> Tables { get; }
    }

    public class MapViewEventArgs
    {
        public MapViewEventArgs(MapView mapView) => MapView = mapView;

        public MapView MapView { get; }
    }

    public class MapSelectionChangedEventArgs
    {
        public MapSelectionChangedEventArgs(SelectionSet selection) => Selection = selection;

        public SelectionSet Selection { get; }
    }

    public static class LayersRemovedEvent
    {
        private static readonly EventSubscribers<LayerEventsArgs> Subscribers = new EventSubscribers<LayerEventsArgs>();

        public static SubscriptionToken Subscribe(Action<LayerEventsArgs> action, bool keepSubscriberAlive = false) =>
            Subscribers.Subscribe(action);

        public static Task Publish(LayerEventsArgs args) => Subscribers.Publish(args);
    }

    public static class StandaloneTablesRemovedEvent
    {
        private static readonly EventSubscribers<StandaloneTableEventArgs> Subscribers = new EventSubscribers<StandaloneTableEventArgs>();

        public static SubscriptionToken Subscribe(Action<StandaloneTableEventArgs> action, bool keepSubscriberAlive = false) =>
            Subscribers.Subscribe(action);

        public static Task Publish(StandaloneTableEventArgs args) => Subscribers.Publish(args);
    }

    /// <summary>
    /// Raised when the selection of layers and tables in the contents pane changes.
    /// </summary>
    public static class TOCSelectionChangedEvent
    {
        private static readonly EventSubscribers<MapViewEventArgs> Subscribers = new EventSubscribers<MapViewEventArgs>();

        public static SubscriptionToken Subscribe(Action<MapViewEventArgs> action, bool keepSubscriberAlive = false) =>
            Subscribers.Subscribe(action);

        public static Task Publish(MapViewEventArgs args) => Subscribers.Publish(args);
    }

    public static class MapSelectionChangedEvent
    {
        private static readonly EventSubscribers<MapSelectionChangedEventArgs> Subscribers = new EventSubscribers<MapSelectionChangedEventArgs>();

        public static SubscriptionToken Subscribe(Action<MapSelectionChangedEventArgs> action, bool keepSubscriberAlive = false) =>
            Subscribers.Subscribe(action);

        public static Task Publish(MapSelectionChangedEventArgs args) => Subscribers.Publish(args);
    }
}
