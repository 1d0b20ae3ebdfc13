// Stand-in for the ArcGIS Pro host's map events (ArcGIS.Desktop.Mapping.Events). The host raises
// them; without the host nothing does, so a subscription is only its token.
using System;
using System.Collections.Generic;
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
        public static SubscriptionToken Subscribe(Action<LayerEventsArgs> action, bool keepSubscriberAlive = false) =>
            new SubscriptionToken();
    }

    public static class StandaloneTablesRemovedEvent
    {
        public static SubscriptionToken Subscribe(Action<StandaloneTableEventArgs> action, bool keepSubscriberAlive = false) =>
            new SubscriptionToken();
    }

    /// <summary>
    /// Raised when the selection of layers and tables in the contents pane changes.
    /// </summary>
    public static class TOCSelectionChangedEvent
    {
        public static SubscriptionToken Subscribe(Action<MapViewEventArgs> action, bool keepSubscriberAlive = false) =>
            new SubscriptionToken();
    }

    public static class MapSelectionChangedEvent
    {
        public static SubscriptionToken Subscribe(Action<MapSelectionChangedEventArgs> action, bool keepSubscriberAlive = false) =>
            new SubscriptionToken();
    }
}
