/*
 * Wraps an NLog logger in a lazily created, process-wide singleton that writes to a rolling log
 * file. Initialize must run first: until it succeeds, and for LOGGING_OFF, the NLog logger stays
 * null and every message method silently does nothing. Each message method checks whether the
 * configured rule enables its level, serializes the write through one shared lock, and swallows
 * any exception so that logging never throws into callers.
 */
using System;
using System.IO;
using NLog;
using NLog.Layouts;
using NLog.Config;
using NLog.Targets;

namespace Peldelia
{
    public class Logger
    {
        // Singleton Logger implementation
        private static volatile Logger _instance;
        private static object syncRoot = new Object();

        // NLog member
        private static NLog.Logger Log { get; set; }

        public enum LoggingMode
        {
            LOGGING_OFF,
            LOGGING_DEBUG,
            LOGGING_RELEASE
        };

        // Private constructor so cannot be instanced outside
        private Logger()
        {
            Log = null;
        }

        // Instance getter
        public static Logger Instance
        {
            get
            {
                // Double-checked locking: the outer test skips the lock once the instance exists,
                // and the inner test stops two threads that both saw null from each creating one;
                // the volatile field makes the published instance visible to other threads.
                if (_instance == null)
                {
                    lock (syncRoot)
                    {
                        if (_instance == null)
                            _instance = new Logger();
                    }
                }
                return _instance;
            }
        }

        // Instance member
        public void Initialize(string logFolder, LoggingMode logMode, string name = "HostAppServiceEvents")
        {
            try
            {
                // Returning here leaves Log null, which turns every message method into a no-op.
                if (logMode == LoggingMode.LOGGING_OFF)
                    return;
                LoggingConfiguration loggingConfiguration = new LoggingConfiguration();
                FileTarget fileTarget = new FileTarget();
                loggingConfiguration.AddTarget("file", fileTarget);
                fileTarget.KeepFileOpen = true;
                fileTarget.OpenFileCacheTimeout = 30;
                fileTarget.Layout = @"${date:format=yyyy-MM-dd HH\:mm\:ss.fff}|${level}|${logger}| ${message}";
                // The live file is archived once it grows past 1,000,000 bytes, and at most 10
                // archives are kept.
                fileTarget.ArchiveAboveSize = 1000000L;
                fileTarget.MaxArchiveFiles = 10;
                fileTarget.ArchiveNumbering = ArchiveNumberingMode.DateAndSequence;

                // expand any environment variable
                logFolder = System.Environment.ExpandEnvironmentVariables(logFolder);
                
                fileTarget.FileName = Path.Combine(logFolder, name + ".log");
                fileTarget.ArchiveFileName = Path.Combine(logFolder, name + "{#####}.log");

                LoggingRule rule1 = null;
                // Release mode keeps only Info and above, so DebugMessage and TraceMessage write
                // nothing; any other mode that reaches this point logs from Trace upward.
                if (logMode == LoggingMode.LOGGING_RELEASE)
                {
                    rule1 = new LoggingRule("*", LogLevel.Info, fileTarget);
                }
                else
                {
                    rule1 = new LoggingRule("*", LogLevel.Trace, fileTarget);
                }

                loggingConfiguration.LoggingRules.Add(rule1);
                // Assigning this replaces NLog's global configuration for the whole process, so a
                // second Initialize call reconfigures logging for every logger.
                NLog.LogManager.Configuration = loggingConfiguration;
                Log = NLog.LogManager.GetLogger(name);
            }
            catch (Exception) { }
        }

        private static object LogLock = new object();

        public void DebugMessage(string msg)
        {
            try {
                if (Log != null && Log.IsDebugEnabled)
                    lock (LogLock)
                        Log.Debug(msg);
            } catch (Exception) { }
        }

        public void ErrorMessage(string msg)
        {
            try
            {
                if (Log != null && Log.IsErrorEnabled)
                    lock (LogLock)
                        Log.Error(msg);
            } catch (Exception) { }
        }
        
        public void TraceMessage(string msg)
        {
            try
            {
                if (Log != null && Log.IsTraceEnabled)
                    lock (LogLock)
                        Log.Trace(msg);
            } catch (Exception) { }
        }

        /// <summary>
        /// Writes at Info level, which along with Error is one of the levels release mode keeps.
        /// </summary>
        public void QAMessage(string msg)
        {
            try
            {
                if (Log != null && Log.IsInfoEnabled)
                    lock (LogLock)
                        Log.Info(msg);
            } catch (Exception) { }
        }

    }
}
