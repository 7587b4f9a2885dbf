/*
 * Runs manual-entry field validation when a field loses focus. The view keeps its
 * ManualEntryViewModel from the binding context, and each unfocus event picks a validation method
 * by the field's Tag.
 */
using System;
using Ellalia.Mobile.AppXF.Controls;
using Ellalia.Mobile.AppXF.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Views
{
    public partial class ManualEntryView : BaseContentView
    {
        private ManualEntryViewModel _vm;
        public ManualEntryView()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The as-cast leaves _vm null for any other context, and then the unfocus handler does
            // nothing.
            _vm = BindingContext as ManualEntryViewModel;
        }

        private void FloatingEntry_Unfocused(object sender, EventArgs e)
        {
            if (_vm == null) return;
            FloatingEntryLabel control = sender as FloatingEntryLabel;
            if (control == null) return;

            // Only these three tags start validation; any other tag is ignored.
            var tag = control.Tag;
            if (tag == "accountNumber")
            {
                _vm.ValidateNumber();
            }
            else if (tag == "accountName")
            {
                _vm.ValidateName();
            }
            else if (tag == "amount")
            {
                _vm.ValidateAmount();
            }
        }
    }
}
