/*
 * Shows a selectable collection as a dialog: picking an item or cancelling completes it, and on
 * destroy it publishes the pick (null on cancel) through the MvvmCross messenger.
 */
using System;
using System.Linq;
using AiForms.Dialogs.Abstractions;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using MvvmCross;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.Controls
{
    public partial class ListviewDialog : DialogView
    {
        private object selectedObject;
        public ListviewDialog()
        {
            InitializeComponent();
        }

        public override void SetUp()
        {
        }

        public override void TearDown()
        {
            base.TearDown();
        }

        public override void RunPresentationAnimation()
        {
            // Clears any earlier pick so a reused dialog does not report stale data.
            selectedObject = null;
        }

        public override void RunDismissalAnimation()
        {
        }

        public override void Destroy()
        {
            // Publishes on every destroy, including after cancel.
            Mvx.IoCProvider.Resolve<MvvmCross.Plugin.Messenger.IMvxMessenger>().Publish(new ListviewDialogSelectedMessage(this, selectedObject));
        }

        void Handle_Cancel_Clicked(object sender, EventArgs e)
        {
            DialogNotifier.Complete();
        }

        void CollectionView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keeps only the first selected item; an emptied selection yields null.
            selectedObject = e.CurrentSelection.FirstOrDefault();
            DialogNotifier.Complete();
        }
    }
}
