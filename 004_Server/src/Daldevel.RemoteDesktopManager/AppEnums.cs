using System;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Positional values run from None = 0 to Developer = 3. Inserting a member renumbers the
    /// members after it.
    /// </summary>
    public enum DebugLevel
    {
        None,
        DataSource,
        Full,
        Developer,
    }

    public enum ProfilerLevel
    {
        Minimal,
        Normal,
        Error,
    }

    // an error after which the data source can't be used: the app stops what it does with it
    public class CriticalException : Exception
    {
        /// <summary>
        /// There is no inner-exception constructor, so a cause can only be passed in the message.
        /// </summary>
        public CriticalException()
        {
        }

        public CriticalException(string message) : base(message)
        {
        }
    }

    // the user cancelled the operation
    public class AbortException : Exception
    {
    }
}

namespace Daldevel.RemoteDesktopManager
{
    public enum OpenConnectionMode
    {
        Normal,
        New,
        ExplorerDuplicate,
        ExplorerDuplicateFloating,
    }

    public enum ConnectionLogCloseMode
    {
        Default,
    }
}
