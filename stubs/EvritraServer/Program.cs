// Stand-in for the Evritra analytics partner's server: the OAuth2 token route (the host's password sign-in
// and the refresh that EvritraService makes) and the event upload route, with its state in memory.
// Start: dotnet run --project stubs/EvritraServer -- --urls http://127.0.0.1:5080 [--TokenLifetime SECONDS]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace EvritraServer
{
    public class Program
    {
        private class Grant
        {
            public string User { get; set; }
            public string ClientId { get; set; }
            public DateTime Expires { get; set; }
        }

        private readonly ConcurrentDictionary<string, Grant> accessTokens = new ConcurrentDictionary<string, Grant>();
        private readonly ConcurrentDictionary<string, Grant> refreshTokens = new ConcurrentDictionary<string, Grant>();
        private readonly int tokenLifetime;

        private Program(int tokenLifetimeSeconds)
        {
            this.tokenLifetime = tokenLifetimeSeconds;
        }

        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
            Program server = new Program(builder.Configuration.GetValue("TokenLifetime", 3600));
            WebApplication app = builder.Build();
            app.MapPost("/lce/api/v1/login/oauth2/token", server.Token);
            app.MapPost("/lce/lae/applications", server.Applications);
            return app;
        }

        public static void Main(string[] args)
        {
            Build(args).Run();
        }

        private async Task<IResult> Token(HttpRequest request)
        {
            if (!request.HasFormContentType)
            {
                return Results.Text("form fields expected", statusCode: 400);
            }
            IFormCollection form = await request.ReadFormAsync();
            string clientId = form["client_id"];
            // In this stub, any non-empty client_secret passes, because it keeps no client
            // registry. A real OAuth2 token server checks the secret against the registered
            // client.
            if (string.IsNullOrEmpty(clientId) || string.IsNullOrEmpty(form["client_secret"]))
            {
                return Results.Text("client_id and client_secret are required", statusCode: 400);
            }

            Grant grant;
            switch ((string)form["grant_type"])
            {
                case "password":
                    string user = form["username"];
                    // In this stub, any non-empty password signs the user in. A real password
                    // grant checks the password against the user's account.
                    if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(form["password"]))
                    {
                        return Results.Text("username and password are required", statusCode: 400);
                    }
                    Tuple<string, string> signIn = Issue(user, clientId);
                    return Results.Json(new { access_token = signIn.Item1, refresh_token = signIn.Item2, userId = user });
                case "refresh_token":
                    string refreshToken = form["refresh_token"];
                    if (string.IsNullOrEmpty(refreshToken) || !refreshTokens.TryGetValue(refreshToken, out grant)
                        || grant.ClientId != clientId || !refreshTokens.TryRemove(refreshToken, out grant))
                    {
                        return Results.Json(new { error = "invalid_grant" }, statusCode: 400);
                    }
                    Tuple<string, string> refresh = Issue(grant.User, clientId);
                    return Results.Json(new { access_token = refresh.Item1, refresh_token = refresh.Item2 });
                default:
                    return Results.Text("unsupported grant_type", statusCode: 400);
            }
        }

        private Tuple<string, string> Issue(string user, string clientId)
        {
            string accessToken = Guid.NewGuid().ToString("N");
            string refreshToken = Guid.NewGuid().ToString("N");
            accessTokens[accessToken] = new Grant() { User = user, ClientId = clientId, Expires = DateTime.UtcNow.AddSeconds(tokenLifetime) };
            refreshTokens[refreshToken] = new Grant() { User = user, ClientId = clientId };
            return Tuple.Create(accessToken, refreshToken);
        }

        private async Task<IResult> Applications(HttpRequest request)
        {
            string authorization = request.Headers.Authorization;
            Grant grant;
            if (authorization == null || !authorization.StartsWith("Bearer ")
                || !accessTokens.TryGetValue(authorization.Substring(7), out grant) || grant.Expires < DateTime.UtcNow)
            {
                return Results.Text("invalid or expired access token", statusCode: 401);
            }

            string appId;
            try
            {
                string body = await new StreamReader(request.Body).ReadToEndAsync();
                JsonNode update = JsonNode.Parse(body)["AppUpdate"];
                if ((string)update["clientid"] != grant.User)
                {
                    return Results.Text("AppUpdate.clientid is not the token's user", statusCode: 400);
                }
                appId = (string)update["Applications"][0]["app_id"];
            }
            catch (Exception ex)
            {
                return Results.Text("invalid event, " + ex.Message, statusCode: 400);
            }
            if (string.IsNullOrEmpty(appId))
            {
                return Results.Text("AppUpdate.Applications[0].app_id is required", statusCode: 400);
            }

            Console.WriteLine("event accepted: user {0}, app_id {1}", grant.User, appId);
            return Results.Ok();
        }
    }
}
