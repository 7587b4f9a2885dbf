/*
 * Drives a notice screen for a feature that cannot be used. Prepare stores the navigation
 * parameter and shows its feature text uppercased. LanguageChanged refills the header, the icon
 * and all three texts from AppResource, reusing the stored parameter so the name survives the
 * rebuild. Each text property notifies bindings on every set, even when the value is unchanged.
 */
using System;
using System.Resources;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class FeatureNotAvailableViewModel : BaseViewModel<FeatureNotAvailableParams>, IBaseViewModel
    {
        /// <summary>
        /// Kept so that LanguageChanged can rebuild the feature name after Prepare has run.
        /// </summary>
        private FeatureNotAvailableParams _featureParams;

        private string _featureName;
        private string _featureDescription;
        private string _actionDescription;

        protected override string VmName => "FeatureNotAvailableViewModel";

        public FeatureNotAvailableViewModel()
        {

        }

        public override void Prepare(FeatureNotAvailableParams parameter)
        {
            _featureParams = parameter;

            // The parameter's text is shown as given, only uppercased, and is not looked up in
            // AppResource.
            FeatureName = parameter.FeatureNameResourceString.ToUpper();
        }

        protected override void LanguageChanged(string vmName)
        {
            LeftImageHeader = Ellalia.Mobile.AppXF.OtherResources.Images.info;
            HeaderTitle = AppResource.FeatureNotAvailable_BannerTitle;
            // Before Prepare has stored a parameter, the null check leaves the name empty.
            FeatureName = _featureParams?.FeatureNameResourceString.ToUpper() ?? "";

            FeatureDescription = AppResource.FeatureNotAvailable_FeatureDescription.ToUpper();
            ActionDescription = AppResource.FeatureNotAvailable_ActionDescription.ToUpper();
        }

        public string FeatureName
        {
            get => _featureName;
            set
            {
                _featureName = value;
                RaisePropertyChanged(() => FeatureName);
            }
        }

        public string FeatureDescription
        {
            get => _featureDescription;
            set
            {
                _featureDescription = value;
                RaisePropertyChanged(() => FeatureDescription);
            }
        }

        public string ActionDescription
        {
            get => _actionDescription;
            set
            {
                _actionDescription = value;
                RaisePropertyChanged(() => ActionDescription);
            }
        }
    }
}
