using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Peldelia;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    // AnalyticsManager is a process-wide singleton and every Init starts one more send loop:
    // the whole run shares this one Init, against the Evritra stand-in started in-process.
    public class AnalyticsFixture : IDisposable
    {
        public const int TokenLifetimeSeconds = 1;

        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so each run gets its own folder and
        /// database.
        /// </summary>
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "peldelia-tests-" + Guid.NewGuid().ToString("N"));
        public string DbPath { get; }
        public string ServerUrl { get; }
        public bool InitOK { get; }
        public string UnsupportedPartnerError { get; }

        // Answers the event upload in place of the stand-in while set; null hands it on to the stand-in.
        // It starts offline (the connection is dropped), so that queued events stay queued.
        public Func<HttpContext, Task> Responder { get; set; } = Offline;

        private readonly WebApplication server;

        public AnalyticsFixture()
        {
            Defines.DELAY_SEND_NEXT_EVENT = 10;
            Defines.DELAY_NO_EVENT_FOUND = 50;
            Defines.DELAY_SERVER_ERROR = 20;
            Directory.CreateDirectory(Folder);
            DbPath = Path.Combine(Folder, "peldelia.db");

            // Port 0 lets the OS pick a free port. The real address is only known after StartAsync
            // and is read back below.
            server = EvritraServer.Program.Build(new[] { "--urls", "http://127.0.0.1:0", "--TokenLifetime", TokenLifetimeSeconds.ToString() });
            server.Use(async (context, next) =>
            {
                Func<HttpContext, Task> responder = Responder;
                if ((responder != null) && (context.Request.Path == "/lce/lae/applications"))
                {
                    await responder(context);
                }
                else
                {
                    await next();
                }
            });
            server.StartAsync().Wait();
            ServerUrl = server.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            Environment.SetEnvironmentVariable("EVRITRA_SERVER_URL", ServerUrl);

            string error = "";
            // Only the error text from this call with an unknown partner is kept, and its return
            // value is dropped. The error is then reset, so the second call starts again from an
            // empty string.
            AnalyticsManager.Instance.Init("host-app", "nosuchpartner", DbPath, Folder, Logger.LoggingMode.LOGGING_DEBUG, ref error);
            UnsupportedPartnerError = error;
            error = "";
            InitOK = AnalyticsManager.Instance.Init("host-app", "evritra", DbPath, Folder, Logger.LoggingMode.LOGGING_DEBUG, ref error);
        }

        public static Task Offline(HttpContext context)
        {
            // Abort drops the connection without sending any response, so the client sees a
            // transport failure rather than an HTTP status.
            context.Abort();
            return Task.CompletedTask;
        }

        // The host app's sign-in at the partner, made into the login JSON that OnLoggedIn takes.
        public JObject SignIn(string user)
        {
            using (HttpClient client = new HttpClient())
            {
                Dictionary<string, string> form = new Dictionary<string, string>
                {
                    { "grant_type", "password" }, { "username", user }, { "password", "pw" },
                    { "client_id", "oauth-client" }, { "client_secret", "oauth-secret" }
                };
                HttpResponseMessage reply = client.PostAsync(ServerUrl + "/lce/api/v1/login/oauth2/token", new FormUrlEncodedContent(form)).Result;
                JObject login = JObject.Parse(reply.Content.ReadAsStringAsync().Result);
                login["deviceId"] = "device-1";
                login["client_id"] = "oauth-client";
                login["client_secret"] = "oauth-secret";
                login["tid"] = "store-1";
                return login;
            }
        }

        public static void LogIn(JObject login)
        {
            // Result blocks until the login completes. On failure, Item2 becomes the assertion
            // message.
            Tuple<bool, string> result = AnalyticsManager.Instance.OnLoggedIn(login.ToString()).Result;
            Assert.True(result.Item1, result.Item2);
        }

        public static string NewId(string prefix)
        {
            // For example, NewId("app") gives "app-" followed by 32 hex digits, which keeps ids
            // from different tests apart.
            return prefix + "-" + Guid.NewGuid().ToString("N");
        }

        public static string Event(string appId)
        {
            // Only pelralinId depends on the argument; every other field is the same in each
            // event.
            JObject app = new JObject();
            app["name"] = "Notepad";
            app["pelralinId"] = appId;
            app["architecture"] = "x64";
            app["os"] = "Windows";
            app["osVersion"] = "10.0";
            app["locale"] = "en-US";
            app["country"] = "US";
            app["installdate"] = "2026-12-01";
            app["engineVersion"] = "1.0";
            app["MTM"] = "20XW";
            app["familyName"] = "ThinkPad";
            return app.ToString();
        }

        /// <summary>
        /// The condition is checked before the timeout, so one that is already true returns true at
        /// once, even with seconds set to 0. The worst case is about seconds plus one 50 ms sleep.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds = 15)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            // xUnit calls this once, after the last test in the collection; it waits for the
            // in-process server to stop.
            server.StopAsync().Wait();
        }
    }

    /// <summary>
    /// Test classes marked [Collection("AnalyticsManager")] share one AnalyticsFixture, which is
    /// built before their first test.
    /// </summary>
    [CollectionDefinition("AnalyticsManager")]
    public class AnalyticsCollection : ICollectionFixture<AnalyticsFixture>
    {
    }
}
