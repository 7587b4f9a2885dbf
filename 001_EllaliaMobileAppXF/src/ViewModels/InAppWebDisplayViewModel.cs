/*
 * Backs an in-app web page. Prepare copies the address and the header title from the navigation
 * parameter, and the constructor sets the internet icon.
 */
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class InAppWebDisplayViewModel : BaseViewModel<InAppViewModelParams>, IBaseViewModel
    {
        private string _webUrl;

        protected override string VmName => "InAppWebDisplayViewModel";

        public InAppWebDisplayViewModel()
        {
            LeftImageHeader = OtherResources.Images.internet;
        }

        /// <summary>
        /// Left empty, so HeaderTitle keeps the caller's text and is not re-read from AppResource
        /// when the language changes.
        /// </summary>
        protected override void LanguageChanged(string vmName)
        {
        }

        public override void Prepare(InAppViewModelParams parameter)
        {
            WebUrl = parameter.WebUrl;
            HeaderTitle = parameter.HeaderTitle;
        }

        public string WebUrl
        {
            get => _webUrl;
            set => SetProperty(ref _webUrl, value);
        }
    }
}
