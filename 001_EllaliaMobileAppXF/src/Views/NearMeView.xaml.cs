/*
 * Keeps a map in step with a bound view model, with all updates driven by the view model's
 * property changes. The current position becomes one pin with a fixed Identifier, and each listing
 * added to the suggestion collection becomes a pin. Tapping a pin passes the string from the click
 * event to the view model. The map moves to the selected listing or to the current position with a
 * one-mile radius. Pins are held in two lists, the map's Pins and the control's CustomPins, and
 * each change is made to both by hand.
 */
using Ellalia.Mobile.AppXF.Controls;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.ViewModels;
using System;
using System.Collections.Specialized;
using System.Linq;
using MvvmCross.Logging;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Views
{
    public partial class NearMeView : BaseContentView
    {
        private NearMeViewModel _vm;
        /// <summary>
        /// Set after the first centering, so later position updates move the pin but not the
        /// camera.
        /// </summary>
        private bool hasInitiallyLoadedMap = false;
        public NearMeView()
        {
            InitializeComponent();

            mapView.PinClickedEvent -= MapView_PinClicked;
            mapView.PinClickedEvent += MapView_PinClicked;
        }

        private void MapView_PinClicked(object sender, string e)
        {
            _vm.SetListingDetails(e);
        }

        private void SetMapPins()
        {
            // Subscribes to the collection the view model holds now. Pins appear only for items
            // added after this, and removals or resets leave existing pins in place.
            _vm.LocationsSuggestionList.CollectionChanged -= LocationsSuggestionList_CollectionChanged;
            _vm.LocationsSuggestionList.CollectionChanged += LocationsSuggestionList_CollectionChanged;
        }

        private void SetInitialLocation()
        {
            // Without a position, every pin is cleared from both lists, including listing pins,
            // not only the current-location pin.
            if (_vm.CurrentPosition == null)
            {
                mapView.Pins.Clear();
                mapView.CustomPins?.Clear();
                return;
            }

            var pin = new CustomPin
            {
                Type = PinType.Place,
                Position = new Position(_vm.CurrentPosition.Latitude, _vm.CurrentPosition.Longitude),
                Label = "Your current location",
                Address = "Your current address",
                Identifier = "CurrentLocation",
                IsCurrentLocation = true
            };

            // A new pin object is built on each call, so the pin of an earlier position is found by
            // Identifier in Pins and replaced. CustomPins.Remove uses CustomPin equality instead.
            if (ContainsMapPins(pin))
                mapView.Pins.Remove(mapView.Pins.First(p => ((CustomPin)p).Identifier == pin.Identifier));
            mapView.Pins.Add(pin);

            // CustomPins can start out null, so it is created on first use, here and in the
            // collection handler.
            if (mapView.CustomPins == null)
                mapView.CustomPins = new System.Collections.Generic.List<CustomPin>();

            mapView.CustomPins.Remove(pin);
            mapView.CustomPins.Add(pin);

            // Only the first known position recenters the map; after that, moves come from
            // GoToCurrentPosition or SelectedLocation.
            if (!hasInitiallyLoadedMap)
            {
                GoToCurrentLocation(true);
                hasInitiallyLoadedMap = true;
            }
        }

        private void LocationsSuggestionList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add actions become pins, one per event, taken from the item at
            // NewStartingIndex.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                var listings = sender as System.Collections.ObjectModel.ObservableCollection<DirectoryListing>;
                var item = listings.ElementAt(e.NewStartingIndex);
                var position = new Position(item.Latitude, item.Longitude);

                var pin = new CustomPin
                {
                    Type = PinType.Place,
                    Position = position,
                    Label = item.DisplayName,
                    Address = item.Address,
                    Identifier = item.ReferenceId,
                    Url = item.WebUrl,
                    Phone = item.Phone,
                    ImageThumbnailUrl = item.DisplayAdThumbnail
                };

                // The map's pin lists are changed on the main thread, whichever thread raised the
                // collection event.
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (mapView.CustomPins == null)
                        mapView.CustomPins = new System.Collections.Generic.List<CustomPin>();

                    mapView.CustomPins.Add(pin);
                    mapView.Pins.Add(pin);
                });
            }
        }

        private bool ContainsMapPins(CustomPin customPin)
        {
            // Matches by Identifier rather than by reference and casts each pin, so every pin in
            // Pins must be a CustomPin.
            var containedMapPin = mapView.Pins.FirstOrDefault(p => ((CustomPin)p).Identifier == customPin.Identifier);
            return (containedMapPin != null);
        }

        private void GoToCurrentLocation(bool initialMove = false)
        {
            if (_vm.CurrentPosition == null)
                return;

            // An explicit request is used up by setting GoToCurrentPosition back to false, so one
            // request gives one move.
            if (initialMove || _vm.GoToCurrentPosition)
            {
                // A one-mile radius gives a view about two miles across, centered on the position.
                mapView.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(
                    _vm.CurrentPosition.Latitude, _vm.CurrentPosition.Longitude),
                    Distance.FromMiles(1)));
                _vm.GoToCurrentPosition = false;
            }
        }

        private void MoveToSpecificPin()
        {
            if (_vm.SelectedLocation == null)
                return;

            var selected = _vm.SelectedLocation;
            mapView.MoveToRegion(MapSpan.FromCenterAndRadius(new Position(
                selected.Latitude, selected.Longitude),
                Distance.FromMiles(1)));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Binding any other context type keeps the earlier view model and its subscriptions.
            if (BindingContext is NearMeViewModel vm)
            {
                _vm = vm;
                _vm.PropertyChanged -= _vm_PropertyChanged;
                _vm.PropertyChanged += _vm_PropertyChanged;
                // Places or clears the current-location pin at once, because the position can
                // already be set before any change is raised.
                SetInitialLocation();
            }
        }

        private void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Dispatches by property name, and any other property is ignored.
            switch (e.PropertyName)
            {
                case nameof(NearMeViewModel.SelectedLocation):
                    MoveToSpecificPin();
                    break;
                case nameof(NearMeViewModel.LocationsSuggestionList):
                    SetMapPins();
                    break;
                case nameof(NearMeViewModel.GoToCurrentPosition):
                    GoToCurrentLocation();
                    break;
                case nameof(NearMeViewModel.CurrentPosition):
                    SetInitialLocation();
                    break;
            }
        }
    }
}
