/*
 * Opens a photo browser for the view model's image each time the view model raises a change for
 * DisplayPhotoBrowserTrigger. The page tracks the bound view model so that it holds only one
 * PropertyChanged subscription. The PhotoBrowser is created once and reused, and its single photo
 * is replaced when the image URL changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Ellalia.Mobile.AppXF.ViewModels;
using Stormlion.PhotoBrowser;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ContentPage = MvvmCross.Forms.Views.MvxContentPage;

namespace Ellalia.Mobile.AppXF.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DirectoryDetailView : BaseContentView
	{
		private DirectoryDetailViewModel _vm = null;
		/// <summary>
		/// Created lazily on the first trigger that has a non-blank URL, then kept for later
		/// triggers.
		/// </summary>
		private PhotoBrowser photoBrowser = null;

		public DirectoryDetailView()
		{
			InitializeComponent();
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			if (BindingContext is DirectoryDetailViewModel vm)
			{
				// Unsubscribing from the view model bound before keeps one handler, whether the
				// same view model is bound again or another one.
				if (_vm != null) _vm.PropertyChanged -= _vm_PropertyChanged;
				_vm = vm;
				_vm.PropertyChanged += _vm_PropertyChanged;
			}
		}

		private void _vm_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the trigger property matters; changes to ImageUrl or ShopName alone open
			// nothing.
			if (e.PropertyName == nameof(_vm.DisplayPhotoBrowserTrigger))
			{
				// A null or blank URL shows nothing and leaves any existing browser untouched.
				if (!string.IsNullOrWhiteSpace(_vm.ImageUrl))
				{
					if (photoBrowser is null)
					{
						photoBrowser = new PhotoBrowser
						{
							Photos = new List<Photo>
							{
								new Photo
								{
									URL = _vm.ImageUrl,
									Title = _vm.ShopName
								}
							},
							ActionButtonPressed = null,
							EnableGrid = true,
						};
					}

					// Right after creation the URLs match, so the list is replaced only on later
					// triggers once the URL has changed.
					if (photoBrowser.Photos.FirstOrDefault() is { } existingPhoto)
					{
						if (existingPhoto.URL != _vm.ImageUrl)
						{
							photoBrowser.Photos = new List<Photo>
							{
								new Photo
								{
									URL = _vm.ImageUrl,
									Title = _vm.ShopName
								}
							};
						}
					}
					
					photoBrowser.Show();
				}
			}
		}
	}
}
