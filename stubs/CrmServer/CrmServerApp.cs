// Replacement of the CRM server for tests and local runs: builds the web application on the framework's own server (Kestrel), bound with --urls, over the store seeded from crm-seed.json.
using System;
using System.IO;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace CrmServer
{
    public static class CrmServerApp
    {
        /// <summary>
        /// The application, not yet started. The seed file is "--seed PATH" when given, else
        /// crm-seed.json beside the program; "--identity on" adds the sign-in service.
        /// </summary>
        public static WebApplication Create(string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Logging.AddFilter("Microsoft.Hosting.Lifetime", LogLevel.Information);

            var seedPath = builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "crm-seed.json");
            var store = CrmStore.Load(seedPath);
            var api = new CrmApi(store);

            var app = builder.Build();
            // The sign-in service beside the REST API, where the server offers it ("--identity on").
            if (builder.Configuration["identity"] == "on")
            {
                var identity = new IdentityProvider(store);
                api.BearerUser = identity.UserOf;
                app.Use(async (context, next) =>
                {
                    if (!await identity.HandleAsync(context))
                    {
                        await next(context);
                    }
                });
            }
            app.Run(api.HandleAsync);
            return app;
        }
    }
}
