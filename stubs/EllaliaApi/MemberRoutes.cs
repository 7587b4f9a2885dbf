// Stands in for the app's backend (not served here): account, lookups, statements, bRewards and address book routes.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EllaliaApi
{
    public static class MemberRoutes
    {
        const int Merchants = 1, Customers = 2;
        const int StatementMonths = 24;

        public static void Map(RouteGroupBuilder anonymous, RouteGroupBuilder api, State s)
        {
            anonymous.MapGet("/GetMinimumVersion", () => s.Seed.MinimumVersions);

            api.MapGet("/Account/Details", (HttpContext c) =>
            {
                var m = c.Me();
                return new
                {
                    m.FirstName, m.LastName, m.AccountName, m.AccountNumber, m.Balance, m.CreditLimit, m.DisplayName, m.Email, m.CardNumber, m.CardLine1, m.CardLine2,
                    m.ProcessSale, m.PayMember, m.SaleLimit, m.CardStatus, m.AccountStatus, m.CurrencyTradeSymbol, m.CurrencyCode,
                    UserFeatures = m.Features.Select(f => new { Name = f })
                };
            });
            api.MapGet("/Dashboard", (HttpContext c) => new { Balance = c.Me().Money(c.Me().Balance), CreditLimit = c.Me().Money(c.Me().CreditLimit), c.Me().BPoints, c.Me().BPointsEnabled });
            api.MapGet("/Identity", (HttpContext c) => new { Person = Person(c.Me()) });
            api.MapGet("/Person", (HttpContext c) => Person(c.Me()));

            api.MapGet("/Languages", () => s.Seed.Languages);
            api.MapGet("/Countries/Operational", () => s.Seed.Countries.Select(x => new
            {
                x.Code, Country = new { x.Name, DisplayName = x.Name }, x.SaleLimit, x.FeaturedFee, DefaultDateFormat = "dd/MM/yyyy", DefaultTimeFormat = "HH:mm"
            }));
            api.MapGet("/EllaliaOffices", () => s.Seed.Offices);
            api.MapGet("/EllaliaOffices/{countryId:int}", (int countryId) => s.Seed.Offices.Where(o => o.Country == countryId));
            api.MapGet("/Categories/Directory/Group/Mobile/{lang}", (string lang) => s.Seed.Categories.Select(x => new
            {
                DirectoryCategoryId = x.Id, DirectoryParentCategoryId = x.Parent, DirectoryGroupId = 1, DirectoryGroupName = "Mobile", DirectoryGroupIndiciesId = x.Id,
                Text = s.CategoryText(x.Id, lang), SortOrder = x.Sort, IconPath = x.Icon
            }));
            api.MapGet("/Link/FrontPage", () => s.Seed.Links);

            api.MapGet("/lookups/StatementIsMobileEnabled", (HttpContext c) => new { Value = c.Me().Statements ? "1" : "0" });
            api.MapGet("/Statements/CanViewStatements", (HttpContext c) => Results.Text(c.Me().Statements ? "true" : "false"));
            // One series a month, newest first; DisplayName in the Accept-Language culture.
            api.MapGet("/Statements/InvoiceSeries", (HttpContext c, int numberOfMonths) =>
            {
                if (!c.Me().Statements)
                {
                    return Results.StatusCode(403);
                }
                var culture = Culture(c.Request.Headers.AcceptLanguage.ToString());
                var first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                return Results.Ok(Enumerable.Range(0, Math.Clamp(numberOfMonths, 0, StatementMonths)).Select(i => first.AddMonths(-i)).Select(d => new
                {
                    InvoiceSeriesId = d.Year * 100 + d.Month, SeriesName = d.ToString("yyyyMM", CultureInfo.InvariantCulture), DisplayName = d.ToString("MMMM yyyy", culture), IsCurrent = d == first
                }));
            });
            api.MapGet("/Statements/mobile/{year:int}/{month:int}", (HttpContext c, int year, int month) =>
            {
                var m = c.Me();
                var first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                if (!m.Statements || month < 1 || month > 12 || year < 1 || new DateTime(year, month, 1) > first || new DateTime(year, month, 1) <= first.AddMonths(-StatementMonths))
                {
                    return Results.NotFound("No statement for that period");
                }
                var html = s.Seed.Statement.Replace("{Period}", new DateTime(year, month, 1).ToString("MMMM yyyy", CultureInfo.InvariantCulture))
                    .Replace("{AccountName}", m.AccountName).Replace("{AccountNumber}", m.AccountNumber).Replace("{Balance}", m.Money(m.Balance));
                return Results.Content(html, "text/html");
            });

            api.MapGet("/Rewards/Transactions/Activity", (HttpContext c) =>
            {
                var m = c.Me();
                return new
                {
                    m.AccountName, m.AccountNumber, Date = DateTime.Now, m.BPoints,
                    Transactions = m.Rewards.Select(x => new { RewardDate = x.Date, Created = x.Date, m.CardNumber, TransactionDescription = x.Description, RewardAmount = x.Amount })
                };
            });
            api.MapGet("/Agreements/{type}/active", (HttpContext c, string type) =>
            {
                var a = c.Me().Agreement;
                return new { Content = s.Seed.Agreement, a.IsAccountSignee, a.HasSigned, a.HasAccountSigneeSigned };
            });
            // Answers a JSON string on success, as the referral route does; a member without
            // bRewards can neither sign nor refer (403).
            api.MapGet("/Agreements/{type}/add", (HttpContext c, string type) =>
            {
                if (!c.Me().BPointsEnabled)
                {
                    return Results.StatusCode(403);
                }
                var a = c.Me().Agreement;
                lock (s.Gate)
                {
                    a.HasSigned = true;
                    a.HasAccountSigneeSigned |= a.IsAccountSignee;
                }
                return Results.Json("Agreement added");
            });
            api.MapPost("/MemberReferral", async (HttpContext c) =>
            {
                if (!c.Me().BPointsEnabled)
                {
                    return Results.StatusCode(403);
                }
                s.Record("Referral", c.Me(), await c.Request.Body());
                return Results.Json("Referral received");
            });
            api.MapPost("/PayMember/Notify", async (HttpContext c) => s.Record("PayNotification", c.Me(), await c.Request.Body()));
            api.MapPost("/ProcessSale/Notify", async (HttpContext c) => s.Record("SaleNotification", c.Me(), await c.Request.Body()));

            api.MapGet("/AddressBook", (HttpContext c, int? skip, int? size) =>
            {
                lock (s.Gate)
                {
                    var mine = s.AddressBook.Where(e => e.Owner == c.Me().AccountNumber).Skip(skip ?? 0).Take(size ?? 99).ToList();
                    return new { Results = mine.Select(e => new { e.Id, e.AddressBookTypeId, e.AccountOrCardNumber, e.MemberName }) };
                }
            });
            // The app never sends the type: a member's account number is a merchant (pay flow), a card number a customer (sale flow).
            api.MapPost("/AddressBook", async (HttpContext c) =>
            {
                var b = await c.Request.Body();
                var number = b.Str("AccountOrCardNumber");
                var byAccount = s.ByAccount(number);
                var target = byAccount ?? s.ByCard(number);
                if (target == null)
                {
                    return new { Id = 0, AddressBookTypeId = 0, AccountOrCardNumber = number, MemberName = b.Str("MemberName") };
                }
                var type = byAccount != null ? Merchants : Customers;
                var canonical = byAccount != null ? target.AccountNumber : target.CardNumber;
                lock (s.Gate)
                {
                    var entry = s.AddressBook.FirstOrDefault(e => e.Owner == c.Me().AccountNumber && e.AccountOrCardNumber == canonical && e.AddressBookTypeId == type);
                    if (entry == null)
                    {
                        s.AddressBook.Add(entry = new AddressBookEntry { Id = ++s.LastId, Owner = c.Me().AccountNumber, AddressBookTypeId = type, AccountOrCardNumber = canonical });
                    }
                    entry.MemberName = b.Str("MemberName") ?? target.AccountName;
                    return new { entry.Id, entry.AddressBookTypeId, entry.AccountOrCardNumber, entry.MemberName };
                }
            });
        }

        static object Person(Member m) => new { Id = m.PersonId, m.FirstName, m.LastName, m.Email, m.LanguageCode };

        static CultureInfo Culture(string acceptLanguage)
        {
            try
            {
                return new CultureInfo(acceptLanguage.Split(',')[0].Trim());
            }
            catch (Exception)
            {
                return CultureInfo.InvariantCulture;
            }
        }
    }
}
