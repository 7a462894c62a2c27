/*
 * Resolves two Foundation framework string constants by symbol name at run time and caches each
 * one in a Lazy, so the symbol lookup happens on first use of each property and later reads return
 * the same NSString.
 */
using System;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace Daldevel.RemoteConnections
{
    internal static class FoundationConstants
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode runs the factory at most once, even when several
        /// threads read the property at the same time.
        /// </summary>
        private static readonly Lazy<NSString> connectionDidDieNotification =
            new Lazy<NSString>(() => GetConstant("NSConnectionDidDieNotification"));
        private static readonly Lazy<NSString> fileHandleNotificationDataItem =
            new Lazy<NSString>(() => GetConstant("NSFileHandleNotificationDataItem"));

        public static NSString NSConnectionDidDieNotification => connectionDidDieNotification.Value;
        public static NSString NSFileHandleNotificationDataItem => fileHandleNotificationDataItem.Value;

        private static NSString GetConstant(string constantName, string libraryPath = "/System/Library/Frameworks/Foundation.framework/Foundation")
        {
            var ptr = Dlfcn.dlopen(libraryPath, 0);
            var constant = Dlfcn.GetStringConstant(ptr, constantName);
            Dlfcn.dlclose(ptr);

            return constant;
        }
    }
}
