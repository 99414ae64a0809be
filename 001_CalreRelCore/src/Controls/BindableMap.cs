/*
 * A Xamarin.Forms map whose pins and centre can be bound. The pin collection is watched, and the
 * map's own Pins list is rebuilt from it on every change. Setting the position recentres the map.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace CalreRel.Core.Controls
{
    /// <summary>
    /// A map whose pins and centre can be bound: the pins follow MapPins and the map moves to
    /// MapPosition.
    /// </summary>
    public class BindableMap : Map
    {
        public static readonly BindableProperty MapPinsProperty =
            BindableProperty.Create(nameof(MapPins), typeof(ObservableCollection<Pin>), typeof(BindableMap), null,
                propertyChanged: (b, o, n) => ((BindableMap)b).ShowPins((ObservableCollection<Pin>)o, (ObservableCollection<Pin>)n));

        /// <summary>
        /// Each new position recentres the map with a 1 km radius. The handler fires only on a
        /// change, so leaving the default position moves nothing.
        /// </summary>
        public static readonly BindableProperty MapPositionProperty =
            BindableProperty.Create(nameof(MapPosition), typeof(Position), typeof(BindableMap), default(Position),
                propertyChanged: (b, o, n) => ((BindableMap)b).MoveToRegion(MapSpan.FromCenterAndRadius((Position)n, Distance.FromKilometers(1))));

        public ObservableCollection<Pin> MapPins
        {
            get => (ObservableCollection<Pin>)GetValue(MapPinsProperty);
            set => SetValue(MapPinsProperty, value);
        }

        public Position MapPosition
        {
            get => (Position)GetValue(MapPositionProperty);
            set => SetValue(MapPositionProperty, value);
        }

        private void ShowPins(ObservableCollection<Pin> oldPins, ObservableCollection<Pin> newPins)
        {
            // Unhooks the old collection so that its later changes no longer rebuild this map.
            if (oldPins != null)
                oldPins.CollectionChanged -= PinsChanged;
            if (newPins != null)
                newPins.CollectionChanged += PinsChanged;
            // Rebuilds at once, so pins already in a newly assigned collection show without
            // waiting for a change.
            PinsChanged(null, null);
        }

        private void PinsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Every change clears and re-adds all pins, whatever the change was. The map's order
            // therefore always follows MapPins, and a null MapPins leaves the map empty.
            Pins.Clear();
            foreach (var pin in MapPins ?? new ObservableCollection<Pin>())
                Pins.Add(pin);
        }
    }
}
