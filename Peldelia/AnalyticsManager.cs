/*
 * Keeps a process-wide queue of analytics events in a local database opened through
 * DatabaseContext at the configured path, and forwards them to a partner service chosen by partner
 * name. Init must run first: it stores the client id, partner name and database path, checks that
 * the partner is supported, creates the database and starts a background send loop. Login stores a
 * token and user record, LogAnaltyicAsync queues Analytic rows, and the loop sends the queued rows
 * and records each outcome in EventsSent and SendEventResults. The host later drains those results
 * with GetSendEventResultsAsync. The public API calls other than Init report their outcome as a
 * tuple that starts with a success flag and error text, and they catch and log exceptions instead
 * of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Peldelia.Models;

using System.Runtime.ConstrainedExecution;

using Newtonsoft.Json;

using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Internal;
using Microsoft.EntityFrameworkCore.Sqlite;

namespace Peldelia
{
    /// <summary>
    /// Shares the three configuration fields between the API callers and the background loop
    /// started by Init. Every database access opens its own short-lived DatabaseContext, so no
    /// context or tracked entity is shared between calls.
    /// </summary>
    public class AnalyticsManager
    {
        /// <summary>
        /// Volatile so that a thread reading the instance outside the lock in Instance sees a fully
        /// constructed object.
        /// </summary>
        private static volatile AnalyticsManager _instance;
        private static object syncRoot = new Object();

        /// <summary>
        /// Starts empty. Several methods treat an empty value here, or in the two fields below, as
        /// a sign that Init has not been called yet.
        /// </summary>
        private volatile string DBPath = "";
        private volatile string PartnerName = "";
        private volatile string AppExplorerClientId = "";

        /// <summary>
        /// Private so that instances can only be created through Instance. The constructor also
        /// changes process-wide state: it registers an assembly resolver on the current AppDomain
        /// and adjusts the static ServicePointManager protocol flags, which affect every HTTP
        /// client in the process.
        /// </summary>
        private AnalyticsManager()
        {
            DBPath = "";
            AppExplorerClientId = "";
            PartnerName = "";

            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            // If TLS 1.2 is already enabled, the current flags are kept with SSL 3 and TLS 1.0
            // masked out, so Tls|Tls11|Tls12 becomes Tls11|Tls12. Otherwise the flags are replaced
            // outright with TLS 1.1 and 1.2.
            if ((ServicePointManager.SecurityProtocol & SecurityProtocolType.Tls12) == SecurityProtocolType.Tls12)
            {
                // remove the older SSL 3 and TLS 1.0 protocols
                ServicePointManager.SecurityProtocol = ((ServicePointManager.SecurityProtocol & ~SecurityProtocolType.Ssl3) & ~SecurityProtocolType.Tls);
            }
            else
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string assemblyDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            string[] stArray = args.Name.Split(',');

            if (stArray.Count()>0)
            {
                string dllToLoad = Path.Combine(assemblyDir, stArray[0] + ".dll");
                if (!File.Exists(dllToLoad))
                {
                    // try loading the 32 bit dll
                    dllToLoad = Path.Combine(assemblyDir, "x86", stArray[0] + ".dll");
                    
                    if (!File.Exists(dllToLoad))
                    {
                        // try loading the 64 bit dll
                        dllToLoad = Path.Combine(assemblyDir, "x64", stArray[0] + ".dll");
                    }
                }

                if (File.Exists(dllToLoad))
                {
                    Logger.Instance.DebugMessage("NORVIVEX resolve dll, " + dllToLoad);
                    // LoadFrom loads the file from the candidate path that was found, which is the
                    // first of the three locations that exists.
                    return Assembly.LoadFrom(dllToLoad);
                }
                else
                {
                    Logger.Instance.ErrorMessage("NORVIVEX could not resolve dll, " + Path.Combine(assemblyDir, "x86", stArray[0] + ".dll"));
                }
            }

            return null;
        }

        /// <summary>
        /// Double-checked locking. The outer null test avoids taking the lock on every access. The
        /// inner test stops two threads that both saw null from each constructing an instance,
        /// which would register the assembly resolver twice.
        /// </summary>
        public static AnalyticsManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null)
                            _instance = new AnalyticsManager();
                    }
                }

                return _instance;
            }
        }

        /// <summary>
        /// Fails on the first missing argument, checked in the order client id, partner name,
        /// database path. The values are stored before the partner check, so the fields remain set
        /// when the partner turns out to be unsupported. Exceptions are reported through error with
        /// a false result.
        /// </summary>
        public bool Init(
            string appExplorerClientId,
            string partnerName,
            string dbPath,            
            string loggingPath,
            Logger.LoggingMode logMode, 
            ref string error)
        {
            bool bOK = true;

            try
            {
                if (string.IsNullOrEmpty(appExplorerClientId))
                {
                    error = "Error client id is missing from init call.";
                    return false;
                }
                if (string.IsNullOrEmpty(partnerName))
                {
                    error = "Error partner name is missing from init call.";
                    return false;
                }
                if (string.IsNullOrEmpty(dbPath))
                {
                    error = "Error db path is missing from init call.";
                    return false;
                }

                AppExplorerClientId = appExplorerClientId;
                DBPath = dbPath;
                PartnerName = partnerName;

                // validate partner name is supported
                if (Services.ServiceFactory.GetPartnerService(PartnerName) == null)
                {
                    error = string.Format("Error partner, {0} is not supported.", PartnerName);
                    Logger.Instance.DebugMessage(error);
                    return false;
                }

                // The logger is only initialized after the partner check, once the arguments have
                // been accepted.
                Logger.Instance.Initialize(loggingPath, logMode, "HostAppServiceEvents");

                // create database if it does not already exist
                using (var db = new DatabaseContext(DBPath))
                {
                    // EnsureCreated creates the database and its schema only when the database
                    // does not exist yet. It leaves an existing database unchanged.
                    db.Database.EnsureCreated();
                }

                // Starts the send loop on the thread pool without awaiting it. Each call to Init
                // that gets this far starts another loop.
                Task.Run(() => SendAnalyticsThread());

                Logger.Instance.DebugMessage("NORVIVEX initialized successfully.");
            }
            catch (Exception exc)
            {
                error = string.Format("Init error, {0}", exc.Message);
                Logger.Instance.ErrorMessage(error);
                bOK = false;
            }

            return bOK;
        }


        /// <summary>
        /// Returns the user row that belongs to the stored token, matched on client id, partner
        /// name, and PartnerClientId equal to the token's PartnerUserId. It returns null when there
        /// is no token, when no row matches, or when an error occurs, which is logged and not
        /// rethrown.
        /// </summary>
        private Models.User LoadLoggedInUserRecord()
        {
            Models.User result = null;
            try
            {
                Models.Token token = LoadTokenRecord();
                if (token != null)
                {
                    List<Models.User> users = new List<Models.User>();

                    using (var db = new DatabaseContext(DBPath))
                    {
                        users = db.Users.Where(user => (user.ClientId == AppExplorerClientId) && (user.PartnerName == PartnerName) && (user.PartnerClientId==token.PartnerUserId)).ToList();
                    }
                    if (users.Count > 0)
                    {
                        // should only ever have one record here
                        result = users[0];
                    }
                }                
            }
            catch (Exception exc)
            {
                Logger.Instance.ErrorMessage(string.Format("LoadLoggedInUserRecord error, {0}", exc.Message));
            }
            return result;
        }

        /// <summary>
        /// Tokens are filtered only by client id. Callers treat a null result as "not logged in".
        /// Database errors are logged here and also produce null, so callers cannot tell a failure
        /// apart from a missing token.
        /// </summary>
        private Models.Token LoadTokenRecord()
        {
            Models.Token result = null;
            try
            {
                List<Models.Token> tokens = new List<Models.Token>();

                using (var db = new DatabaseContext(DBPath))
                {
                    tokens = db.Tokens.Where(token => (token.ClientId == AppExplorerClientId)).ToList();
                }
                if (tokens.Count > 0)
                {
                    // should only ever have one record here
                    result = tokens[0];
                }                
            }
            catch (Exception exc)
            {
                Logger.Instance.ErrorMessage(string.Format("LoadTokenRecord error, {0}", exc.Message));
            }
            return result;
        }

        /// <summary>
        /// Selects a queued analytic for the token's client id and partner user. No ordering is
        /// applied, so the database decides which matching row comes first. Returns null when the
        /// queue is empty or the query fails.
        /// </summary>
        private Models.Analytic GetNextAnalyticEvent(Models.Token token)
        {
            Models.Analytic result = null;
            try
            {
                using (var db = new DatabaseContext(DBPath))
                {
                    result = db.Analytics.Where(analytic => (analytic.ClientId == token.ClientId)
                    && (analytic.PartnerId == token.PartnerUserId)
                    )
                    .FirstOrDefault();
                }
            }
            catch (Exception exc)
            {
                Logger.Instance.ErrorMessage(string.Format("GetNextAnalyticEvent error, {0}", exc.Message));
            }
            return result;
        }

        #region Analytic Manager API


        /// <summary>
        /// The partner service turns the login JSON into a token. On success, that token replaces
        /// the stored one, and a user record is created for it if none exists yet. The partner's
        /// success flag and error text are passed back unchanged.
        /// </summary>
        public async Task<Tuple<bool,string>> OnLoggedIn(string json)
        {
            string error = "";
            bool bOK = true;

            try
            {
                if (string.IsNullOrEmpty(PartnerName) || string.IsNullOrEmpty(AppExplorerClientId) || string.IsNullOrEmpty(DBPath))
                {
                    return new Tuple<bool, string>( false, "Error Init must be called before using this method");
                }

                // Init treats a null partner service as unsupported. If this call returns null,
                // the resulting exception is caught below and reported as a LoggedIn error.
                Tuple<bool, string, Token> partnerResult = Services.ServiceFactory.GetPartnerService(PartnerName).HandleUserLogin(AppExplorerClientId, json);
                bOK = partnerResult.Item1;
                error = partnerResult.Item2;
                Models.Token token = partnerResult.Item3;

                if ( bOK && (token!=null)) 
                {
                    // remove any existing recrods
                    using (var db = new DatabaseContext(DBPath))
                    {                        
                        // Removes every token row, whatever its client id, and saves before the
                        // new token is added. After this step the table holds exactly the one new
                        // token.
                        db.Tokens.RemoveRange(db.Tokens);
                        await db.SaveChangesAsync();

                        // replace
                        db.Tokens.Add(token);
                        await db.SaveChangesAsync();
                    }

                    if (bOK)
                    {
                        // create a user record if it does not alrerady exist
                        Models.User user = LoadLoggedInUserRecord();
                        // The lookup reads the token that was just saved. Because users are keyed
                        // by client id, partner name and partner user id, a repeated login by the
                        // same partner user reuses the existing row instead of adding another.
                        if (user == null)
                        {
                            user = new Models.User();
                            user.ClientId = AppExplorerClientId;
                            user.PartnerName = PartnerName;
                            user.PartnerClientId = token.PartnerUserId;

                            using (var db = new DatabaseContext(DBPath))
                            {
                                db.Users.Add(user);
                                await db.SaveChangesAsync();
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                error = string.Format("LoggedIn error, {0}", exc.Message);
                Logger.Instance.ErrorMessage(error);
                bOK = false;
            }

            return new Tuple<bool, string>(bOK, error);
        }

        /// <summary>
        /// Sends the logout to the partner using the stored token, then clears the local tokens.
        /// With deleteUserHistory set, it also clears the sent-event log. The partner's success
        /// flag and error text are what get returned, but the local token removal happens either
        /// way.
        /// </summary>
        public async Task<Tuple<bool, string>> OnLogOut(bool deleteUserHistory, bool canRetyToken = true)
        {
            bool bOK = true;
            string error = "";

            try
            {
                if (string.IsNullOrEmpty(PartnerName) || string.IsNullOrEmpty(AppExplorerClientId) || string.IsNullOrEmpty(DBPath))
                {
                    return new Tuple<bool, string>( false, "Error Init must be called before using this method" );
                }

                Models.Token token = LoadTokenRecord();
                if (token != null)
                {
                    Tuple<bool, string, Defines.ServerResult> result = await Services.ServiceFactory.GetPartnerService(PartnerName).HandleUserLogOut(token, deleteUserHistory);
                    bOK = result.Item1;
                    error = result.Item2;
                    // On a token error the token is refreshed once. The recursive call passes
                    // false for canRetyToken, so a second token error cannot trigger another
                    // refresh and the recursion stops after one retry.
                    if ((result.Item3 == Defines.ServerResult.TOKEN_ERROR) && (canRetyToken))
                    {
                        // we have a token error so try refreshing the user token. The logout process will re-run with the refreshed token.
                        Tuple<bool, string, bool, bool> upResult = await IsUserTokenValid();
                        bOK = upResult.Item1;
                        bool isLoggedIn = upResult.Item3;
                        if ( (bOK) && (isLoggedIn))
                        {
                            // run the logout process again
                            return await OnLogOut(deleteUserHistory, false);
                        }
                    }
                    
                    // remove any existing recrods
                    using (var db = new DatabaseContext(DBPath))
                    {
                        // This is reached whether the partner logout succeeded or failed, and also
                        // when the refresh reported the user as logged out. The user is therefore
                        // logged out locally in each of those cases.
                        db.Tokens.RemoveRange(db.Tokens);
                        await db.SaveChangesAsync();
                    }
                    // Clearing EventsSent makes NeedToSendAnalytic report previously sent ids as
                    // needing to be sent again, unless they are still waiting in the Analytics
                    // queue.
                    if (deleteUserHistory)
                    {
                        // remove any existing recrods
                        using (var db = new DatabaseContext(DBPath))
                        {
                            db.EventsSent.RemoveRange(db.EventsSent);
                            await db.SaveChangesAsync();
                        }
                    }                    
                }
                else
                {
                    // With no stored token there is nothing to log out, and the partner is not
                    // contacted.
                    bOK = false;
                    error = "Error, there is no logged in user.";
                }
            }
            catch (Exception exc)
            {
                error = string.Format("OnLogOut error, {0}", exc.Message);
                Logger.Instance.ErrorMessage(error);
                bOK = false;
            }

            return new Tuple<bool, string>(bOK, error);
        }

        /// <summary>
        /// Only checks whether a local token row exists; no server call is made. Since
        /// LoadTokenRecord handles its own errors, a database failure shows up here as bOK true
        /// with isLoggedIn false.
        /// </summary>
        public Tuple<bool, string, bool> IsUserLoggedIn()
        {
            bool bOK = true;
            string error = "";
            bool isLoggedIn = false;

            try
            {                
                Models.Token token = LoadTokenRecord();
                if (token != null)
                {
                    isLoggedIn = true;
                }
            }
            catch (Exception exc)
            {
                error = string.Format("IsUserLoggedIn error, {0}", exc.Message);
                Logger.Instance.ErrorMessage(error);
                bOK = false;
            }

            return new Tuple<bool, string, bool>(bOK, error, isLoggedIn);
        }

        /// <summary>
        /// Returns a tuple of ok, error, isLoggedIn and isOnline. The partner checks the stored
        /// token and may return a refreshed one. When there is no stored token, the result is ok
        /// with both flags false and no partner call is made.
        /// </summary>
        public async Task<Tuple<bool, string, bool, bool>> IsUserTokenValid()
        {
            bool bOK = true;
            string error = "";
            bool isLoggedIn = false;
            bool isOnline = false;

            try
            {
                if (string.IsNullOrEmpty(AppExplorerClientId) || string.IsNullOrEmpty(DBPath) )
                {
                    error = "Error Init must be called before using this method";
                    return new Tuple<bool, string, bool, bool>( false, error, isLoggedIn, isOnline );
                }

                Models.Token token = LoadTokenRecord();
                if ( token!=null)
                {
                    var partnerResult = await Services.ServiceFactory.GetPartnerService(PartnerName).IsUserTokenValid(token);
                    bOK = partnerResult.Item1;
                    error = partnerResult.Item2;
                    Models.Token refreshedToken = partnerResult.Item3;
                    isOnline = partnerResult.Item4;

                    // The refreshed token is written back only when it differs from the stored one
                    // according to Token.Equals.
                    if ( (bOK) && (refreshedToken != null) && (!refreshedToken.Equals(token)) )
                    {
                        // update the token
                        using (var db = new DatabaseContext(DBPath))
                        {
                            // Update attaches the detached token to this new context and marks it
                            // as modified, so the row it replaces is identified by the token's
                            // key.
                            db.Tokens.Update(refreshedToken);
                            await db.SaveChangesAsync();
                        }                        
                    }

                    // Being logged in requires both a successful check and a token returned by the
                    // partner. A null token from the partner counts as logged out even when the
                    // check itself succeeded.
                    isLoggedIn = ((bOK) && (refreshedToken != null));
                }
            }
            catch (Exception exc)
            {
                error = string.Format("IsUserTokenValid error, {0}", exc.Message);
                Logger.Instance.ErrorMessage(error);
                bOK = false;
            }
            
            return new Tuple<bool, string, bool, bool>(bOK, error, isLoggedIn, isOnline);
        }
        
        /// <summary>
        /// Only queues the event; nothing is sent here. The partner builds an Analytic from the
        /// JSON using the current token and user, and the row is added to the Analytics table,
        /// which the send loop drains later. Both the user and the token records must exist.
        /// </summary>
        public async Task<Tuple<bool, string>> LogAnaltyicAsync(string json)
        {
            bool bOK = true;
            string error = "";

            try
            {
                if (string.IsNullOrEmpty(AppExplorerClientId) || string.IsNullOrEmpty(DBPath))
                {
                    error = "Error Init must be called before using this method";
                    return new Tuple<bool, string>( false, error );
                }

                Models.User user = LoadLoggedInUserRecord();
                Models.Token token = LoadTokenRecord();

                if ( (user != null) && (token!=null ) )
                {
                    Tuple<bool, string, Analytic> result = await Services.ServiceFactory.GetPartnerService(PartnerName).CreateAnalyticAsync(token, user, json);
                    bOK = result.Item1;
                    error = result.Item2;
                    Analytic analytic = result.Item3;

                    if ( (bOK) && (analytic!=null) )
                    {
                        using (var db = new DatabaseContext(DBPath))
                        {
                            db.Analytics.Add(analytic);
                            await db.SaveChangesAsync();
                        }
                    }
                }
                else
                {                    
                    bOK = false;
                    error = "Error user is not logged in.";
                }
            }
            catch (Exception exc)
            {
                error = string.Format("LogAnaltyic error, {0}", exc.Message);
                Logger.Instance.ErrorMessage(error);
                bOK = false;
            }
            
            return new Tuple<bool, string>(bOK, error);
        }

        /// <summary>
        /// Reports whether an event id still has to be sent. Example: id A that is queued but not
        /// yet sent gives false, and after the loop sends it, its EventsSent row also gives false.
        /// Once the history is deleted and the queue no longer holds A, the result is true. The
        /// checks run in the order Init, id, token.
        /// </summary>
        public Tuple<bool, string, bool> NeedToSendAnalytic(string pokkiID)
        {
            bool bOK = true;
            string error = "";
            bool bNeedToSend = false;

            try
            {
                if (string.IsNullOrEmpty(AppExplorerClientId) || string.IsNullOrEmpty(DBPath) )
                {
                    bOK = false;
                    error = "Error Init must be called before using this method.";

                }
                else if (string.IsNullOrEmpty(pokkiID) )
                {
                    bOK = false;
                    error = "Error pokkiID is not valid.";
                }
                else
                {
                    Models.Token token = LoadTokenRecord();
                    if (token == null)
                    {
                        bOK = false;
                        error = "Error user is not logged in.";
                    }
                    else
                    {
                        bool eventFound = false;
                        using (var db = new DatabaseContext(DBPath))
                        {
                            // The sent-log test matches on client id and partner user. The queue
                            // test matches on client id only, so a queued row for any partner user
                            // of this client counts as found.
                            eventFound = db.EventsSent.Any(record => (record.PelralinId == pokkiID)
                                                        && (record.ClientId == AppExplorerClientId)
                                                        && (record.PartnerClientId == token.PartnerUserId)
                                                        )
                                                        || db.Analytics.Any(record => (record.PokkiId == pokkiID)
                                                        && (record.ClientId == AppExplorerClientId)
                                                        );
                        }

                        // if event record is not found then it hs not been sent to the server so we need to do so
                        bNeedToSend = (eventFound == false);
                    }
                }
            }
            catch (Exception exc)
            {
                bOK = false;
                error = string.Format("NeedToSendAnalytic error, {0}", exc.Message);
                Logger.Instance.ErrorMessage(error);
            }

            return new Tuple<bool, string, bool>(bOK, error, bNeedToSend);
        }

        /// <summary>
        /// Runs forever. On each pass the delay defaults to DELAY_NO_EVENT_FOUND, one queued
        /// analytic for the stored token is sent, and the delay is then chosen by the outcome. The
        /// partner service is resolved once when the loop starts. An exception inside a pass is
        /// logged and the loop continues, but because the wait sits inside the same try block, the
        /// exception skips it and the next pass starts at once.
        /// </summary>
        private async void SendAnalyticsThread()
        {
            int delay;

            Services.IPartnerService partner = Services.ServiceFactory.GetPartnerService(PartnerName);
                       
            try
            {
                while (true)
                {
                    try
                    {                        
                        delay = Defines.DELAY_NO_EVENT_FOUND;

                        Models.Token token = LoadTokenRecord();
                        if (token != null)
                        {
                            Analytic analytic = GetNextAnalyticEvent(token);
                            if (analytic != null)
                            {
                                Models.SendEventResult result = await partner.SendAnalytic(token, analytic);
                                // A BadRequest reply is handled like a success. The event is added
                                // to the sent log, its result is stored for the host to read, and
                                // it is removed from the queue, so it is never retried. The three
                                // changes are saved one after another in that order.
                                if ((result.ServerReplyCode == HttpStatusCode.BadRequest) || (result.SentOK))
                                {
                                    using (var db = new DatabaseContext(DBPath))
                                    {
                                        // add event to sent log
                                        Models.EventSent sent = new EventSent();
                                        sent.PelralinId = analytic.PokkiId;
                                        sent.ClientId = analytic.ClientId;
                                        sent.PartnerClientId = token.PartnerUserId;

                                        db.EventsSent.Add(sent);
                                        await db.SaveChangesAsync();

                                        // log result
                                        db.SendEventResults.Add(result);
                                        await db.SaveChangesAsync();

                                        // remove analytic record from queue
                                        db.Analytics.Remove(analytic);
                                        await db.SaveChangesAsync();

                                    }

                                    // go right away to send the next analytic  
                                    delay = Defines.DELAY_SEND_NEXT_EVENT;
                                }
                                else if ( (result.ServerReplyCode == HttpStatusCode.Unauthorized) || (result.ServerReplyCode == HttpStatusCode.Forbidden))
                                {
                                    // if a token check indicates that the server is online but the user is no longer logged in then
                                    // the user is logged out because the server is not accepting analytic calls with this token
                                    Tuple<bool, string, bool, bool> upResult = await IsUserTokenValid();
                                    bool bLoggedIn = upResult.Item3;
                                    bool bIsOnline = upResult.Item4;
                                    if ((bLoggedIn==false) && (bIsOnline == true) )
                                    {
                                        using (var db = new DatabaseContext(DBPath))
                                        {
                                            db.Tokens.Remove(token);
                                            await db.SaveChangesAsync();
                                        }
                                    }
                                }
                                else if (result.IsOnline)
                                {
                                    // only retry if the server is reachable

                                    // increment retry count
                                    analytic.RetryCount++;

                                    // After failure number MAX_RETRIES + 1 while online, the row
                                    // is dropped and its result stored. No EventsSent row is
                                    // written for it, so NeedToSendAnalytic reports its id as
                                    // needing to be sent again.
                                    if (analytic.RetryCount > Defines.MAX_RETRIES)
                                    {
                                        delay = Defines.DELAY_SERVER_ERROR;

                                        // remove from queue, retry count exceeded
                                        using (var db = new DatabaseContext(DBPath))
                                        {
                                            // log result
                                            db.SendEventResults.Add(result);
                                            await db.SaveChangesAsync();

                                            // remove analytic record from queue
                                            db.Analytics.Remove(analytic);
                                            await db.SaveChangesAsync();
                                        }
                                    }
                                    else
                                    {
                                        // update retry count on record and increase the delay by the number of retries.
                                        delay = Defines.DELAY_SERVER_ERROR * analytic.RetryCount;
                                        using (var db = new DatabaseContext(DBPath))
                                        {
                                            db.Analytics.Update(analytic);
                                            await db.SaveChangesAsync();
                                        }
                                    }
                                }


                                // log the analytic that was sent
                                if (!result.SentOK)
                                {
                                    Logger.Instance.DebugMessage("SendAnalytic error, " + result.ErrorText.Replace("\r\n", " ")); 
                                }
                                else
                                {
                                    Logger.Instance.DebugMessage("Sent analytic event successfully");
                                    Logger.Instance.DebugMessage(analytic.EventJson.Replace("\r\n", " "));
                                }
                            }                            
                        }

                        // wait configured amount of time before sendinganother event
                        await Task.Delay(delay);
                    }
                    catch (Exception exc)
                    {                        
                        string error = string.Format("SendAnalyticsThread error, {0}",exc.Message );
                        Logger.Instance.ErrorMessage(error);
                    }
                }               
            }
            catch (Exception exc1)
            {                
                string error = string.Format("SendAnalyticsThread error, {0}", exc1.Message);
                Logger.Instance.ErrorMessage(error);
            }
        }


        /// <summary>
        /// Delegates directly to the partner service, passing the partner name, and logs the
        /// returned text with line breaks flattened. It does not check whether Init has been
        /// called.
        /// </summary>
        public Tuple<bool, string, string> GetHardwareInfo()
        {
            bool bOK = true;
            string error = "";
            string hwInfo = "";

            try
            { 
                Tuple<bool, string, string> res = Services.ServiceFactory.GetPartnerService(PartnerName).GetHardwareInfo(PartnerName);
                bOK = res.Item1;
                error = res.Item2;
                hwInfo = res.Item3;                
                Logger.Instance.DebugMessage("GetHardwareInfo result: " + hwInfo.Replace("\r\n", " "));
            }
            catch (Exception exc)
            {                
                error = string.Format("GetHardwareInfo error, {0}",exc.Message);
                Logger.Instance.ErrorMessage(error);
                bOK = false;
            }

            return new Tuple<bool, string, string>(bOK, error, hwInfo);
        }        

        #endregion

        /// <summary>
        /// Reads and removes send event results from the database
        /// The calling client that manages this dll should poll for results
        /// The client integrated with peldelia.dll originates both the requests to server through peldelia.dll
        /// and polls for send results from peldelia.dll.
        /// </summary>
        /// <returns>list of send results</returns>
        public async Task<Tuple<bool, string, string>> GetSendEventResultsAsync()
        {
            bool bOK = true;
            string error = "";
            string json = "";

            try
            {
                List<Models.SendEventResult> results = null;

                using (var db = new DatabaseContext(DBPath))
                {
                    results = db.SendEventResults.Where(sendEvent => sendEvent.ClientId == AppExplorerClientId).ToList();
                }

                if ((results != null) && (results.Count>0))
                {
                    // convert to a json representation
                    json = Newtonsoft.Json.JsonConvert.SerializeObject(results);

                    // remove the send results from the database
                    using (var db = new DatabaseContext(DBPath))
                    {                        
                        db.SendEventResults.RemoveRange(results);
                        await db.SaveChangesAsync();
                    }
                }                
            }
            catch (Exception exc)
            {                
                error = string.Format("GetSendEventResultsAsync error, {0}",exc.Message);
                Logger.Instance.ErrorMessage(error);
                bOK = false;
            }

            return new Tuple<bool, string, string>(bOK, error, json);
        }


        /// <summary>
        /// Uses the same client and partner-user filter as GetNextAnalyticEvent, so "empty" means
        /// the send loop has nothing to send for the current token. With no token, the queue is
        /// reported as empty whatever rows it holds.
        /// </summary>
        public Tuple<bool, string, bool> IsAnalyticsQueueEmpty()
        {
            bool bOK = true;
            string error = "";
            bool bIsEmpty = true;

            try
            {
                
                Models.Token token = LoadTokenRecord();
                if (token != null)
                {
                    using (var db = new DatabaseContext(DBPath))
                    {
                        bIsEmpty = !db.Analytics.Any(analytic => (analytic.ClientId == token.ClientId)
                                        && (analytic.PartnerId == token.PartnerUserId));
                    }
                }
            }
            catch (Exception exc)
            {
                error = string.Format("IsAnalyticsQueueEmpty error, {0}",exc.Message);
                Logger.Instance.ErrorMessage(error);
                bOK = false;
            }

            return new Tuple<bool, string, bool>(bOK, error, bIsEmpty);
        }
    }
}
