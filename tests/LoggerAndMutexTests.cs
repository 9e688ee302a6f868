/*
 * Tests the Logger singleton's file output in each logging mode, and NamedMutex locking across
 * threads. Each logger test calls Initialize on the shared Logger.Instance with a fresh temporary
 * folder and log name, so later messages go to that test's file and the files of different tests
 * never mix. The mutex test uses one random name for every instance it creates, and it takes the
 * second lock on a separate thread.
 */
using System;
using System.IO;
using System.Threading;
using Peldelia;
using Xunit;

namespace Backend.Tests
{
    public class LoggerAndMutexTests
    {
        private static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call names a new folder.
            return Path.Combine(Path.GetTempPath(), "peldelia-log-" + Guid.NewGuid().ToString("N"));
        }

        [Fact]
        public void Logger_WritesFileLogInDebugMode()
        {
            string folder = NewFolder();
            Logger.Instance.Initialize(folder, Logger.LoggingMode.LOGGING_DEBUG, "DebugLog");
            Logger.Instance.DebugMessage("debug line");
            Logger.Instance.ErrorMessage("error line");

            // The log file is the third Initialize argument plus ".log", placed in the given
            // folder.
            string log = File.ReadAllText(Path.Combine(folder, "DebugLog.log"));
            // Each line carries the level and the log name between pipes, followed by the message.
            Assert.Contains("|Debug|DebugLog| debug line", log);
            Assert.Contains("|Error|DebugLog| error line", log);
        }

        [Fact]
        public void Logger_ReleaseLeavesOutDebug_OffWritesNothing()
        {
            string release = NewFolder();
            Logger.Instance.Initialize(release, Logger.LoggingMode.LOGGING_RELEASE, "ReleaseLog");
            Logger.Instance.DebugMessage("debug line");
            Logger.Instance.QAMessage("info line");
            string log = File.ReadAllText(Path.Combine(release, "ReleaseLog.log"));
            Assert.Contains("info line", log);
            // Release mode writes QA messages but leaves out debug ones.
            Assert.DoesNotContain("debug line", log);

            string off = NewFolder();
            Logger.Instance.Initialize(off, Logger.LoggingMode.LOGGING_OFF, "OffLog");
            Logger.Instance.ErrorMessage("error line");
            // With logging off, not even the folder is created.
            Assert.False(Directory.Exists(off));
        }

        // a mutex is re-entrant on its own thread: the other instance tries from a thread of its own
        private static bool LockOnAnotherThread(string name)
        {
            // The lambda writes locked, and Join makes that write visible before it is returned.
            bool locked = false;
            Thread thread = new Thread(() =>
            {
                NamedMutex other = new NamedMutex(name, true);
                locked = other.Lock();
                other.Unlock();
            });
            thread.Start();
            thread.Join();
            return locked;
        }

        [Fact]
        public void NamedMutex_HeldByOneInstance_RefusesAnotherUntilUnlocked()
        {
            string name = "peldelia-test-" + Guid.NewGuid().ToString("N");
            NamedMutex first = new NamedMutex(name, true);
            Assert.True(first.Lock());
            // The test thread holds the lock, so an instance on another thread is refused.
            Assert.False(LockOnAnotherThread(name));

            // After the owner unlocks, the same name can be taken from another thread.
            first.Unlock();
            Assert.True(LockOnAnotherThread(name));

            // an owner whose thread ends without unlocking leaves the mutex abandoned: the next Lock owns it
            NamedMutex abandoned = new NamedMutex(name, true);
            // This thread locks and then ends without calling Unlock.
            Thread owner = new Thread(() => abandoned.Lock());
            owner.Start();
            owner.Join();
            // The lock left by the ended thread is expected to be taken by the next Lock, which
            // returns true.
            Assert.True(LockOnAnotherThread(name));
            // KeepAlive keeps the abandoned instance reachable until after the check, so the
            // garbage collector can't collect it before the check.
            GC.KeepAlive(abandoned);
        }
    }
}
