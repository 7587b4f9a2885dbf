using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Xamarin.Forms.Maps;

namespace Ellalia.Mobile.AppXF.Controls
{
    /// <summary>
    /// The Near Me map: raises PinClickedEvent with the pin's Identifier when the marker of a
    /// CustomPin on it is tapped. CustomPins is the views' own list of the pins they added.
    /// </summary>
    public class CustomMap : Map
    {
        public event EventHandler<string> PinClickedEvent;

        public List<CustomPin> CustomPins { get; set; }

        public CustomMap()
        {
            ((INotifyCollectionChanged)Pins).CollectionChanged += Pins_CollectionChanged;
        }

        private void Pins_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (var pin in e.OldItems)
                    if (pin is CustomPin customPin)
                        customPin.MarkerClicked -= Pin_MarkerClicked;

            if (e.NewItems != null)
                foreach (var pin in e.NewItems)
                    if (pin is CustomPin customPin)
                    {
                        // A pin cleared from the map and added again keeps one subscription.
                        customPin.MarkerClicked -= Pin_MarkerClicked;
                        customPin.MarkerClicked += Pin_MarkerClicked;
                    }
        }

        private void Pin_MarkerClicked(object sender, PinClickedEventArgs e)
        {
            PinClickedEvent?.Invoke(this, ((CustomPin)sender).Identifier);
        }
    }
}
