/*
 * Keeps the distance and language pickers in step with a SettingsViewModel in both directions.
 * When the binding context changes, the view stores the view model, copies its current selections
 * into the pickers and listens for its property changes. The pickers' index-change handlers send
 * the chosen index back to the view model.
 */
using System;
using System.ComponentModel;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Views
{
    public partial class SettingsView : BaseContentView
    {

        SettingsViewModel bindingVM;

        public SettingsView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A new context replaces the view model, whose changes then stop reaching the pickers.
            if (bindingVM != null) bindingVM.PropertyChanged -= BindingVM_PropertyChanged;
            bindingVM = BindingContext as SettingsViewModel;
            if (bindingVM != null)
            {
                // Setting SelectedItem can change the picker's index, which fires the index-change
                // handlers below and passes that index back to the view model.
                distancePicker.SelectedItem = bindingVM.SelectedDistanceType;
                languagePicker.SelectedItem = bindingVM.SelectedLanguage;

                // Removing before adding keeps at most one subscription from this view, even when
                // the same view model instance is set again.
                bindingVM.PropertyChanged -= BindingVM_PropertyChanged;
                bindingVM.PropertyChanged += BindingVM_PropertyChanged;
            }
        }

        void BindingVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the two selection properties are mirrored; other property changes are ignored.
            switch (e.PropertyName)
            {
                case nameof(SettingsViewModel.SelectedDistanceType):
                    distancePicker.SelectedItem = bindingVM.SelectedDistanceType;
                    break;
                case nameof(SettingsViewModel.SelectedLanguage):
                    languagePicker.SelectedItem = bindingVM.SelectedLanguage;
                    break;
            }
        }

        void Language_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The index is passed, not the item, so the view model maps it to an entry in its own
            // list order.
            bindingVM.SelectedLanguageChanged(languagePicker.SelectedIndex);
        }

        void Distance_SelectedIndexChanged(object sender, EventArgs e)
        {
            bindingVM.SelectedDistanceTypeChanged(distancePicker.SelectedIndex);
        }
    }
}
