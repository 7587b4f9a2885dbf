// Stands in for the app's backend (not served here): the seed data shapes and the in-memory state built from seed.json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace EllaliaApi
{
    public class Member
    {
        public string Username, Password, Connection, LanguageCode, FirstName, LastName, DisplayName, Email, AccountName, AccountNumber,
            CardNumber, CardLine1, CardLine2, CurrencyCode, CurrencyTradeSymbol, AccountStatus, CardStatus;
        public int PersonId, BPoints;
        public decimal Balance, CreditLimit, SaleLimit;
        public bool PayMember, ProcessSale, BPointsEnabled, Statements;
        public List<string> Features = new List<string>();
        public AgreementState Agreement = new AgreementState();
        public List<Reward> Rewards = new List<Reward>();

        public string CardName => !string.IsNullOrEmpty(CardLine2) ? CardLine2 : !string.IsNullOrEmpty(CardLine1) ? CardLine1 : FirstName + " " + LastName;

        // A feature counts when the account flag is set and the feature is listed, as the app checks both.
        public bool CanPay => PayMember && Features.Contains("PayMember");

        public bool CanSell => ProcessSale && Features.Contains("ProcessSale");

        public string Money(decimal amount) => CurrencyTradeSymbol + amount.ToString("N2", CultureInfo.InvariantCulture);
    }

    public class AgreementState
    {
        public bool IsAccountSignee, HasSigned, HasAccountSigneeSigned;
    }

    public class Reward
    {
        public DateTime Date;
        public string Description;
        public decimal Amount;
    }

    public class External
    {
        public string ExternalId, Merchant;
        public decimal Amount;
    }

    public class Country
    {
        public int Code;
        public string Name;
        public double Lat, Lon;
        public decimal SaleLimit, FeaturedFee;
    }

    public class Place
    {
        public string Name;
        public int Country;
        public double Lat, Lon;
    }

    public class Office
    {
        public int Country;
        public string Name, BusinessName, AddressString, Phone, State;
    }

    public class Category
    {
        public int Id, Sort;
        public int? Parent;
        public string Icon;
        public Dictionary<string, string> Text;
    }

    public class Listing
    {
        public string Id, AccountNumber, Name, Contact, Phone, OtherPhone, Fax, Email, WebUrl, Description, Address, Thumbnail, Image;
        public int Country;
        public double Lat, Lon;
        public List<int> Categories = new List<int>();
    }

    public class Favourite
    {
        public int Id, PersonId;
        public string DirectoryId;
    }

    public class Voucher
    {
        public string Id, Owner, MerchantName, ShortDescription, FullDescription, WebsiteUrl, ProductUrl, ImageUrl;
        public JsonObject Contact;
        public decimal Balance, Maximum;
        public JsonArray Conditions, Outlets;
        public List<VoucherTransaction> Transactions = new List<VoucherTransaction>();
    }

    public class VoucherTransaction
    {
        public DateTime TransactionDate;
        public string Description;
        public decimal Amount;
    }

    public class Seed
    {
        public int TokenLifetimeSeconds = 86400;
        public JsonArray MinimumVersions, Languages, Links;
        public List<Member> Members;
        public List<External> Externals;
        public List<Country> Countries;
        public List<Place> Places;
        public List<Office> Offices;
        public List<Category> Categories;
        public List<Listing> Listings;
        public List<Favourite> Favourites;
        public List<Voucher> Vouchers;
        public string Agreement, Statement;
    }

    public enum TxStatus { Created = 0, Processing = 1, Completed = 2, Cancelled = 3 }

    public enum TxType { PayMember = 0, ProcessSale = 1 }

    public class Transaction
    {
        public int Id;
        public TxType Type;
        public TxStatus Status;
        public Member Merchant, Customer;
        public decimal Amount;
        public string CurrencyCode, ExternalId;
        public int? AuthNumber;
    }

    public class AddressBookEntry
    {
        public int Id, AddressBookTypeId;
        public string Owner, AccountOrCardNumber, MemberName;
    }

    // What the app posted that nothing reads back (referrals, notifications, password resets).
    public class Record
    {
        public string Kind, Member;
        public JsonObject Body;
    }

    public class Grant
    {
        public Member Member;
        public string RedirectUri, Challenge, Method, Nonce, ClientId, Scope;
        public DateTime Expires;
    }

    public class State
    {
        public readonly object Gate = new object();
        public readonly Seed Seed;
        public readonly Dictionary<string, (Member Member, DateTime Expires)> Tokens = new Dictionary<string, (Member, DateTime)>();
        public readonly Dictionary<string, Grant> Codes = new Dictionary<string, Grant>();
        public readonly List<Transaction> Transactions = new List<Transaction>();
        public readonly List<AddressBookEntry> AddressBook = new List<AddressBookEntry>();
        public readonly List<Record> Records = new List<Record>();
        public int LastId = 1000, LastAuthNumber = 500000;

        public State(string seedFile)
        {
            Seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(seedFile), new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true });
            foreach (var (favourite, i) in Seed.Favourites.Select((f, i) => (f, i)))
            {
                favourite.Id = i + 1;
            }
        }

        public static string NewSecret() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(24)).Replace('+', '-').Replace('/', '_');

        public Member MemberForToken(string authorization)
        {
            var token = authorization.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? authorization.Substring(7).Trim() : null;
            lock (Gate)
            {
                return token != null && Tokens.TryGetValue(token, out var t) && t.Expires > DateTime.UtcNow ? t.Member : null;
            }
        }

        public string Issue(Member member)
        {
            var token = NewSecret();
            lock (Gate)
            {
                Tokens[token] = (member, DateTime.UtcNow.AddSeconds(Seed.TokenLifetimeSeconds));
            }
            return token;
        }

        static string Digits(string number) => new string((number ?? "").Where(char.IsLetterOrDigit).ToArray());

        public Member ByAccount(string number) => Seed.Members.FirstOrDefault(m => m.AccountNumber == Digits(number));

        public Member ByCard(string number) => Seed.Members.FirstOrDefault(m => m.CardNumber == Digits(number));

        public void Record(string kind, Member member, JsonObject body)
        {
            lock (Gate)
            {
                Records.Add(new Record { Kind = kind, Member = member?.AccountNumber, Body = body });
            }
        }

        public string CategoryText(int id, string lang)
        {
            var text = Seed.Categories.FirstOrDefault(c => c.Id == id)?.Text;
            if (text == null)
            {
                return "";
            }
            lang = (lang ?? "en").ToLowerInvariant();
            return text.FirstOrDefault(t => t.Key.ToLowerInvariant() == lang).Value ?? text.FirstOrDefault(t => lang.StartsWith(t.Key.ToLowerInvariant())).Value ?? (text.TryGetValue("en", out var en) ? en : text.Values.First());
        }

        public static double Km(double lat1, double lon1, double lat2, double lon2)
        {
            double Rad(double d) => d * Math.PI / 180;
            var a = Math.Pow(Math.Sin(Rad(lat2 - lat1) / 2), 2) + Math.Cos(Rad(lat1)) * Math.Cos(Rad(lat2)) * Math.Pow(Math.Sin(Rad(lon2 - lon1) / 2), 2);
            return 12742 * Math.Asin(Math.Sqrt(a));
        }
    }
}
