/*
 * Stands in for the user interface with answers that need no one at the screen. Progress, errors,
 * warnings and messages are written to the process's trace listeners, and questions are answered
 * by delegates the app can set, or otherwise declined. AppNotifier extends ProgressDisplay with
 * the prompts. The static UserNotifier, ConnectionNotifier, ApplicationState and Application2
 * classes all forward to the one AppNotifier that AppContext holds. ViewNavigator refreshes the
 * view only when AppNotifier.MainView implements ViewRefresher.
 */
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business;

namespace App.RemoteConnections
{
    // Shows progress and errors: a progress runs its action, a message goes to the app's log.
    public class ProgressDisplay
    {
        private readonly ViewNavigator navigator = new ViewNavigator();

        public ViewNavigator Navigator
        {
            get { return this.navigator; }
        }

        public void ShowWaitProgress(string message, Action action, object state)
        {
            Trace.WriteLine(message, "Progress");
            // Runs the action at once on the calling thread, so the call returns only when the
            // action ends, and any exception it throws reaches the caller.
            action();
        }

        public bool ShowError(string message, bool isUserAction)
        {
            Trace.WriteLine(message, "Error");
            // Returns true in every case, whatever isUserAction is; the other show and notify
            // methods below do the same.
            return true;
        }

        public bool ShowError(string message, string details, bool isUserAction)
        {
            // Details are added in parentheses only when non-empty: message "Failed" with details
            // "timeout" is logged as "Failed (timeout)".
            Trace.WriteLine(string.IsNullOrEmpty(details) ? message : message + " (" + details + ")", "Error");
            return true;
        }

        public void ShowWarning(string message)
        {
            Trace.WriteLine(message, "Warning");
        }

        public bool ShowMessageBox(string message, bool isUserAction)
        {
            Trace.WriteLine(message, "Message");
            return true;
        }

        public bool Notify(string message, bool isUserAction)
        {
            Trace.WriteLine(message, "Message");
            return true;
        }

        // the app's licence has expired: says so
        public void Report()
        {
            // Logs the expiry text from AuthenticationMessages under the Error category, and does
            // nothing more.
            Trace.WriteLine(AuthenticationMessages.ApplicationExpired, "Error");
        }
    }

    // The app's one notifier. A prompt answers what the app set in PasswordPrompt, otherwise it declines.
    public class AppNotifier : ProgressDisplay
    {
        /// <summary>
        /// Holds whatever the app sets here; ViewNavigator.Refresh uses it only if it implements
        /// ViewRefresher.
        /// </summary>
        public object MainView { get; set; }

        public Func<string, string> PasswordPrompt { get; set; }

        public string PromptForPassword(string message, string defaultValue)
        {
            Trace.WriteLine(message, "Prompt");
            Func<string, string> prompt = this.PasswordPrompt;
            // Returns null when no prompt is set, so callers must treat null as a declined prompt;
            // defaultValue is not returned in that case either.
            return prompt == null ? null : prompt(message);
        }

        // a yes/no question: declined
        public bool GetValue(string message, bool defaultValue)
        {
            Trace.WriteLine(message, "Prompt");
            // Returns false even when defaultValue is true.
            return false;
        }

        // which credential of its password server an entry uses: what the app set in CredentialChoice (a password id), otherwise declined
        public Func<CredentialsConnection, string> CredentialChoice { get; set; }

        public ConnectionState OpenConnection(CredentialsConnection connection)
        {
            // Logs the entry's password-server web address as the prompt text.
            Trace.WriteLine(connection.AuthAnvilPasswordServerWebUrl, "Prompt");
            var state = new ConnectionState();
            Func<CredentialsConnection, string> choice = this.CredentialChoice;
            string passwordId = choice == null ? null : choice(connection);
            // Connected as soon as the choice returns non-null, while Result needs a non-empty id:
            // an empty string gives IsConnected true but Result false, with Value set to that
            // empty string.
            state.IsConnected = passwordId != null;
            state.CredentialDynamicParameter.Result = !String.IsNullOrEmpty(passwordId);
            state.CredentialDynamicParameter.Value = passwordId;
            return state;
        }
    }

    public class ViewNavigator
    {
        public void Refresh(bool keepSelection)
        {
            // Read at each refresh, so a view set later is picked up; when MainView is null or not
            // a ViewRefresher, the call does nothing.
            ViewRefresher view = AppContext.UserNotifier.MainView as ViewRefresher;
            if (view != null)
            {
                view.RefreshView(keepSelection);
            }
        }
    }

    public interface ViewRefresher
    {
        void RefreshView(bool keepSelection);
    }

    public static class UserNotifier
    {
        public static object MainView
        {
            get { return AppContext.UserNotifier.MainView; }
        }

        public static void ShowWaitProgress(string message, Action action, object state)
        {
            AppContext.UserNotifier.ShowWaitProgress(message, action, state);
        }

        public static bool ShowMessageBox(string message, bool isUserAction)
        {
            return AppContext.UserNotifier.ShowMessageBox(message, isUserAction);
        }
    }

    public static class ConnectionNotifier
    {
        public static void ShowWarning(string message)
        {
            AppContext.UserNotifier.ShowWarning(message);
        }

        public static void NotifyActivated(Connection connection)
        {
            // Only the connection's name is logged, under the Activated or Deactivated category.
            Trace.WriteLine(connection.Name, "Activated");
        }

        public static void NotifyDeactivated(Connection connection)
        {
            Trace.WriteLine(connection.Name, "Deactivated");
        }

        public static void LogError(Exception ex, bool silent)
        {
            // Goes to the same logger as ErrorLogger, so entries from both end up in one log.
            AppContext.ExceptionLogger.Log(ex, silent);
        }

        public static void LogError(string message)
        {
            AppContext.ExceptionLogger.Log(message);
        }
    }

    public static class ApplicationState
    {
        private static readonly ApplicationVersion applicationVersion = new ApplicationVersion();

        public static ProgressDisplay ExpiryReporter
        {
            // The same AppNotifier instance as AppContext.UserNotifier, returned as its
            // ProgressDisplay base.
            get { return AppContext.UserNotifier; }
        }

        public static AppSettings Options
        {
            get { return AppSettings.Defaults; }
        }

        public static ApplicationVersion ApplicationVersion
        {
            get { return applicationVersion; }
        }
    }

    public static class Application2
    {
        public static ProgressDisplay ExpiryReporter
        {
            // Forwards to ApplicationState, so both classes give the one notifier.
            get { return ApplicationState.ExpiryReporter; }
        }
    }

    public class ApplicationVersion
    {
        public string VersionNumber
        {
            // The version of the assembly that defines ApplicationVersion, formatted by
            // Version.ToString and read from the assembly's name on each access.
            get { return typeof(ApplicationVersion).Assembly.GetName().Version.ToString(); }
        }
    }
}
