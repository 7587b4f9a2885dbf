/*
 * Shows a member's invoice statement for a chosen month as HTML. Initialize loads the selectable
 * periods in the background. Picking one through SelectedMonthYear runs the "search" branch of
 * MainMenuButtonPressed, which parses the period from its series name, fetches the statement and
 * switches between the HTML and a placeholder message. IsLoadingStatement and ShowPlaceholder are
 * kept in step with each request, so the view shows a spinner, the statement or the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using Ellalia.Mobile.AppXF.Resources;
using Ellalia.Mobile.AppXF.OtherResources;
using Ellalia.Mobile.AppXF.Services;
using MvvmCross;
using MvvmCross.Commands;
using Xamarin.Forms;

namespace Ellalia.Mobile.AppXF.ViewModels
{
    public class MyStatementViewModel : BaseViewModel
    {
        protected override string VmName
        {
            get { return "MyStatementViewModel"; }
        }

        /// <summary>
        /// Starts with the year prompt visible, before any period has been loaded or chosen.
        /// </summary>
        public MyStatementViewModel()
        {
            LeftImageHeader = Images.documentation;
            Placeholder = AppResource.PleaseSelectAYear;
            ShowPlaceholder = true;
        }

        public override Task Initialize()
        {
            // The period list is fetched on a pool thread without being awaited, so Initialize
            // returns at once and the picker fills whenever the reply arrives; a null or empty
            // reply leaves MonthYearList unset.
            Task.Run(async () =>
            {
                List<InvoiceSeriesData> invoiceSeriesList = await MyStatementService.GetInvoiceSeries(24);
                if (invoiceSeriesList?.Count > 0)
                {
                    MonthYearList = invoiceSeriesList.ToList();
                }
            });

            return base.Initialize();
        }

        /// <summary>
        /// Only "search" is handled here, and every other code goes to the base view model. Because
        /// the method is async void, callers such as the SelectedMonthYear setter do not wait for
        /// the statement.
        /// </summary>
        public override async void MainMenuButtonPressed(string code)
        {
            switch (code)
            {
                case "search":
                    // Captured before the await so the stale-reply check below can compare it with
                    // whatever is selected when the reply lands.
                    var requestedMonthYear = SelectedMonthYear;
                    // SeriesName is read as four year digits followed by the month, so "202403"
                    // gives year 2024 and month 3; int.Parse throws if either part is not a
                    // number.
                    int year = int.Parse(SelectedMonthYear.SeriesName.Substring(0, 4));
                    int month = int.Parse(SelectedMonthYear.SeriesName.Substring(4));
                    ShowPlaceholder = false;
                    IsLoadingStatement = true;
                    string invoiceStatement = await MyStatementService.GetInvoiceStatement(year, month);
                    // The reply for a period no longer selected is dropped; the newer request
                    // shows its own and ends the loading.
                    if (requestedMonthYear != SelectedMonthYear) return;
                    if (!string.IsNullOrWhiteSpace(invoiceStatement))
                    {
                        // Removes that exact href attribute from the statement HTML and leaves the
                        // rest of the markup as returned.
                        StatementHtml = invoiceStatement.Replace("href=\"/#/directory/Search\"", "");
                    }
                    else
                    {
                        // Clearing the HTML makes the ShowPlaceholder check below true, so the
                        // message naming the month and year is shown instead.
                        StatementHtml = null;
                        Placeholder = string.Format(AppResource.NoStatementFoundFor, month, year);
                    }

                    IsLoadingStatement = false;
                    ShowPlaceholder = string.IsNullOrWhiteSpace(StatementHtml);
                    break;
                default:
                    base.MainMenuButtonPressed(code);
                    break;
            }
        }
        
        protected override void LanguageChanged(string vmName)
        {
            HeaderTitle = AppResource.MyStatementCaps;
        }

        #region Properties
        private InvoiceSeriesData _selectedMonthYear;
        public InvoiceSeriesData SelectedMonthYear
        {
            get { return _selectedMonthYear; }
            // Any non-null assignment starts a search, even when the same period is assigned
            // again, because the call does not depend on SetProperty's result; assigning null only
            // clears the selection.
            set 
            { 
                SetProperty(ref _selectedMonthYear, value); 
                if (value != null)
                {
                    MainMenuButtonPressed("search");
                }
            }
        }

        private List<InvoiceSeriesData> _monthYearList;
        public List<InvoiceSeriesData> MonthYearList
        {
            get { return _monthYearList; }
            set { SetProperty(ref _monthYearList, value); }
        }

        private string _statementHtml;
        public string StatementHtml
        {
            get { return _statementHtml; }
            set { SetProperty(ref _statementHtml, value); }
        }

        private string _placeholder;
        public string Placeholder
        {
            get { return _placeholder; }
            set { SetProperty(ref _placeholder, value); }
        }

        private string _searchKey;
        public string SearchKey
        {
            get { return _searchKey; }
            set { SetProperty(ref _searchKey, value); }
        }

        private bool _isLoadingStatement;
        public bool IsLoadingStatement
        {
            get { return _isLoadingStatement; }
            set { SetProperty(ref _isLoadingStatement, value); }
        }

        private bool _showPlaceholder;
        public bool ShowPlaceholder
        {
            get { return _showPlaceholder; }
            set { SetProperty(ref _showPlaceholder, value); }
        }
        #endregion
    }
}
