/*
 * Shows the bound view model's pins on a map and keeps them current. When the binding context
 * becomes a DirectoriesMapViewModel, the view draws its pins and subscribes to PropertyChanged, so
 * any later PinList change redraws them. Each redraw replaces the pins, hooks their info-window
 * taps and centres the map on the first pin. Tapping an info window passes that pin's ReferenceId
 * to GoToDirectoryDetailsPage.
 */
namespace Ellalia.Mobile.AppXF.Views
{
    using Ellalia.Mobile.AppXF.ViewModels;
    using MvvmCross.ViewModels;
    using Xamarin.Forms;
    using Xamarin.Forms.Maps;

    public partial class DirectoriesMapView : BaseContentView
    {
        /// <summary>
        /// Holds the binding context when it is a DirectoriesMapViewModel, and null otherwise; with
        /// null, SetMapPins draws nothing.
        /// </summary>
        private DirectoriesMapViewModel _vm;

        public DirectoriesMapView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            _vm = BindingContext as DirectoriesMapViewModel;
            if (_vm != null)
            {
                SetMapPins();

                // Removing before adding keeps a single subscription when the same view model is
                // bound again, so each change redraws only once.
                _vm.PropertyChanged -= _vm_PropertyChanged;
                _vm.PropertyChanged += _vm_PropertyChanged;   
            }
        }

        private void _vm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == "PinList")
            {
                SetMapPins();
            }
        }

        private void SetMapPins()
        {
            if (_vm?.PinList != null)
            {
                var PinList = _vm.PinList;
                // The map shows this list alone, so the pins of an earlier list go first.
                mapView.Pins.Clear();
                // An empty list leaves the map cleared, with its region unchanged.
                if (PinList.Count <= 0) return;

                foreach (var pin in PinList)
                {
                    // Detaching first stops a pin that is shown again from getting the handler
                    // twice, which would make one tap navigate twice.
                    pin.InfoWindowClicked -= Pin_InfoWindowClicked;
                    pin.InfoWindowClicked += Pin_InfoWindowClicked;

                    mapView.Pins.Add(pin);
                }

                // Several pins get a 1000 km radius and a lone pin a 100 m one. Either way the map
                // is centred on the first pin, not the middle of the set.
                Distance span = PinList.Count > 1 ? Distance.FromKilometers(1000) : Distance.FromMeters(100);
                var firstPin = PinList[0].Position;
                mapView.MoveToRegion(MapSpan.FromCenterAndRadius(
                              new Position(firstPin.Latitude, firstPin.Longitude), span));
            }
        }

        private void Pin_InfoWindowClicked(object sender, PinClickedEventArgs e)
        {
            // A sender that is not a MapPin is ignored.
            var clickedPin = sender as Models.MapPin;
            if(clickedPin != null)
            {
                _vm.GoToDirectoryDetailsPage(clickedPin.ReferenceId);
            }
        }
    }
}
