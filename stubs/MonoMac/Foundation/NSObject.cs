// Stands in for MonoMac.Foundation.NSObject: an object with a handle that the runtime maps back, answering its exported selectors.
using System;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	[Register ("NSObject", true)]
	public class NSObject : IDisposable
	{
		IntPtr handle;

		public NSObject ()
		{
			InitializeHandle (Runtime.NewHandle (), "init");
		}

		public NSObject (NSObjectFlag x)
		{
			InitializeHandle (Runtime.NewHandle (), "alloc");
		}

		public NSObject (IntPtr handle)
		{
			InitializeHandle (handle, null);
		}

		public IntPtr Handle {
			get { return handle; }
		}

		public IntPtr SuperHandle {
			// This is the object's own handle; MonoMac points it at an objc_super record for the
			// superclass instead.
			get { return handle; }
		}

		public bool IsDirectBinding { get; protected set; }

		public virtual IntPtr ClassHandle {
			get {
				var register = (RegisterAttribute) Attribute.GetCustomAttribute (GetType (), typeof (RegisterAttribute), false);
				return Class.GetHandle (register != null ? register.Name : GetType ().Name);
			}
		}

		protected void InitializeHandle (IntPtr handle, string initSelector)
		{
			if (handle == IntPtr.Zero)
				throw new Exception (string.Format ("Could not initialize an instance of the type '{0}': the native '{1}' method returned nil.", GetType ().FullName, initSelector));
			if (this.handle != IntPtr.Zero)
				Runtime.Unregister (this.handle, this);
			this.handle = handle;
			Runtime.Register (handle, this);
		}

		public virtual bool RespondsToSelector (Selector sel)
		{
			return sel != null && Dispatcher.FindExport (Dispatcher.Receiver (this).GetType (), sel.Name) != null;
		}

		public virtual NSObject ValueForKey (NSString key)
		{
			return Dispatcher.Send (this, key.ToString ()) as NSObject;
		}

		public void BeginInvokeOnMainThread (Action action)
		{
			MainLoop.Post (action);
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		protected virtual void Dispose (bool disposing)
		{
			// Only the handle-to-object mapping is dropped; no native release is sent, unlike
			// MonoMac.
			if (handle != IntPtr.Zero) {
				Runtime.Unregister (handle, this);
				handle = IntPtr.Zero;
			}
		}
	}
}
