using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace NativeBindings {
	[Register ("MRDPViewControllerDelegate", false)]
	public class MRDPViewControllerDelegate : MonoMac.Foundation.NSObject {
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MRDPViewControllerDelegate (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = false;
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public MRDPViewControllerDelegate (IntPtr handle) : base (handle)
		{
			IsDirectBinding = false;
		}
	} /* class MRDPViewControllerDelegate */
}
