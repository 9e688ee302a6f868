/*
 * Tests the AnalyticsManager singleton through its public calls, using the shared AnalyticsFixture
 * for the database path, a log folder and signed-in login replies. The class is in the
 * "AnalyticsManager" xunit collection, as SendLoopTests is, so the two classes share one fixture
 * instance and their tests run one at a time against the same manager state. Most tests log in a
 * freshly named user with LogIn(SignIn(...)) and then call one manager method. Each test then
 * checks the returned tuple, whose items are a success flag, an error text and sometimes a value,
 * or reads the rows back through a DatabaseContext opened on fixture.DbPath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json.Linq;
using Peldelia;
using Peldelia.Models;
using Xunit;

namespace Backend.Tests
{
    [Collection("AnalyticsManager")]
    public class AnalyticsManagerTests
    {
        /// <summary>
        /// xunit injects one AnalyticsFixture for the whole collection, so the manager's Init
        /// results it records are shared by every test here.
        /// </summary>
        private readonly AnalyticsFixture fixture;

        public AnalyticsManagerTests(AnalyticsFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void Init_RejectsUnsupportedPartner_ThenCreatesDatabase()
        {
            // The fixture records two Init calls in order: one with an unsupported partner, which
            // is refused with this text, and a later one that succeeds and creates the database
            // file.
            Assert.Equal("Error partner, nosuchpartner is not supported.", fixture.UnsupportedPartnerError);
            Assert.True(fixture.InitOK);
            Assert.True(File.Exists(fixture.DbPath));
        }

        [Theory]
        [InlineData("", "evritra", "x.db", "Error client id is missing from init call.")]
        [InlineData("host-app", "", "x.db", "Error partner name is missing from init call.")]
        [InlineData("host-app", "evritra", "", "Error db path is missing from init call.")]
        public void Init_ChecksItsArguments(string clientId, string partner, string dbPath, string expected)
        {
            string error = "";
            // Each data row leaves exactly one of the three required arguments empty, and the
            // expected text names that argument; logging is off so these calls write no log.
            Assert.False(AnalyticsManager.Instance.Init(clientId, partner, dbPath, fixture.Folder, Logger.LoggingMode.LOGGING_OFF, ref error));
            Assert.Equal(expected, error);
        }

        [Fact]
        public void OnLoggedIn_StoresTheLogin()
        {
            string user = AnalyticsFixture.NewId("user");
            JObject login = fixture.SignIn(user);
            AnalyticsFixture.LogIn(login);

            using (DatabaseContext db = new DatabaseContext(fixture.DbPath))
            {
                // Single() asserts there is exactly one token row after this login, even though
                // earlier tests logged in other users, so a login must leave only the new user's
                // token.
                Token token = db.Tokens.Single();
                Assert.Equal(user, token.PartnerUserId);
                Assert.Equal((string)login["access_token"], token.UserToken);
                Assert.Equal("store-1", token.StoreTid);
                // Besides the token, the login leaves a user row that pairs the partner's user id
                // with the client id "host-app".
                Assert.True(db.Users.Any(record => record.PartnerClientId == user && record.ClientId == "host-app"));
            }
        }

        [Fact]
        public void StoredRecords_HashWithTheirFieldsUnset()
        {
            // Adding default instances runs each type's GetHashCode with every field unset, and a
            // count of 5 shows that no two of them were taken as equal.
            HashSet<object> records = new HashSet<object> { new Token(), new User(), new Analytic(), new EventSent(), new SendEventResult() };
            Assert.Equal(5, records.Count);
        }

        [Fact]
        public void OnLoggedIn_RefusesBadOrIncompleteJson()
        {
            // Text that isn't JSON fails in the parse step, and the error text starts with the
            // name of that step.
            Tuple<bool, string> notJson = AnalyticsManager.Instance.OnLoggedIn("not json").Result;
            Assert.False(notJson.Item1);
            Assert.StartsWith("ParseReplyTokens error", notJson.Item2);

            JObject login = fixture.SignIn(AnalyticsFixture.NewId("user"));
            // A well-formed reply without client_secret gets past parsing, and the error names the
            // missing field as OAuthClientSecret.
            login.Remove("client_secret");
            Tuple<bool, string> incomplete = AnalyticsManager.Instance.OnLoggedIn(login.ToString()).Result;
            Assert.False(incomplete.Item1);
            Assert.Equal("Error OAuthClientSecret field is missing", incomplete.Item2);
        }

        [Fact]
        public void IsUserLoggedIn_FollowsLoginAndLogout()
        {
            AnalyticsFixture.LogIn(fixture.SignIn(AnalyticsFixture.NewId("user")));
            // The third item is the logged-in flag, and it is reported while the call itself still
            // succeeds.
            Assert.Equal(Tuple.Create(true, "", true), AnalyticsManager.Instance.IsUserLoggedIn());

            Assert.True(AnalyticsManager.Instance.OnLogOut(false).Result.Item1);
            Assert.Equal(Tuple.Create(true, "", false), AnalyticsManager.Instance.IsUserLoggedIn());
            // A second logout with nobody logged in fails, and the error says so.
            Assert.Equal(Tuple.Create(false, "Error, there is no logged in user."), AnalyticsManager.Instance.OnLogOut(false).Result);
        }

        [Fact]
        public void LogAnaltyicAsync_QueuesProtectedAppUpdateEvent()
        {
            string user = AnalyticsFixture.NewId("user");
            string appId = AnalyticsFixture.NewId("app");
            AnalyticsFixture.LogIn(fixture.SignIn(user));

            // Queuing needs a logged-in user: the stored record takes its partner id and the
            // AppUpdate fields from that login.
            Assert.Equal(Tuple.Create(true, ""), AnalyticsManager.Instance.LogAnaltyicAsync(AnalyticsFixture.Event(appId)).Result);

            using (DatabaseContext db = new DatabaseContext(fixture.DbPath))
            {
                Analytic analytic = db.Analytics.Single(record => record.PokkiId == appId);
                Assert.Equal(user, analytic.PartnerId);
                // EventJsonData, read as UTF-8 text, doesn't contain the AppUpdate key, while
                // EventJson wraps the event in an AppUpdate object, as the next lines check.
                Assert.DoesNotContain("AppUpdate", Encoding.UTF8.GetString(analytic.EventJsonData));
                JObject update = (JObject)JObject.Parse(analytic.EventJson)["AppUpdate"];
                Assert.Equal(user, (string)update["clientid"]);
                Assert.Equal("store-1", (string)update["store"]);
                Assert.Equal("20XW", (string)update["MTM"]);
                Assert.Equal(appId, (string)update["Applications"][0]["app_id"]);
                Assert.Equal("Notepad", (string)update["Applications"][0]["appNameSystem"]);
            }
        }

        [Fact]
        public void LogAnaltyicAsync_RefusesWithoutLoginOrAppId()
        {
            AnalyticsFixture.LogIn(fixture.SignIn(AnalyticsFixture.NewId("user")));
            JObject noId = JObject.Parse(AnalyticsFixture.Event("unused"));
            // The event names its app with the key "pelralinId", but the error text calls the
            // field PokkiId.
            noId.Remove("pelralinId");
            Assert.Equal(Tuple.Create(false, "Error PokkiId field is missing"), AnalyticsManager.Instance.LogAnaltyicAsync(noId.ToString()).Result);

            // After logout, the same call is refused before the event is read.
            AnalyticsManager.Instance.OnLogOut(false).Wait();
            Assert.Equal(Tuple.Create(false, "Error user is not logged in."), AnalyticsManager.Instance.LogAnaltyicAsync(AnalyticsFixture.Event("app")).Result);
        }

        [Fact]
        public void NeedToSendAnalytic_TrueUntilQueued()
        {
            string appId = AnalyticsFixture.NewId("app");
            AnalyticsFixture.LogIn(fixture.SignIn(AnalyticsFixture.NewId("user")));
            // An app with nothing queued or sent needs sending, and queuing one event for it makes
            // the answer false.
            Assert.Equal(Tuple.Create(true, "", true), AnalyticsManager.Instance.NeedToSendAnalytic(appId));

            AnalyticsManager.Instance.LogAnaltyicAsync(AnalyticsFixture.Event(appId)).Wait();
            Assert.Equal(Tuple.Create(true, "", false), AnalyticsManager.Instance.NeedToSendAnalytic(appId));
            // An empty id fails with its own error and a false third item.
            Assert.Equal(Tuple.Create(false, "Error pokkiID is not valid.", false), AnalyticsManager.Instance.NeedToSendAnalytic(""));
        }

        [Fact]
        public void IsAnalyticsQueueEmpty_FalseOnceAnEventIsQueued()
        {
            AnalyticsFixture.LogIn(fixture.SignIn(AnalyticsFixture.NewId("user")));
            // Right after a new login the queue is expected to be empty, and one queued event
            // makes it non-empty.
            Assert.Equal(Tuple.Create(true, "", true), AnalyticsManager.Instance.IsAnalyticsQueueEmpty());

            AnalyticsManager.Instance.LogAnaltyicAsync(AnalyticsFixture.Event(AnalyticsFixture.NewId("app"))).Wait();
            Assert.Equal(Tuple.Create(true, "", false), AnalyticsManager.Instance.IsAnalyticsQueueEmpty());
        }

        [Fact]
        public void GetHardwareInfo_HashesBoardAndBiosSerials()
        {
            string dmi = Path.Combine(fixture.Folder, "dmi");
            Directory.CreateDirectory(dmi);
            File.WriteAllText(Path.Combine(dmi, "board_serial"), "BOARD-123\n");
            File.WriteAllText(Path.Combine(dmi, "product_serial"), "BIOS-456\n");
            // GetHardwareInfo reads the board_serial and product_serial files from the folder
            // named by DMI_ID_FOLDER.
            Environment.SetEnvironmentVariable("DMI_ID_FOLDER", dmi);
            try
            {
                Tuple<bool, string, string> result = AnalyticsManager.Instance.GetHardwareInfo();
                Assert.True(result.Item1, result.Item2);
                JObject info = (JObject)JObject.Parse(result.Item3)["evritra"];
                // The expected values are hashes of "BOARD-123" and "BIOS-456" without the
                // trailing newline, so the values read from the files must be trimmed before
                // hashing.
                Assert.Equal(Helpers.GetHash("BOARD-123"), (string)info["serialNumber"]);
                Assert.Equal(Helpers.GetHash("BIOS-456"), (string)info["smBIOSData"]);
            }
            finally
            {
                // This is reset in finally so later tests read the default folder even if an
                // assertion fails.
                Environment.SetEnvironmentVariable("DMI_ID_FOLDER", null);
            }
        }
    }
}
