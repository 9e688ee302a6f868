// The host example: it does a host app's part and no more. Each line on standard input is one call of AnalyticsManager or SLTool,
// by name, with its arguments (JSON arguments are the rest of the line); it prints what the call returns.
using System;
using System.Threading;
using Peldelia;

namespace Example
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Splits at the first space only, so "log {"a": 1}" gives the command "log" and
                // the whole JSON "{"a": 1}" as its argument; a blank or all-space line gives ""
                // and is skipped.
                string[] parts = line.Trim().Split(new char[] { ' ' }, 2);
                if (parts[0] == "")
                {
                    continue;
                }
                try
                {
                    // A command with no arguments gets "" as its argument. WriteLine prints the
                    // result's ToString(), so init prints a tuple such as "(True, )".
                    Console.WriteLine(Run(parts[0], (parts.Length > 1) ? parts[1] : ""));
                }
                catch (Exception ex)
                {
                    // Any failure is reported here and the loop reads the next line. This covers a
                    // short argument list, a bad number or bool, and a task that fails under
                    // .Result.
                    Console.WriteLine("error, " + ex.Message);
                }
            }
        }

        private static object Run(string command, string arguments)
        {
            AnalyticsManager manager = AnalyticsManager.Instance;
            switch (command)
            {
                case "init":
                    // init needs five space-separated values. The fifth names the logging mode:
                    // "debug" becomes "LOGGING_debug" and is matched to Logger.LoggingMode
                    // ignoring case. Fewer values, or a name that matches no member, throws.
                    string[] values = arguments.Split(' ');
                    string error = "";
                    Logger.LoggingMode mode = (Logger.LoggingMode)Enum.Parse(typeof(Logger.LoggingMode), "LOGGING_" + values[4], true);
                    bool ok = manager.Init(values[0], values[1], values[2], values[3], mode, ref error);
                    return Tuple.Create(ok, error);
                case "login":
                    // .Result blocks until the async call finishes, so each line completes before
                    // the next is read.
                    return manager.OnLoggedIn(arguments).Result;
                case "loggedin":
                    return manager.IsUserLoggedIn();
                case "valid":
                    return manager.IsUserTokenValid().Result;
                case "log":
                    return manager.LogAnaltyicAsync(arguments).Result;
                case "need":
                    return manager.NeedToSendAnalytic(arguments);
                case "queue":
                    return manager.IsAnalyticsQueueEmpty();
                case "results":
                    return manager.GetSendEventResultsAsync().Result;
                case "hardware":
                    return manager.GetHardwareInfo();
                case "logout":
                    // bool.Parse accepts only "true" or "false" in any case, with no other text.
                    return manager.OnLogOut(bool.Parse(arguments)).Result;
                case "wait":
                    // The argument is whole seconds: "2" blocks the input loop for 2000 ms.
                    Thread.Sleep(int.Parse(arguments) * 1000);
                    return "waited " + arguments + "s";
                case "toast":
                    // toast needs at least seven fields separated by '|', passed to ShowToasterMsg
                    // in order; fewer fields throw.
                    string[] toast = arguments.Split('|');
                    SLTool.SLTool.Instance.ShowToasterMsg(toast[0], toast[1], toast[2], toast[3], toast[4], toast[5], toast[6]);
                    return "toast done";
                case "packages":
                    return SLTool.SLTool.Instance.FindPackagesForUser();
                default:
                    return "unknown command " + command;
            }
        }
    }
}
