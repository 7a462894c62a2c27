/*
 * Implements IServerProxy by relaying each server event to an optional delegate property set by
 * the host. Every handler checks its delegate for null first, so an unset delegate turns the event
 * into a no-op or yields a fixed default: false for authentication and certificate checks, 0 for
 * X.509 verification and cursor freeing.
 */
using System;
using VelvaLix;

namespace Daldevel.RemoteConnections
{
	public class ServerProxy : IServerProxy
	{
		public OnAuthentication AuthenticateCallback { get; set; }
		public OnServerClipboard ClipboardUpdatedCallback { get; set; }
        public OnError ErrorCallback { get; set; }
        public OnAuthentication GatewayAuthenticateCallback { get; set; }
		public OnRegionUpdated RegionUpdatedCallback { get; set; }
		public OnVerifyCertificate VerifyCertificateCallback { get; set; }
		public OnVerifyX509Certificate VerifyX509CertificateCallback { get; set; }
        public OnNewCursor NewCursorCallback { get; set; }
        public OnFreeCursor FreeCursorCallback { get; set; }
        public OnSetCursor SetCursorCallback { get; set; }
        public OnDefaultCursor DefaultCursorCallback { get; set; }

        /// <summary>
        /// The out values start as empty strings and are passed to the delegate by ref, so any the
        /// delegate leaves untouched come back empty. With no delegate, all three are empty and
        /// false is returned.
        /// </summary>
        public bool OnAuthentication(out String username, out String password, out String domain)
		{
			string lUsername = String.Empty;
			string lDomain = String.Empty;
			string lPassword = String.Empty;
			var lRetval = false;

			if (AuthenticateCallback != null) {
				lRetval = AuthenticateCallback (ref lUsername, ref lPassword, ref lDomain);
            }

			username = lUsername;
			password = lPassword;
			domain = lDomain;
			return lRetval;
		}

        public void OnError(int code)
        {
            if (ErrorCallback != null)
            {
                ErrorCallback(code);
            }
        }

		/// <summary>
		/// Same pattern as OnAuthentication, but for the gateway credentials.
		/// </summary>
		public bool OnGatewayAuthentication(out String username, out String password, out String domain)
		{
			string lUsername = String.Empty;
			string lDomain = String.Empty;
			string lPassword = String.Empty;
			var lRetval = false;

			if (GatewayAuthenticateCallback != null) {
				lRetval = GatewayAuthenticateCallback (ref lUsername, ref lPassword, ref lDomain);
            }

			username = lUsername;
			password = lPassword;
			domain = lDomain;
			return lRetval;
		}

		public void OnRegionUpdated(int x, int y, int width, int height)
		{
					if (RegionUpdatedCallback != null) {
						RegionUpdatedCallback (x, y, width, height);
					}
		}

		public void OnServerClipboard(string text)
		{
					if (ClipboardUpdatedCallback != null) {
						ClipboardUpdatedCallback (text);
					}
		}

		public bool OnVerifyCertificate(string subject, string issuer, string fingerprint)
		{
			if (VerifyCertificateCallback != null) {
				return VerifyCertificateCallback (subject, issuer, fingerprint);
			}
			return false;
		}

		public int OnVerifyX509Certificate (string data, string hostname, int port, uint flags)
		{
			if (VerifyX509CertificateCallback != null) {
				return VerifyX509CertificateCallback (data, hostname, port, flags);
			}
			return 0;
		}

        /// <summary>
        /// Opens a shared memory buffer named after the decimal cursor id and sized at 4 bytes per
        /// pixel, then passes its handle on. For example, a 32x32 cursor gives 32*32*4 = 4096
        /// bytes. No buffer is opened when no delegate is set.
        /// </summary>
        public void OnNewCursor(UInt32 id, Int64 data, int x, int y, int w, int h, int hotX, int hotY)
        {
            if (NewCursorCallback != null)
            {
                IMemoryBuffer buffer = SharedMemoryBuffer.NewInstanceRead(id.ToString(), w*h*4);
                NewCursorCallback(id, buffer.Handle, x, y, w, h, hotX, hotY);
            }
        }

        /// <summary>
        /// An IntPtr.Zero from the delegate maps to 0. Any other pointer is widened to a 64-bit
        /// value for the caller.
        /// </summary>
        public Int64 OnFreeCursor(UInt32 id)
        {
            if (FreeCursorCallback != null)
            {
                IntPtr ptr = FreeCursorCallback(id);
                return ptr == IntPtr.Zero ? 0 : ptr.ToInt64();
            }
            return 0;
        }

        public void OnSetCursor(UInt32 id)
        {
            if (SetCursorCallback != null)
            {
                SetCursorCallback(id);
            }
        }

        public void OnDefaultCursor()
        {
            if (DefaultCursorCallback != null)
            {
                DefaultCursorCallback();
            }
        }
    }
}
