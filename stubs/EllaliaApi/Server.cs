// Stands in for the app's backend (not served here): start-up, loopback binding, JSON and bearer-token checks.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace EllaliaApi
{
    public static class Server
    {
        public const string DefaultHttpUrl = "http://127.0.0.1:5080";
        public const string DefaultHttpsUrl = "https://localhost:5443";

        // Urls come from --urls "http://..;https://..", else ELLALIA_API_URLS, else the defaults.
        public static void Main(string[] args)
        {
            var i = Array.IndexOf(args, "--urls");
            var urls = (i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable("ELLALIA_API_URLS") ?? DefaultHttpUrl + ";" + DefaultHttpsUrl)
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            using var server = Start(urls.FirstOrDefault(u => u.StartsWith("http:")), urls.FirstOrDefault(u => u.StartsWith("https:")));
            Console.WriteLine($"EllaliaApi (backend stand-in) listening on {server.HttpUrl} {server.HttpsUrl}");
            server.WaitForShutdown();
        }

        // Starts the server in-process. A port of 0 is replaced by a free loopback port; either url may be null.
        public static RunningServer Start(string httpUrl = DefaultHttpUrl, string httpsUrl = DefaultHttpsUrl, string seedFile = null)
        {
            httpUrl = FreePort(httpUrl);
            httpsUrl = FreePort(httpsUrl);
            var urls = new[] { httpUrl, httpsUrl }.Where(u => u != null).ToArray();
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.WebHost.UseUrls(urls);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.ConfigureHttpJsonOptions(o =>
            {
                o.SerializerOptions.PropertyNamingPolicy = null;
                o.SerializerOptions.IncludeFields = true;
            });
            var app = builder.Build();
            var state = new State(seedFile ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            // Sign-in routes at the root (https://{Auth0Domain}); the member API under /api, the marketplace under /marketplace.
            SignInRoutes.Map(app, state);
            Func<EndpointFilterInvocationContext, EndpointFilterDelegate, ValueTask<object>> authorize = async (ctx, next) =>
            {
                var member = state.MemberForToken(ctx.HttpContext.Request.Headers.Authorization.ToString());
                if (member == null)
                {
                    return Results.Text("Authorization has been denied for this request.", statusCode: 401);
                }
                ctx.HttpContext.Items[typeof(Member)] = member;
                return await next(ctx);
            };
            var anonymous = app.MapGroup("/api");
            var api = anonymous.MapGroup("").AddEndpointFilter(authorize);
            MemberRoutes.Map(anonymous, api, state);
            TransactionRoutes.Map(api, state);
            DirectoryRoutes.Map(api, state);
            MarketplaceRoutes.Map(app.MapGroup("/marketplace").AddEndpointFilter(authorize), state);
            app.StartAsync().GetAwaiter().GetResult();
            return new RunningServer(app, state, httpUrl, httpsUrl);
        }

        static string FreePort(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }
            var uri = new Uri(url);
            if (!uri.IsLoopback)
            {
                throw new ArgumentException("The backend stand-in listens on loopback only: " + url);
            }
            if (uri.Port != 0)
            {
                return url.TrimEnd('/');
            }
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return $"{uri.Scheme}://{uri.Host}:{port}";
        }

        public static Member Me(this HttpContext context) => (Member)context.Items[typeof(Member)];

        // Request bodies: JSON (PascalCase, camelCase or snake_case keys) or a form; empty gives {}.
        public static async Task<JsonObject> Body(this HttpRequest request)
        {
            var body = new JsonObject();
            if (request.HasFormContentType)
            {
                foreach (var pair in await request.ReadFormAsync())
                {
                    body[pair.Key] = pair.Value.ToString();
                }
                return body;
            }
            var text = await new StreamReader(request.Body).ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? body : JsonNode.Parse(text) as JsonObject ?? body;
        }

        static string Key(string name) => name.Replace("_", "").ToLowerInvariant();

        public static string Str(this JsonObject body, string name)
        {
            var node = body.FirstOrDefault(p => Key(p.Key) == Key(name)).Value;
            return node == null || node.GetValueKind() == JsonValueKind.Null ? null : node.ToString();
        }

        public static decimal Dec(this JsonObject body, string name) => decimal.TryParse(body.Str(name), System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0;

        public static int Int(this JsonObject body, string name) => (int)body.Dec(name);
    }

    public sealed class RunningServer : IDisposable
    {
        readonly WebApplication _app;

        internal RunningServer(WebApplication app, State state, string httpUrl, string httpsUrl)
        {
            _app = app;
            State = state;
            HttpUrl = httpUrl;
            HttpsUrl = httpsUrl;
        }

        public string HttpUrl { get; }

        public string HttpsUrl { get; }

        // The live in-memory state, for tests to read what the app did on the server.
        public State State { get; }

        public void WaitForShutdown() => _app.WaitForShutdown();

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            _app.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
