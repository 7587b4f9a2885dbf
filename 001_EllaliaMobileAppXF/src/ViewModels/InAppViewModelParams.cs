/*
 * Carries the page address and header title for InAppWebDisplayViewModel.
 */
namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class InAppViewModelParams
    {
        public string WebUrl { get; set; }
        public string HeaderTitle { get; set; }
    }
}
