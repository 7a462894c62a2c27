using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace NativeBindings {
	[Register ("ServerDrive", true)]
	public class ServerDrive : MonoMac.Foundation.NSObject {
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public ServerDrive (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public ServerDrive (IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == API.Messaging.this_assembly;
		}

		static IntPtr class_ptr = Class.GetHandle ("ServerDrive");
		public override IntPtr ClassHandle {
			get { return class_ptr; }
		}
	} /* class ServerDrive */
}
