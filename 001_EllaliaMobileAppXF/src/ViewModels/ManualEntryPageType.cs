/*
 * Distinguishes two manual-entry flows, PayMember and ProcessSale, which have no explicit values
 * and so are 0 and 1.
 */
using System.Net.Http;
using Acr.UserDialogs;
using Ellalia.Mobile.AppXF.Extensions;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public enum ManualEntryPageType
    {
        PayMember,
        ProcessSale
    }

}
