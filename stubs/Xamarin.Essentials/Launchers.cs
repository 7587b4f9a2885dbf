// Stand-in for Xamarin.Essentials (its netstandard build throws): browser, dialler and maps app; each records what the phone's user would see opened.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static List<string> OpenedUrls { get; } = new List<string>();

        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            lock (OpenedUrls)
                OpenedUrls.Add(uri);
            return Task.FromResult(true);
        }
    }

    public static class PhoneDialer
    {
        public static List<string> DialedNumbers { get; } = new List<string>();

        /// <summary>
        /// Any number is recorded, even a null or blank one. Xamarin.Essentials throws
        /// ArgumentNullException for a blank number.
        /// </summary>
        public static void Open(string number)
        {
            lock (DialedNumbers)
                DialedNumbers.Add(number);
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class MapLaunchOptions
    {
        public string Name { get; set; }
    }

    public static class Map
    {
        public static List<(Location Location, MapLaunchOptions Options)> Opened { get; } = new List<(Location, MapLaunchOptions)>();

        public static Task OpenAsync(Location location, MapLaunchOptions options)
        {
            lock (Opened)
                Opened.Add((location, options));
            return Task.CompletedTask;
        }
    }
}
