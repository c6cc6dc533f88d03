// Stands in for the Lannevia server: an in-memory ASP.NET Core minimal API under /LanneviaAPI serving the routes the app's Swagger client calls.
// Start: dotnet run --project stubs/LanneviaServer -- --urls http://127.0.0.1:0 [--TokenMinutes 20] [--Seed path/to/seed.json]  (prints "Listening on http://127.0.0.1:NNNNN")
// In process: var (app, baseUrl) = LanneviaServer.Program.Start("http://127.0.0.1:0"); ... app.StopAsync();  (company code "DEVELOPMENT" + baseUrl without "http://")
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace LanneviaServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var (app, baseUrl) = Start(args);
            Console.WriteLine("Listening on " + baseUrl);
            app.WaitForShutdown();
        }

        /// <summary>Starts the server on url (port 0 = a free port); returns the app and its root url (the API is under baseUrl + "/LanneviaAPI").</summary>
        public static (WebApplication app, string baseUrl) Start(string url, string seedPath = null, int tokenMinutes = 20)
        {
            var args = new List<string> { "--urls", url, "--TokenMinutes", tokenMinutes.ToString(CultureInfo.InvariantCulture) };
            if (seedPath != null) args.AddRange(new[] { "--Seed", seedPath });
            return Start(args.ToArray());
        }

        private static (WebApplication app, string baseUrl) Start(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.ClearProviders();
            var store = new Store();
            store.Load(builder.Configuration["Seed"]);
            if (double.TryParse(builder.Configuration["TokenMinutes"], NumberStyles.Float, CultureInfo.InvariantCulture, out var minutes))
                store.TokenLifetime = TimeSpan.FromMinutes(minutes);
            builder.Services.AddSingleton(store);
            var app = builder.Build();
            app.UsePathBase("/LanneviaAPI");
            var gate = new SemaphoreSlim(1);
            app.Use(async (c, next) =>
            {
                await gate.WaitAsync();
                try
                {
                    var path = c.Request.Path.Value ?? "";
                    if (!path.Equals("/token", StringComparison.OrdinalIgnoreCase) && !path.Equals("/api/V1/serviceinfo", StringComparison.OrdinalIgnoreCase))
                    {
                        var auth = c.Request.Headers.Authorization.ToString();
                        var bearer = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : null;
                        var token = store.Tokens.FirstOrDefault(t => t.Access == bearer && !t.Revoked && t.Expires > DateTime.UtcNow);
                        if (token == null)
                        {
                            c.Response.StatusCode = 401;
                            await c.Response.WriteAsJsonAsync(new { errorCode = "Unauthorized", errorMessage = "Authorization has been denied for this request.", hasError = true });
                            return;
                        }
                        c.Items["token"] = token;
                    }
                    await next();
                }
                finally { gate.Release(); }
            });
            Api.Map(app, store);
            app.Start();
            return (app, app.Urls.First());
        }
    }
}
