using System;
using Ellalia.Mobile.AppXF.Models;

namespace Ellalia.Mobile.AppXF.Services
{
    /// <summary>
    /// The device position, provided by the platform.
    /// </summary>
    public interface ILocationService
    {
        event EventHandler<GPSPermissionEnums> GPSAvailabilityChangedEvent;

        bool IsGPSEnabled { get; }

        void Start();

        /// <summary>
        /// A copy of the last position, or null when none is known.
        /// </summary>
        GeoPoint GetLocation();

        void OnGPSAvailabilityChanged(bool isEnabled);
    }
}
