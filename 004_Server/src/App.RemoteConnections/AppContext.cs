/*
 * Holds the app's shared services as single static instances and sends logging and timing to the
 * process's trace listeners. The static ErrorLogger and MessageLogger classes forward to the
 * ExceptionLogger that AppContext holds, and ProfilerScope.Profile and MessageLogger.Start go
 * through its Profiler, so all callers share one logger and one profiler. Whether debug messages
 * and timings are written is decided by AppSettings.Defaults.IsDebug, asked anew at each call.
 */
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager;

namespace App.RemoteConnections
{
    // The app's services: one notifier, one logger, one profiler, the settings and the features of this flavour.
    public static class AppContext
    {
        private static readonly AppNotifier userNotifier = new AppNotifier();

        private static readonly ExceptionLogger exceptionLogger = new ExceptionLogger();

        private static readonly Profiler profiler = new Profiler();

        private static readonly AppFeatures features = new AppFeatures();

        public static AppNotifier UserNotifier
        {
            get { return userNotifier; }
        }

        public static ExceptionLogger ExceptionLogger
        {
            get { return exceptionLogger; }
        }

        public static Profiler Profiler
        {
            get { return profiler; }
        }

        public static AppSettings Settings
        {
            // Not cached: each read returns whatever AppSettings.Defaults holds at the time of the
            // call.
            get { return AppSettings.Defaults; }
        }

        public static AppFeatures Features
        {
            get { return features; }
        }

        /// <summary>
        /// Same instance as Features, so checks made through either name agree.
        /// </summary>
        public static AppFeatures Current
        {
            get { return features; }
        }
    }

    // What this flavour of the app is: the Mac remote-connections manager.
    public class AppFeatures
    {
        /// <summary>
        /// Fixed answers: manager clients are supported and vault clients are not, and nothing
        /// changes them at run time.
        /// </summary>
        public bool SupportsManagerClients
        {
            get { return true; }
        }

        public bool SupportsVaultClients
        {
            get { return false; }
        }

        public string ApplicationDescription
        {
            get { return "Remote Desktop Manager"; }
        }
    }

    // The app's log: every message goes to the trace listeners of the process.
    public class ExceptionLogger
    {
        public void Log(string message)
        {
            // Written under the Error category, as are the exception overloads below.
            Trace.WriteLine(message, "Error");
        }

        public void Log(Exception ex, bool silent)
        {
            // Writes ex.ToString(), so the type, message, inner exceptions and stack trace all
            // reach the log; a null ex throws NullReferenceException here.
            Trace.WriteLine(ex.ToString(), "Error");
        }

        public void LogException(Exception ex)
        {
            // LogException passes true and ReportException passes false; both end in Log(ex,
            // silent).
            this.Log(ex, true);
        }

        public void LogException(Exception ex, bool silent)
        {
            this.Log(ex, silent);
        }

        public void ReportException(Exception ex)
        {
            this.Log(ex, false);
        }

        public void LogMessage(string message, DebugLevel level, bool silent)
        {
            // Written only when the settings enable this level, with the level's name as the
            // category.
            if (AppSettings.Defaults.IsDebug(level))
            {
                Trace.WriteLine(message, level.ToString());
            }
        }

        // logs an exception caught while talking to a server; true when the caller may go on
        public bool ProcessException(Exception ex)
        {
            this.Log(ex, true);
            // Every exception is logged first; only a CriticalException, or a subclass of it
            // because "is" matches subclasses, gives false.
            return !(ex is CriticalException);
        }
    }

    public static class ErrorLogger
    {
        public static void Log(string message)
        {
            AppContext.ExceptionLogger.Log(message);
        }

        public static void Log(Exception ex, bool silent)
        {
            AppContext.ExceptionLogger.Log(ex, silent);
        }

        public static void LogException(Exception ex)
        {
            AppContext.ExceptionLogger.LogException(ex);
        }

        public static void ReportException(Exception ex)
        {
            AppContext.ExceptionLogger.ReportException(ex);
        }

        public static void LogMessage(string message, DebugLevel level, bool silent)
        {
            AppContext.ExceptionLogger.LogMessage(message, level, silent);
        }
    }

    // Timing of named operations, written to the app's log at the debug level.
    public class Profiler
    {
        public IDisposable Start(string name, bool logErrors, ProfilerLevel level)
        {
            // Each call makes a new scope whose stopwatch starts at once, and the time is taken
            // when the scope is disposed, so callers wrap the timed work in a using block.
            return new ProfilerScope(name, level);
        }

        public void Log(string message, ProfilerLevel level)
        {
            Trace.WriteLine(message, "Profiler");
        }
    }

    public sealed class ProfilerScope : IDisposable
    {
        private readonly string name;

        private readonly ProfilerLevel level;

        private readonly Stopwatch watch = Stopwatch.StartNew();

        internal ProfilerScope(string name, ProfilerLevel level)
        {
            this.name = name;
            this.level = level;
        }

        public static IDisposable Profile(string name, bool logErrors, ProfilerLevel level)
        {
            return AppContext.Profiler.Start(name, logErrors, level);
        }

        public void Dispose()
        {
            // Logged only when the Developer debug level is enabled: a Load operation that took
            // 250 ms writes "Load 250 ms" under the Profiler category. At other levels disposing
            // writes nothing.
            if (AppSettings.Defaults.IsDebug(DebugLevel.Developer))
            {
                AppContext.Profiler.Log(this.name + " " + this.watch.ElapsedMilliseconds + " ms", this.level);
            }
        }
    }

    public static class MessageLogger
    {
        public static bool LogWhenErrorIsCatched
        {
            // True only when the Full debug level is enabled, and read afresh on each access.
            get { return AppSettings.Defaults.IsDebug(DebugLevel.Full); }
        }

        public static void Log(string message, DebugLevel level)
        {
            // Always passes silent as true, so the level alone decides whether the message is
            // written.
            AppContext.ExceptionLogger.LogMessage(message, level, true);
        }

        public static IDisposable Start(string name, bool logErrors, ProfilerLevel level)
        {
            return AppContext.Profiler.Start(name, logErrors, level);
        }
    }
}
