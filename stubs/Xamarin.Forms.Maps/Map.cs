// Stand-in for Xamarin.Forms.Maps (not served here): the map view with its pins and region, and pins a user can tap (no renderer draws them).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xamarin.Forms.Maps
{
    public enum PinType
    {
        Generic,
        Place
    }

    public enum MapType
    {
        Street,
        Satellite,
        Hybrid
    }

    public class PinClickedEventArgs : EventArgs
    {
        public bool HideInfoWindow { get; set; }
    }

    public class Pin : Element, IEquatable<Pin>
    {
        public static readonly BindableProperty TypeProperty =
            BindableProperty.Create(nameof(Type), typeof(PinType), typeof(Pin), PinType.Generic);

        public static readonly BindableProperty PositionProperty =
            BindableProperty.Create(nameof(Position), typeof(Position), typeof(Pin), default(Position));

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(Pin));

        public static readonly BindableProperty AddressProperty =
            BindableProperty.Create(nameof(Address), typeof(string), typeof(Pin));

        public PinType Type
        {
            get => (PinType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        public Position Position
        {
            get => (Position)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public string Address
        {
            get => (string)GetValue(AddressProperty);
            set => SetValue(AddressProperty, value);
        }

        public event EventHandler<PinClickedEventArgs> MarkerClicked;
        public event EventHandler<PinClickedEventArgs> InfoWindowClicked;

        // The user's taps on the marker and on its info window; return whether the window hides.
        public bool SendMarkerClick() => Raise(MarkerClicked);
        public bool SendInfoWindowClick() => Raise(InfoWindowClicked);

        private bool Raise(EventHandler<PinClickedEventArgs> handler)
        {
            var args = new PinClickedEventArgs();
            handler?.Invoke(this, args);
            return args.HideInfoWindow;
        }

        // Two pins are the same pin when they show the same thing at the same place.
        public bool Equals(Pin other) =>
            other != null && Label == other.Label && Address == other.Address && Position == other.Position && Type == other.Type;

        public override bool Equals(object obj) => obj is Pin other && GetType() == other.GetType() && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Label, Address, Position, Type);
    }

    public class Map : View
    {
        public static readonly BindableProperty MapTypeProperty =
            BindableProperty.Create(nameof(MapType), typeof(MapType), typeof(Map), MapType.Street);

        public static readonly BindableProperty IsShowingUserProperty =
            BindableProperty.Create(nameof(IsShowingUser), typeof(bool), typeof(Map), false);

        private readonly PinCollection _pins = new PinCollection();

        public MapType MapType
        {
            get => (MapType)GetValue(MapTypeProperty);
            set => SetValue(MapTypeProperty, value);
        }

        public bool IsShowingUser
        {
            get => (bool)GetValue(IsShowingUserProperty);
            set => SetValue(IsShowingUserProperty, value);
        }

        public IList<Pin> Pins => _pins;

        public MapSpan VisibleRegion { get; private set; }

        public void MoveToRegion(MapSpan mapSpan)
        {
            // VisibleRegion takes the span at once here. In Xamarin.Forms.Maps the renderer sets
            // it only after the map has moved, so it can still be null or lag behind.
            VisibleRegion = mapSpan ?? throw new ArgumentNullException(nameof(mapSpan));
            OnPropertyChanged(nameof(VisibleRegion));
        }

        private sealed class PinCollection : ObservableCollection<Pin>
        {
            protected override void InsertItem(int index, Pin item)
            {
                if (string.IsNullOrEmpty(item.Label))
                    throw new ArgumentException("Pin must have a Label to be added to a map");
                base.InsertItem(index, item);
            }
        }
    }
}
