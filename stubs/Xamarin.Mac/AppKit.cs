// Stand-in for Xamarin.Mac's AppKit namespace (NSApplication and its main loop, NSApplicationDelegate, NSWorkspace, NSViewController).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using Foundation;

namespace AppKit
{
    public class NSApplication : NSObject
    {
        static readonly BlockingCollection<Action> mainLoop = new BlockingCollection<Action>();

        public static NSApplication SharedApplication { get; } = new NSApplication();

        public static void Init() { }

        // Creates the type registered as "AppDelegate" in the program, tells it the launch finished,
        // then runs the work queued for the main thread until Terminate.
        public static void Main(string[] args)
        {
            var type = Array.Find(Assembly.GetEntryAssembly().GetTypes(),
                t => t.GetCustomAttribute<RegisterAttribute>()?.Name == "AppDelegate");
            var appDelegate = (NSApplicationDelegate)Activator.CreateInstance(type);
            appDelegate.DidFinishLaunching(new NSNotification("NSApplicationDidFinishLaunchingNotification", null));

            foreach (var work in mainLoop.GetConsumingEnumerable())
                work();
        }

        public void Terminate(NSObject sender) => mainLoop.CompleteAdding();

        internal static void InvokeOnMainLoop(Action work)
        {
            try {
                mainLoop.Add(work);
            } catch (InvalidOperationException) {
                // terminated: nothing runs any more
            }
        }
    }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification) { }
    }

    public class NSWorkspace : NSObject
    {
        const string DidTerminateApplication = "NSWorkspaceDidTerminateApplicationNotification";

        public static NSWorkspace SharedWorkspace { get; } = new NSWorkspace();

        NSNotificationCenter notificationCenter;

        // The workspace's center; the application it sees terminate is the one that started this process.
        public NSNotificationCenter NotificationCenter
        {
            get {
                lock (this) {
                    if (notificationCenter == null) {
                        notificationCenter = new NSNotificationCenter();
                        new Thread(WatchParent) { IsBackground = true }.Start();
                    }
                    return notificationCenter;
                }
            }
        }

        void WatchParent()
        {
            // when the parent ends, this process is handed to another parent
            var ppid = ParentId();
            while (ParentId() == ppid)
                Thread.Sleep(250);

            var userInfo = new NSDictionary(new NSString("NSApplicationProcessIdentifier"), new NSString(ppid));
            notificationCenter.Post(new NSNotification(DidTerminateApplication, userInfo));
        }

        static string ParentId()
        {
            // /proc/self/stat: "pid (name) state ppid ..."
            var stat = File.ReadAllText("/proc/self/stat");
            return stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1];
        }
    }

    public class NSViewController : NSObject
    {
        public NSViewController(IntPtr handle) : base(handle) { }

        public virtual void ViewDidLoad() { }

        public virtual NSObject RepresentedObject { get; set; }
    }
}
