/*
 * Pairs an operating system name with the minimum app version string for it, keyed by Id.
 */
namespace Ellalia.Mobile.AppXF.Models
{
    public class AppVersion
    {
        public int Id { get; set; }

        public string OperatingSystem { get; set; }

        public string MinimumVersion { get; set; }
    }
}
