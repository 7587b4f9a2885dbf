/*
 * Supplies invoice series for statements, cached in the local database and fetched again when the
 * month changes or the cache looks incomplete. A fetch makes two requests, one default and one for
 * "th-TH", and merges them by series id so each row holds both an English and a Thai display name.
 * The rows are saved in a transaction and the request time is recorded in Settings. Callers get
 * copies whose DisplayName is picked by the current language, so LanguageService.MyLanguage must
 * be set before GetInvoiceSeries runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ellalia.Mobile.AppXF.Helpers;
using Ellalia.Mobile.AppXF.Models;
using MvvmCross;
using Xamarin.Essentials;

namespace Ellalia.Mobile.AppXF.Services
{
    public class MyStatementService : IMyStatementService
    {
        private IWebService WebService => Mvx.IoCProvider.Resolve<IWebService>();
        private ILanguageService LanguageService => Mvx.IoCProvider.Resolve<ILanguageService>();
        private IDatabaseService DatabaseService => Mvx.IoCProvider.Resolve<IDatabaseService>();

        private bool IsSelectedLanguageThai => LanguageService.MyLanguage.Code == "th-TH";

        /// <summary>
        /// numberOfMonths, 24 by default, is only sent when fetching; rows read from the cache come
        /// back whatever value is passed.
        /// </summary>
        public async Task<List<InvoiceSeriesData>> GetInvoiceSeries(int numberOfMonths = 24)
        {
            // The cache is refreshed whenever the calendar month and year differ from the last
            // request.
            var recreateInvoicesTable = Settings.InvoicesLastRequestDate == DateTime.MinValue ||
                                        !(DateTime.Now.Month == Settings.InvoicesLastRequestDate.Month && DateTime.Now.Year == Settings.InvoicesLastRequestDate.Year);

            List<InvoiceSeriesData> invoiceSeries;

            if (recreateInvoicesTable)
            {
                invoiceSeries = await RequestAllInvoiceSeries(numberOfMonths);
            }
            else
            {
                //Get from DB
                invoiceSeries = DatabaseService.GetAll<InvoiceSeriesData>();
                // A cache whose first row has no Thai name is treated as stale and fetched again,
                // so rows saved without the Thai merge get replaced.
                if (invoiceSeries?.Count == 0 || string.IsNullOrWhiteSpace(invoiceSeries.FirstOrDefault()?.DisplayNameThai))
                {
                    invoiceSeries = await RequestAllInvoiceSeries(numberOfMonths);
                }
            }

            // Returns fresh objects; DisplayNameThai is not copied, and DisplayName holds the Thai
            // or the English text.
            return invoiceSeries.Select(p => new InvoiceSeriesData
                {
                    InvoiceSeriesId = p.InvoiceSeriesId,
                    SeriesName = p.SeriesName,
                    DisplayName = IsSelectedLanguageThai ? p.DisplayNameThai : p.DisplayName,
                    IsCurrent = p.IsCurrent
                })
                .ToList();
        }

        private async Task<List<InvoiceSeriesData>> RequestAllInvoiceSeries(int numberOfMonths)
        {
            var invoicesResponseEnglishResponse = await WebService.GetInvoiceSeries(numberOfMonths);
            // The two requests run one after the other; the second asks for the same months in
            // Thai.
            var invoicesResponseThaiResponse = await WebService.GetInvoiceSeries(numberOfMonths, "th-TH");

            List<InvoiceSeries> invoicesResponseEnglish = invoicesResponseEnglishResponse.Content;
            List<InvoiceSeries> invoicesResponseThai = invoicesResponseThaiResponse.Content;


            // Posted to the main thread, so the timestamp may be saved after this method has
            // returned.
            MainThread.BeginInvokeOnMainThread(() =>
            {
                var dtTime = DateTime.Now.ToLocalTime();
                var timeOfDay = dtTime.TimeOfDay;
                Settings.InvoicesLastRequestDate = new DateTime(dtTime.Year, dtTime.Month, dtTime.Day,
                    timeOfDay.Hours, timeOfDay.Minutes, timeOfDay.Seconds);
            });

            var invoices = new List<InvoiceSeriesData>();
            // With no English content, nothing is saved, the cached table is left as it was and an
            // empty list is returned.
            if(invoicesResponseEnglish != null)
            {
                foreach (var invoiceEnglish in invoicesResponseEnglish)
                {
                    // Matched by InvoiceSeriesId; a series with no Thai counterpart gets a null
                    // Thai name.
                    var thaiDisplay = invoicesResponseThai?.FirstOrDefault(p => p.InvoiceSeriesId == invoiceEnglish.InvoiceSeriesId)?.DisplayName;
                    var invoice = new InvoiceSeriesData
                    {
                        InvoiceSeriesId = invoiceEnglish.InvoiceSeriesId,
                        SeriesName = invoiceEnglish.SeriesName,
                        DisplayName = invoiceEnglish.DisplayName,
                        DisplayNameThai = thaiDisplay,
                        IsCurrent = invoiceEnglish.IsCurrent
                    };

                    invoices.Add(invoice);
                }


                SaveInvoiceSeries(invoices);
            }

            return invoices;
        }

        private void SaveInvoiceSeries(List<InvoiceSeriesData> invoiceSeries)
        {
            DatabaseService.RunInTransaction(() =>
            {
                // The table is dropped and refilled inside one transaction, replacing all earlier
                // rows.
                DatabaseService.RecreateTable<InvoiceSeriesData>();
                foreach (var invoice in invoiceSeries) DatabaseService.Insert(invoice);
            });
        }

        /// <summary>
        /// Returns the response content for the given year and month as a string.
        /// </summary>
        public async Task<string> GetInvoiceStatement(int year, int month)
        {
            var response = await WebService.GetInvoiceStatement(year, month);
            return response.Content;
        }
    }
}
