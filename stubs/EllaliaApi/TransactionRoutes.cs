// Stands in for the app's backend (not served here): merchant validation and online transactions that move balances.
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EllaliaApi
{
    public static class TransactionRoutes
    {
        const int Successful = 0, Failed = 1;

        public static void Map(RouteGroupBuilder api, State s)
        {
            // MerchantAccount is an account number (pay flow) or a card number (sale flow); the name must match the account's.
            api.MapPost("/Validate/Merchant", async (HttpContext c) =>
            {
                var b = await c.Request.Body();
                var number = b.Str("MerchantAccount");
                var byAccount = s.ByAccount(number);
                var target = byAccount ?? s.ByCard(number);
                string error = target == null ? "Account not found"
                    : target == c.Me() ? "You cannot trade with your own account"
                    : target.AccountStatus != "Active" ? "Account is not active"
                    : Plain(b.Str("AccountName")) != Plain(target.AccountName) ? "Account name does not match the account number"
                    : null;
                return new
                {
                    MerchantAccount = target == null ? number : byAccount != null ? target.AccountNumber : target.CardNumber,
                    AccountName = error == null ? target.AccountName : b.Str("AccountName"),
                    ErrorMessage = error, IsProcessed = false
                };
            });

            api.MapGet("/Online/Transaction/{transactionId:int}", (HttpContext c, int transactionId) =>
            {
                lock (s.Gate)
                {
                    var t = Find(s, transactionId);
                    return t != null && (t.Merchant == c.Me() || t.Customer == c.Me()) ? Results.Ok(Info(t)) : Results.NotFound("Transaction not found");
                }
            });

            // QR sale: the merchant opens a transaction that a customer claims by scanning it; a
            // refused one has no transaction to show.
            api.MapPost("/Online/Transaction/Merchant/Create", async (HttpContext c) =>
            {
                var b = await c.Request.Body();
                var m = c.Me();
                lock (s.Gate)
                {
                    return SaleError(m, b.Dec("Amount")) is string error ? Results.BadRequest(error)
                        : Results.Ok(Info(Add(s, new Transaction { Type = TxType.ProcessSale, Merchant = m, Amount = b.Dec("Amount"), CurrencyCode = b.Str("CurrencyCode") ?? m.CurrencyCode })));
                }
            });
            api.MapPost("/Online/Transaction/Update", async (HttpContext c) =>
            {
                var id = (await c.Request.Body()).Int("TransactionId");
                lock (s.Gate)
                {
                    var t = Find(s, id);
                    if (t == null)
                    {
                        return Fail("Transaction not found");
                    }
                    return Claim(t, c.Me()) ?? Info(t);
                }
            });

            // Manual pay: the customer names the merchant; the transaction is open until the customer processes it.
            api.MapPost("/Online/Transaction/Customer/Create", async (HttpContext c) =>
            {
                var b = await c.Request.Body();
                var m = c.Me();
                var merchant = s.ByAccount(b.Str("AccountNumber"));
                lock (s.Gate)
                {
                    string error = !m.CanPay ? "Pay member is not enabled for this account"
                        : merchant == null ? "Merchant account not found"
                        : merchant == m ? "You cannot trade with your own account"
                        : b.Dec("Amount") <= 0 ? "Amount must be greater than zero"
                        : null;
                    return error != null ? Fail(error)
                        : Info(Add(s, new Transaction { Type = TxType.PayMember, Status = TxStatus.Processing, Merchant = merchant, Customer = m, Amount = b.Dec("Amount"), CurrencyCode = b.Str("CurrencyCode") ?? m.CurrencyCode }));
                }
            });

            // External (Bucqi) QR: the seeded external id names the merchant and amount; the scanning member claims it.
            api.MapPost("/Online/Transaction/External/Create", async (HttpContext c) =>
            {
                var id = (await c.Request.Body()).Str("ExternalId");
                lock (s.Gate)
                {
                    var t = s.Transactions.FirstOrDefault(x => x.ExternalId != null && x.ExternalId == id);
                    if (t == null)
                    {
                        var external = s.Seed.Externals.FirstOrDefault(x => x.ExternalId == id);
                        if (external == null)
                        {
                            return Fail("External transaction not found");
                        }
                        var merchant = s.ByAccount(external.Merchant);
                        t = Add(s, new Transaction { Type = TxType.PayMember, Merchant = merchant, Amount = external.Amount, CurrencyCode = merchant.CurrencyCode, ExternalId = id });
                    }
                    return Claim(t, c.Me()) ?? Info(t);
                }
            });

            // The customer pays: funds move and an auth number is given.
            api.MapPost("/Online/Transaction/Process", async (HttpContext c) =>
            {
                var id = (await c.Request.Body()).Int("TransactionId");
                lock (s.Gate)
                {
                    var t = Find(s, id);
                    return t == null ? Fail("Transaction not found") : Claim(t, c.Me()) ?? Complete(s, t);
                }
            });

            // Manual sale: the merchant charges a customer's card.
            api.MapPost("/Online/Transaction/Merchant/Manual/Create", async (HttpContext c) =>
            {
                var b = await c.Request.Body();
                var m = c.Me();
                var customer = s.ByCard(b.Str("CardNumber"));
                lock (s.Gate)
                {
                    string error = SaleError(m, b.Dec("Amount")) ?? (customer == null ? "Card not found" : customer == m ? "You cannot trade with your own account" : null);
                    return error != null ? Fail(error)
                        : Info(Add(s, new Transaction { Type = TxType.ProcessSale, Status = TxStatus.Processing, Merchant = m, Customer = customer, Amount = b.Dec("Amount"), CurrencyCode = b.Str("CurrencyCode") ?? m.CurrencyCode }));
                }
            });
            api.MapPost("/Online/Transaction/Manual/Process", async (HttpContext c) =>
            {
                var id = (await c.Request.Body()).Int("TransactionId");
                lock (s.Gate)
                {
                    var t = Find(s, id);
                    return t == null || t.Merchant != c.Me() ? Fail("Transaction not found")
                        : t.Status != TxStatus.Processing ? Fail("Transaction is not awaiting processing", t)
                        : Complete(s, t);
                }
            });
        }

        static string Plain(string name) => new string((name ?? "").Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();

        static string SaleError(Member m, decimal amount) => !m.CanSell ? "Process sale is not enabled for this account"
            : amount <= 0 ? "Amount must be greater than zero"
            : amount > m.SaleLimit ? "Amount is above the sale limit of " + m.Money(m.SaleLimit)
            : null;

        static Transaction Find(State s, int id) => s.Transactions.FirstOrDefault(t => t.Id == id);

        static Transaction Add(State s, Transaction t)
        {
            t.Id = ++s.LastId;
            s.Transactions.Add(t);
            return t;
        }

        // The paying member takes a Created transaction; anyone else than its customer is refused once it has moved on.
        static object Claim(Transaction t, Member m)
        {
            if (t.Status == TxStatus.Created && t.Merchant != m)
            {
                if (!m.CanPay)
                {
                    return Fail("Pay member is not enabled for this account");
                }
                t.Customer = m;
                t.Status = TxStatus.Processing;
                return null;
            }
            return t.Customer == m ? null : Fail("Transaction not in created state, and user is not the customer");
        }

        static object Complete(State s, Transaction t)
        {
            if (t.Status == TxStatus.Completed)
            {
                return Info(t);
            }
            if (t.Customer.Balance + t.Customer.CreditLimit < t.Amount)
            {
                return Fail("Insufficient funds", t);
            }
            t.Customer.Balance -= t.Amount;
            t.Merchant.Balance += t.Amount;
            t.AuthNumber = ++s.LastAuthNumber;
            t.Status = TxStatus.Completed;
            return Info(t);
        }

        static object Fail(string error, Transaction t = null) => t == null ? new { TransactionId = 0, Result = Failed, ErrorMessage = error } : Info(t, error);

        static object Info(Transaction t, string error = null) => new
        {
            TransactionId = t.Id, t.Status, Result = error == null ? Successful : Failed, TrxType = t.Type, t.Amount, t.AuthNumber, AuthNo = t.AuthNumber, ErrorMessage = error,
            MerchantAccountName = t.Merchant.AccountName, MerchantName = t.Merchant.DisplayName, MerchantAccountNumber = t.Merchant.AccountNumber, MerchantCardNumber = t.Merchant.CardNumber,
            CustomerName = t.Customer?.CardName, CustomerAccountName = t.Customer?.AccountName, CustomerAccountNumber = t.Customer?.AccountNumber, CustomerCardNumber = t.Customer?.CardNumber,
            t.CurrencyCode, t.Merchant.CurrencyTradeSymbol
        };
    }
}
