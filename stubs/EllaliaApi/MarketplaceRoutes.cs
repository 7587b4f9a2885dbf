// Stands in for the app's marketplace API (not served here): the member's vouchers (merchant credits) and their redemption.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EllaliaApi
{
    public static class MarketplaceRoutes
    {
        public static void Map(RouteGroupBuilder api, State s)
        {
            // The list leaves CreditInfo out: the app fetches it per voucher.
            api.MapGet("/GetMyMerchantCredits", (HttpContext c) =>
            {
                lock (s.Gate)
                {
                    return new { MerchantCredits = s.Seed.Vouchers.Where(v => v.Owner == c.Me().AccountNumber).Select(v => Credit(v, false)).ToList() };
                }
            });
            api.MapGet("/GetMerchantAccount/{id}", (HttpContext c, string id) =>
            {
                lock (s.Gate)
                {
                    var v = Mine(s, c, id);
                    return v == null ? Results.NotFound("Voucher not found") : Results.Ok(Credit(v, true));
                }
            });
            api.MapGet("/GetMerchantTransaction/{id}", (HttpContext c, string id) =>
            {
                lock (s.Gate)
                {
                    var v = Mine(s, c, id);
                    return v == null ? Results.NotFound("Voucher not found") : Results.Ok(v.Transactions.OrderByDescending(t => t.TransactionDate).ToList());
                }
            });
            api.MapPost("/Redeem/{id}", async (HttpContext c, string id) =>
            {
                var amount = (await c.Request.Body()).Dec("Amount");
                lock (s.Gate)
                {
                    var v = Mine(s, c, id);
                    if (v == null || amount <= 0 || amount > v.Balance)
                    {
                        return Results.BadRequest(v == null ? "Voucher not found" : "Amount must be above zero and at most the balance");
                    }
                    v.Balance -= amount;
                    var redeemed = new VoucherTransaction { TransactionDate = DateTime.Now, Description = "Redeemed", Amount = -amount };
                    v.Transactions.Add(redeemed);
                    return Results.Ok(redeemed);
                }
            });
        }

        static Voucher Mine(State s, HttpContext c, string id) => s.Seed.Vouchers.FirstOrDefault(v => v.Id == id && v.Owner == c.Me().AccountNumber);

        static object Credit(Voucher v, bool withCreditInfo)
        {
            var image = v.ImageUrl == null ? null : new { FullSizeImageUrl = v.ImageUrl };
            return new
            {
                v.Id, v.MerchantName, v.ShortDescription, v.FullDescription, Image = image, Images = image == null ? new object[0] : new object[] { image },
                v.WebsiteUrl, v.ProductUrl, MerchantContact = v.Contact, CreditBalance = v.Balance, MaximumCredit = v.Maximum, OutletLocations = v.Outlets,
                CreditInfo = withCreditInfo ? new { CurrentBalance = v.Balance, MaximumBalance = v.Maximum, CurrentBalanceFormatted = "$" + v.Balance.ToString("N2", System.Globalization.CultureInfo.InvariantCulture), CreditConditions = v.Conditions } : null
            };
        }
    }
}
