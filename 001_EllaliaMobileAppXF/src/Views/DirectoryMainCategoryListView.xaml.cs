/*
 * Loads the category list layout and copies the name of a tapped location suggestion into the view
 * model's location search text.
 */
namespace Ellalia.Mobile.AppXF.Views
{
    using Ellalia.Mobile.AppXF.Models;
    using Ellalia.Mobile.AppXF.ViewModels;
    using Xamarin.Forms;

    public partial class DirectoryMainCategoryListView : BaseContentView
    {
        public DirectoryMainCategoryListView()
        {
            InitializeComponent();
        }

        // A picked place suggestion becomes the where text.
        private void LocationSuggestion_Selected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem to null fires this handler again with no item, which the type
            // check skips. The reset also lets the same suggestion be picked twice.
            if (e.SelectedItem is SimpleDisplay place)
            {
                ((DirectoryMainCategoryListViewModel)BindingContext).LocationSearchText = place.DisplayName;
                ((ListView)sender).SelectedItem = null;
            }
        }
    }
}
