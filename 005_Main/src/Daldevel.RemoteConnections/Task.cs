/*
 * Runs an external program as an NSTask, sends standard error into the same pipe as standard
 * output, raises OutputDataReceived with each chunk decoded as UTF-8, and raises Exited when the
 * program terminates. Start must run first: it sets NSUnbufferedIO in the child environment,
 * registers for read-completion and termination notifications, and begins an asynchronous read
 * before launching. Each read completion decodes its chunk and re-arms the read. On exit the
 * remaining output is drained synchronously, the observers are removed and Exited fires.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;

namespace Daldevel.RemoteConnections
{
    public class Task : NSObject
    {
        private readonly string filename;
        private readonly string[] arguments;

        private NSTask task;
        private int procId;
        private NSFileHandle outFile;

        public Task(string filename, string[] arguments = null)
        {
            this.filename = filename;
            this.arguments = arguments ?? new string[0];
        }

        public event ExitedEventHandler Exited;
        public delegate void ExitedEventHandler(object sender);
        public event OutputDataReceivedEventHandler OutputDataReceived;
        public delegate void OutputDataReceivedEventHandler(object sender, string data); 

        public bool Running => task != null && task.IsRunning;

        public void Start()
        {
            // The current process environment is copied, so the child inherits it plus the added
            // key.
            NSMutableDictionary env = NSMutableDictionary.FromDictionary(NSProcessInfo.ProcessInfo.Environment);
            env.SetValueForKey(new NSString("YES"), new NSString("NSUnbufferedIO"));

            task = new NSTask {
                LaunchPath = filename,
                Arguments = arguments,
                StandardOutput = NSPipe.Create()
            };

            // Because both streams share one pipe, error and output text arrive interleaved in a
            // single stream.
            task.StandardError = task.StandardOutput;
            task.Environment = env;

            outFile = ((NSPipe)task.StandardOutput).ReadHandle;

            // The observers are registered with a null object, so every read completion and task
            // termination in the process reaches this instance; the handlers filter by file handle
            // and process identifier.
            NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("didReadFileHandle:"), NSFileHandle.ReadCompletionNotification, null);
            NSNotificationCenter.DefaultCenter.AddObserver(this, new Selector("didExit:"), NSTask.NSTaskDidTerminateNotification, null);

            outFile.ReadInBackground();
            task.Launch();

            // procId is read after Launch, and DidExit compares notifications against it.
            procId = task.ProcessIdentifier;
        }

        public void Stop()
        {
            if (Running)
            {
                task.Terminate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
                RemoveObservers();

                if (task != null)
                {
                    task.Dispose();
                    task = null;
                }
            }

            // call to the base class to perform cleanup
            base.Dispose(disposing);
        }

        [Export("didExit:")]
        private void DidExit(NSNotification notification)
        {
            var task = (NSTask)notification.Object;

            if (task.ProcessIdentifier != procId)
                return;

            NSData data;
            // AvailableData blocks until data or end of file arrives, and an empty NSData marks
            // end of file, which ends the loop.
            while ((data = outFile.AvailableData()) != null && data.Length > 0)
            {
                ProcessReceivedData(data);
            }

            RemoveObservers();

            Exited?.Invoke(this);
        }

        [Export("didReadFileHandle:")]
        private void DidReadFileHandle(NSNotification notification)
        {
            var fileHandle = (NSFileHandle)notification.Object;

            if (fileHandle != outFile)
                return;

            var data = notification.UserInfo.ObjectForKey(FoundationConstants.NSFileHandleNotificationDataItem) as NSData;

            if (data == null)
                return;

            ProcessReceivedData(data);

            // ReadInBackground posts one notification per read, so it must be re-armed after each
            // chunk or no further output arrives.
            if (outFile != null)
                outFile.ReadInBackground();
        }

        private void ProcessReceivedData(NSData data)
        {
            var callback = OutputDataReceived;

            if (data.Length > 0 && callback != null)
            {
                var bytes = new byte[data.Length];

                Marshal.Copy(data.Bytes, bytes, 0, bytes.Length);

                var str = Encoding.UTF8.GetString(bytes);

                callback(this, str);
            }
        }

        private void RemoveObservers()
        {
            NSNotificationCenter.DefaultCenter.RemoveObserver(this, NSFileHandle.ReadCompletionNotification, null);
            NSNotificationCenter.DefaultCenter.RemoveObserver(this, NSTask.NSTaskDidTerminateNotification, null);
        }
    }
}
