/*
 * Carries the feature text that FeatureNotAvailableViewModel shows uppercased.
 */
namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class FeatureNotAvailableParams
    {
        public string FeatureNameResourceString { get; set; }
    }
}
