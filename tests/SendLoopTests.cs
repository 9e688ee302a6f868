/*
 * Tests the background send loop and the token refresh against the partner server that
 * AnalyticsFixture hosts. fixture.Responder decides how that server answers: Offline between
 * tests, null for its normal replies, or a delegate a test sets. Tests usually queue an event
 * while offline, then set Responder to null and poll IsAnalyticsQueueEmpty until the loop has
 * handled the event. Send results are read once through GetSendEventResultsAsync, so the
 * constructor reads any leftovers and each test sees only its own results.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;
using Peldelia;
using Peldelia.Models;
using Xunit;

namespace Backend.Tests
{
    // The send loop and the calls that talk to the partner, against the in-process Evritra stand-in.
    [Collection("AnalyticsManager")]
    public class SendLoopTests : IDisposable
    {
        private readonly AnalyticsFixture fixture;

        public SendLoopTests(AnalyticsFixture fixture)
        {
            this.fixture = fixture;
            // Reading the results empties them, so results left by earlier tests in the collection
            // don't reach this test.
            AnalyticsManager.Instance.GetSendEventResultsAsync().Wait();
        }

        public void Dispose()
        {
            // Going back to Offline keeps the next test's events queued until that test sets a
            // Responder itself.
            fixture.Responder = AnalyticsFixture.Offline;
        }

        private string StoredAccessToken()
        {
            using (DatabaseContext db = new DatabaseContext(fixture.DbPath))
            {
                return db.Tokens.Single().UserToken;
            }
        }

        private static JArray TakeResults()
        {
            Tuple<bool, string, string> results = AnalyticsManager.Instance.GetSendEventResultsAsync().Result;
            Assert.True(results.Item1, results.Item2);
            // An empty string means there are no results, and JArray.Parse would throw on it.
            return (results.Item3 == "") ? new JArray() : JArray.Parse(results.Item3);
        }

        private string QueueOnline(JObject login, string appId)
        {
            AnalyticsFixture.LogIn(login);
            Assert.True(AnalyticsManager.Instance.LogAnaltyicAsync(AnalyticsFixture.Event(appId)).Result.Item1);
            // The event was queued while the server was offline, and this line brings the server
            // online.
            fixture.Responder = null;
            Assert.True(AnalyticsFixture.WaitFor(() => AnalyticsManager.Instance.IsAnalyticsQueueEmpty().Item3));
            return appId;
        }

        [Fact]
        public void IsUserTokenValid_RefreshesAndStoresTheToken()
        {
            JObject login = fixture.SignIn(AnalyticsFixture.NewId("user"));
            AnalyticsFixture.LogIn(login);

            // The items are success, error, logged-in and online. A refresh stores a new access
            // token, and a second call still reports the user as logged in.
            Assert.Equal(Tuple.Create(true, "", true, true), AnalyticsManager.Instance.IsUserTokenValid().Result);
            Assert.NotEqual((string)login["access_token"], StoredAccessToken());
            Assert.Equal(Tuple.Create(true, "", true, true), AnalyticsManager.Instance.IsUserTokenValid().Result);

            // a refresh token that the partner refuses: online, no longer logged in, and the stored token is left as it was
            login["refresh_token"] = "revoked";
            AnalyticsFixture.LogIn(login);
            Assert.Equal(Tuple.Create(true, "", false, true), AnalyticsManager.Instance.IsUserTokenValid().Result);
            Assert.Equal((string)login["access_token"], StoredAccessToken());
        }

        [Fact]
        public void SendLoop_SendsEvent_ResultsAreReadOnce()
        {
            string appId = QueueOnline(fixture.SignIn(AnalyticsFixture.NewId("user")), AnalyticsFixture.NewId("app"));

            Assert.False(AnalyticsManager.Instance.NeedToSendAnalytic(appId).Item3);
            JObject result = (JObject)TakeResults().Single();
            Assert.Equal(appId, (string)result["PelralinId"]);
            Assert.True((bool)result["SentOK"]);
            Assert.Equal((int)HttpStatusCode.OK, (int)result["ServerReplyCode"]);
            Assert.Contains(appId, (string)result["EventJson"]);
            Assert.Empty(TakeResults());
        }

        [Fact]
        public void SendLoop_EventRefusedWith400_IsLoggedAsSentAndRemoved()
        {
            // the login names another user than the token's: the partner refuses the event as bad data
            JObject login = fixture.SignIn(AnalyticsFixture.NewId("user"));
            login["userId"] = AnalyticsFixture.NewId("someone-else");
            string appId = QueueOnline(login, AnalyticsFixture.NewId("app"));

            // A 400 reply still counts as handled, so the app no longer needs sending and its
            // result shows SentOK false.
            Assert.False(AnalyticsManager.Instance.NeedToSendAnalytic(appId).Item3);
            JObject result = (JObject)TakeResults().Single();
            Assert.False((bool)result["SentOK"]);
            Assert.Equal((int)HttpStatusCode.BadRequest, (int)result["ServerReplyCode"]);
        }

        [Fact]
        public void SendLoop_ExpiredToken_IsRefreshedAndTheEventSent()
        {
            JObject login = fixture.SignIn(AnalyticsFixture.NewId("user"));
            AnalyticsFixture.LogIn(login);
            string appId = AnalyticsFixture.NewId("app");
            AnalyticsManager.Instance.LogAnaltyicAsync(AnalyticsFixture.Event(appId)).Wait();
            // The sleep goes 200 ms past the token lifetime, so the stored token has expired
            // before the server goes online.
            Thread.Sleep(AnalyticsFixture.TokenLifetimeSeconds * 1000 + 200);
            fixture.Responder = null;

            Assert.True(AnalyticsFixture.WaitFor(() => AnalyticsManager.Instance.IsAnalyticsQueueEmpty().Item3));
            // The loop refreshes the token before sending, and it stores the new token.
            Assert.NotEqual((string)login["access_token"], StoredAccessToken());
            JObject result = (JObject)TakeResults().Single();
            Assert.True((bool)result["SentOK"]);
            Assert.Equal(appId, (string)result["PelralinId"]);
        }

        [Fact]
        public void SendLoop_TokenThePartnerRefuses_LogsTheUserOut()
        {
            JObject login = fixture.SignIn(AnalyticsFixture.NewId("user"));
            login["access_token"] = "revoked";
            login["refresh_token"] = "revoked";
            AnalyticsFixture.LogIn(login);
            AnalyticsManager.Instance.LogAnaltyicAsync(AnalyticsFixture.Event(AnalyticsFixture.NewId("app"))).Wait();
            fixture.Responder = null;

            // When the partner refuses both tokens, the loop logs the user out and records no send
            // result.
            Assert.True(AnalyticsFixture.WaitFor(() => !AnalyticsManager.Instance.IsUserLoggedIn().Item3));
            Assert.Empty(TakeResults());
        }

        [Fact]
        public void SendLoop_ServerErrors_RetriedWithBackOff_ThenDropped()
        {
            int attempts = 0;
            string appId = AnalyticsFixture.NewId("app");
            AnalyticsFixture.LogIn(fixture.SignIn(AnalyticsFixture.NewId("user")));
            AnalyticsManager.Instance.LogAnaltyicAsync(AnalyticsFixture.Event(appId)).Wait();
            Stopwatch watch = Stopwatch.StartNew();
            // Every request fails with 500, and the count includes the first attempt and each
            // retry.
            fixture.Responder = async context =>
            {
                Interlocked.Increment(ref attempts);
                context.Response.StatusCode = 500;
                await context.Response.WriteAsync("server error");
            };

            Assert.True(AnalyticsFixture.WaitFor(() => AnalyticsManager.Instance.IsAnalyticsQueueEmpty().Item3));
            // The count is one first attempt plus MAX_RETRIES retries, after which the event
            // leaves the queue.
            Assert.Equal(Defines.MAX_RETRIES + 1, attempts);
            // The waits between attempts together take at least 15 times DELAY_SERVER_ERROR.
            Assert.True(watch.ElapsedMilliseconds >= Defines.DELAY_SERVER_ERROR * 15);
            // The dropped event was never sent, so the app still needs sending, and its result
            // keeps the server's code and body.
            Assert.True(AnalyticsManager.Instance.NeedToSendAnalytic(appId).Item3);
            JObject result = (JObject)TakeResults().Single();
            Assert.Equal(500, (int)result["ServerReplyCode"]);
            Assert.Equal("server error", (string)result["ErrorText"]);
        }

        [Fact]
        public void OnLogOut_ClearsTheSentLogOnlyWithUserHistory()
        {
            JObject login = fixture.SignIn(AnalyticsFixture.NewId("user"));
            string appId = QueueOnline(login, AnalyticsFixture.NewId("app"));

            // Logout with false keeps the log of sent events, so after logging in again the app
            // still needs no sending.
            Assert.Equal(Tuple.Create(true, ""), AnalyticsManager.Instance.OnLogOut(false).Result);
            AnalyticsFixture.LogIn(login);
            Assert.False(AnalyticsManager.Instance.NeedToSendAnalytic(appId).Item3);

            // Logout with true clears that log, so the same app needs sending again.
            Assert.Equal(Tuple.Create(true, ""), AnalyticsManager.Instance.OnLogOut(true).Result);
            Assert.False(AnalyticsManager.Instance.IsUserLoggedIn().Item3);
            AnalyticsFixture.LogIn(login);
            Assert.True(AnalyticsManager.Instance.NeedToSendAnalytic(appId).Item3);
        }
    }
}
