// Stands in for the app's backend (not served here): directory search by place, category and text, suggestions and favourites.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;

namespace EllaliaApi
{
    public static class DirectoryRoutes
    {
        public static void Map(RouteGroupBuilder api, State s)
        {
            api.MapGet("/Search/Directory/lat/{lat:double}/lon/{lon:double}/top/{top:int}/Language/{lang}", (HttpContext c, double lat, double lon, int top, string lang) =>
                Search(s, c, lat, lon, top, lang, null));
            api.MapGet("/Search/Directory/Mobile/lat/{lat:double}/lon/{lon:double}/top/{top:int}/Language/{lang}", (HttpContext c, double lat, double lon, int top, string lang) =>
                Search(s, c, lat, lon, top, lang, null));
            // "where" is a place or a country name, geocoded from the seeded places and countries.
            api.MapGet("/Search/Directory/where/{where}/Language/{lang}", (HttpContext c, string where, string lang) =>
            {
                var country = s.Seed.Countries.FirstOrDefault(x => Same(x.Name, c.Request.Query["country"]));
                var place = s.Seed.Places.Where(p => country == null || p.Country == country.Code).FirstOrDefault(p => p.Name.StartsWith(where.Trim(), StringComparison.OrdinalIgnoreCase));
                var whole = s.Seed.Countries.FirstOrDefault(x => Same(x.Name, where));
                if (place == null && whole == null)
                {
                    return new { LocationSearchedReferencePoint = (object)null, Nearby = new { Total = 0, Response = new object[0] } };
                }
                return Search(s, c, place?.Lat ?? whole.Lat, place?.Lon ?? whole.Lon, 200, lang, place?.Country ?? whole.Code);
            });

            api.MapGet("/Lookup/Country/{countryId:int}/location/suggestion/{search}", (int countryId, string search) =>
            {
                var text = WebUtility.UrlDecode(search);
                return s.Seed.Places.Where(p => p.Country == countryId && p.Name.Contains(text, StringComparison.OrdinalIgnoreCase)).Select(p => p.Name).Take(30);
            });

            api.MapGet("/Person/{personId:int}/DirectoryFavourites", (HttpContext c, int personId) =>
            {
                if (personId != c.Me().PersonId)
                {
                    return Results.StatusCode(403);
                }
                lock (s.Gate)
                {
                    return Results.Ok(s.Seed.Favourites.Where(f => f.PersonId == personId).Select(f => Favourite(s, c, f)).ToList());
                }
            });
            // Adding the same listing again gives back the favourite it already has.
            api.MapPost("/Favourites", async (HttpContext c) =>
            {
                var id = (await c.Request.Body()).Str("DirectoryId");
                if (!s.Seed.Listings.Any(l => l.Id == id))
                {
                    return Results.NotFound("Listing not found");
                }
                lock (s.Gate)
                {
                    var favourite = s.Seed.Favourites.FirstOrDefault(f => f.PersonId == c.Me().PersonId && f.DirectoryId == id);
                    if (favourite == null)
                    {
                        s.Seed.Favourites.Add(favourite = new Favourite { Id = s.Seed.Favourites.Select(f => f.Id).DefaultIfEmpty().Max() + 1, PersonId = c.Me().PersonId, DirectoryId = id });
                    }
                    return Results.Ok(new { favourite.Id, favourite.DirectoryId });
                }
            });
            // Answers a list holding the removed favourite with its listing.
            api.MapDelete("/Favourites/{favouriteId:int}", (HttpContext c, int favouriteId) =>
            {
                lock (s.Gate)
                {
                    var favourite = s.Seed.Favourites.FirstOrDefault(f => f.Id == favouriteId && f.PersonId == c.Me().PersonId);
                    if (favourite == null)
                    {
                        return Results.NotFound("Favourite not found");
                    }
                    s.Seed.Favourites.Remove(favourite);
                    return Results.Ok(new[] { Favourite(s, c, favourite) });
                }
            });
        }

        static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        // what arrives encoded twice: decoded once more here; "ALL" or blank means no text filter.
        static object Search(State s, HttpContext c, double lat, double lon, int top, string lang, int? country)
        {
            var q = c.Request.Query;
            var what = WebUtility.UrlDecode(q["what"].ToString() ?? "").Trim();
            var categoryId = int.TryParse(q["categoryId"], out var id) ? id : 0;
            IEnumerable<Listing> found = s.Seed.Listings.Where(l => country == null || l.Country == country);
            if (categoryId > 0)
            {
                found = found.Where(l => l.Categories.Any(x => x == categoryId || s.Seed.Categories.Any(k => k.Id == x && k.Parent == categoryId)));
            }
            if (what.Length > 0 && !what.Equals("ALL", StringComparison.OrdinalIgnoreCase))
            {
                found = found.Where(l => new[] { l.Name, l.Description, l.Address }.Concat(l.Categories.Select(x => s.CategoryText(x, lang))).Any(t => t != null && t.Contains(what, StringComparison.OrdinalIgnoreCase)));
            }
            lock (s.Gate)
            {
                var entries = found.OrderBy(l => State.Km(lat, lon, l.Lat, l.Lon)).Take(top).Select(l => Entry(s, c, l, lang)).ToList();
                return new { LocationSearchedReferencePoint = new { Latitude = lat, Longitude = lon }, Nearby = new { Total = entries.Count, Response = entries } };
            }
        }

        static object Favourite(State s, HttpContext c, Favourite f) => new { Id = f.Id.ToString(), DirectoryEntry = Entry(s, c, s.Seed.Listings.First(l => l.Id == f.DirectoryId), c.Me().LanguageCode) };

        static object Entry(State s, HttpContext c, Listing l, string lang) => new
        {
            l.Id, l.AccountNumber, DirectoryName = l.Name, ContactName = l.Contact ?? "",
            MainContact = new { Phone = l.Phone ?? "", OtherPhone = l.OtherPhone ?? "", l.Fax, l.Email, WebUrl = l.WebUrl ?? "" },
            Spiel = new
            {
                Content = l.Description,
                Locations = new[] { new { l.Address, GeoLocation = new { lat = l.Lat, lon = l.Lon } } },
                LocalCategories = l.Categories.Select(x => new { CategoryId = x, DisplayName = s.CategoryText(x, lang) })
            },
            DisplayAd = new { ThumbnailUrl = l.Thumbnail, ImageUrl = l.Image },
            FavouriteId = s.Seed.Favourites.FirstOrDefault(f => f.PersonId == c.Me().PersonId && f.DirectoryId == l.Id)?.Id
        };
    }
}
