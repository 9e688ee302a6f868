/*
 * Internal interface, since it has no access modifier, declaring partner operations over the
 * Token, User and Analytic models: login, logout, token validation, creating and sending
 * analytics, and hardware info. Results come back as tuples or SendEventResult, four of six
 * wrapped in Task.
 */
using System;

using System.Threading.Tasks;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Management;
using NLog;

using Peldelia.Models;

namespace Peldelia.Services
{
    interface IPartnerService
    {
        Tuple<bool, string, Token> HandleUserLogin(string clientId, string json);
        Task<Tuple<bool, string, Defines.ServerResult>> HandleUserLogOut(Token token, bool deleteUserHistory);
        Task<Tuple<bool, string, Token, bool>> IsUserTokenValid(Token token);

        Task<Tuple<bool, string, Analytic>> CreateAnalyticAsync(Token token, User user, String json);
        Task<SendEventResult> SendAnalytic(Token token, Analytic analytic);

        Tuple<bool, string, String> GetHardwareInfo(string partner);
    }
}
