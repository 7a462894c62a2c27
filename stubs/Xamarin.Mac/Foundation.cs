// Stand-in for Xamarin.Mac's Foundation namespace (NSObject, NSString, NSDictionary, NSNotification, NSNotificationCenter, NSProcessInfo, NSError).
using System;
using System.Collections.Generic;
using System.Reflection;
using AppKit;
using ObjCRuntime;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string selector) { Selector = selector; }
        public string Selector { get; }
    }

    public class NSObject
    {
        public NSObject() { }
        /// <summary>
        /// The handle is ignored, so no native object backs the instance; Xamarin.Mac binds the
        /// managed object to the native one at that handle.
        /// </summary>
        public NSObject(IntPtr handle) { }

        public void BeginInvokeOnMainThread(Action action) => NSApplication.InvokeOnMainLoop(action);
    }

    public class NSString : NSObject
    {
        readonly string value;

        public NSString(string value) { this.value = value; }

        public override string ToString() => value;
        public override bool Equals(object obj) => obj is NSString other && other.value == value;
        public override int GetHashCode() => value == null ? 0 : value.GetHashCode();
    }

    public class NSDictionary : NSObject
    {
        readonly Dictionary<NSObject, NSObject> items = new Dictionary<NSObject, NSObject>();

        internal NSDictionary(NSObject key, NSObject value) { items[key] = value; }

        public NSObject ObjectForKey(NSObject key) => items.TryGetValue(key, out var value) ? value : null;
    }

    public class NSNotification : NSObject
    {
        internal NSNotification(string name, NSDictionary userInfo) { Name = name; UserInfo = userInfo; }

        internal string Name { get; }
        public NSDictionary UserInfo { get; }
    }

    public class NSNotificationCenter : NSObject
    {
        readonly List<(NSObject observer, Selector selector, string name)> observers = new List<(NSObject, Selector, string)>();

        /// <summary>
        /// anObject is ignored, so a notification reaches the observer whatever its sender; the
        /// real center, given an object, delivers only notifications posted by that object.
        /// </summary>
        public void AddObserver(NSObject observer, Selector aSelector, NSString aName, NSObject anObject)
        {
            lock (observers)
                observers.Add((observer, aSelector, aName?.ToString()));
        }

        // Delivers the notification on the main thread to each observer's method exported under its selector.
        internal void Post(NSNotification notification)
        {
            List<(NSObject observer, Selector selector, string name)> matching;
            lock (observers)
                matching = observers.FindAll(o => o.name == null || o.name == notification.Name);
            foreach (var o in matching) {
                var method = FindExport(o.observer.GetType(), o.selector.Name);
                if (method != null)
                    NSApplication.InvokeOnMainLoop(() => method.Invoke(o.observer, new object[] { notification }));
            }
        }

        static MethodInfo FindExport(Type type, string selector)
        {
            foreach (var method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                var export = method.GetCustomAttribute<ExportAttribute>();
                if (export != null && export.Selector == selector)
                    return method;
            }
            return null;
        }
    }

    public class NSProcessInfo : NSObject
    {
        public static NSProcessInfo ProcessInfo { get; } = new NSProcessInfo();

        public string[] Arguments => Environment.GetCommandLineArgs();
    }

    public class NSError : NSObject
    {
        internal NSError(long code, string description, string failureReason)
        {
            Code = code;
            LocalizedDescription = description;
            LocalizedFailureReason = failureReason;
        }

        public long Code { get; }
        public string LocalizedDescription { get; }
        public string LocalizedFailureReason { get; }
    }
}
