using System;
using System.IO;
using System.Net;
using System.Security;

namespace DaldevelProtocols
{
	public enum CompletionCode
	{
		Success,
		Failure,
		ConnectionFailed,
		AuthenticationFailed,
		NotFound,
		ProxyNotSupported
	}

	public enum ProxyType
	{
		None,
		Http,
		Socks4,
		Socks4A,
		Socks5,
		Ssh
	}

	// A client of a file transfer protocol: the operations that a data source kept as a file needs.
	public interface IDaldevelProtocolsClient
	{
		CompletionCode Connect();

		CompletionCode Exists(string path);

		CompletionCode CreateDirectory(string path);

		CompletionCode Download(string path, Stream destination);

		CompletionCode Upload(string path, Stream source);
	}

	// WebDAV over HTTP(S): PROPFIND, MKCOL, GET and PUT, with the server's Basic or Digest authentication.
	public class WebDavClient : IDaldevelProtocolsClient
	{
		/// <summary>
		/// The number of bytes per read and write during uploads and downloads. With 0, Copy reads
		/// nothing and copies nothing. A negative size throws.
		/// </summary>
		private int transferBufferSize = 8192;

		public int TransferBufferSize
		{
			get
			{
				return this.transferBufferSize;
			}
			set
			{
				this.transferBufferSize = value;
			}
		}

		public bool UseSsl { get; set; }

		public string Host { get; set; }

		public int Port { get; set; }

		public string User { get; set; }

		public SecureString Password { get; set; }

		public string ProxyHost { get; set; }

		public int ProxyPort { get; set; }

		public string ProxyUser { get; set; }

		public SecureString ProxyPassword { get; set; }

		public ProxyType ProxyType { get; set; }

		public string SshKeyPath { get; set; }

		public SecureString SshKeyPassword { get; set; }

		// the server answers a PROPFIND of its root: it is reachable and takes the credentials
		public CompletionCode Connect()
		{
			return this.Exists("/");
		}

		public CompletionCode Exists(string path)
		{
			return this.Send("PROPFIND", path, null, null);
		}

		// MKCOL of one collection (its parent must exist)
		public CompletionCode CreateDirectory(string path)
		{
			// MKCOL names a collection, so a trailing slash is added: "/a/b" becomes "/a/b/".
			return this.Send("MKCOL", path.EndsWith("/") ? path : path + "/", null, null);
		}

		public CompletionCode Download(string path, Stream destination)
		{
			return this.Send("GET", path, null, destination);
		}

		public CompletionCode Upload(string path, Stream source)
		{
			return this.Send("PUT", path, source, null);
		}

		private CompletionCode Send(string method, string path, Stream body, Stream destination)
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create(this.GetUri(path));
			request.Method = method;
			// A 3xx answer is not followed. It maps to Failure like any other status outside 2xx.
			request.AllowAutoRedirect = false;
			if (!string.IsNullOrEmpty(this.User))
			{
				// Without a user name no credentials are set. A null password is sent as an empty
				// one.
				request.Credentials = new NetworkCredential(this.User, this.Password ?? new SecureString());
			}

			switch (this.ProxyType)
			{
				case ProxyType.None:
					// A null Proxy also skips the system proxy, so the request goes direct.
					request.Proxy = null;
					break;
				case ProxyType.Http:
					WebProxy proxy = new WebProxy(this.ProxyHost, this.ProxyPort);
					if (!string.IsNullOrEmpty(this.ProxyUser))
					{
						proxy.Credentials = new NetworkCredential(this.ProxyUser, this.ProxyPassword ?? new SecureString());
					}
					request.Proxy = proxy;
					break;
				default:
					// SOCKS and SSH tunnels are not carried by HTTP requests
					return CompletionCode.ProxyNotSupported;
			}

			if (method == "PROPFIND")
			{
				// Depth 0 makes PROPFIND ask about the resource itself, not its children.
				request.Headers["Depth"] = "0";
			}

			try
			{
				if (body != null)
				{
					// Only the bytes from the current position onward are sent. The stream must
					// support Length and Position.
					request.ContentLength = body.Length - body.Position;
					using (Stream requestStream = request.GetRequestStream())
					{
						this.Copy(body, requestStream);
					}
				}
				else if (method != "GET")
				{
					// Methods without a body declare Content-Length 0. GET sets none.
					request.ContentLength = 0;
				}

				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					if (destination != null)
					{
						using (Stream responseStream = response.GetResponseStream())
						{
							this.Copy(responseStream, destination);
						}
					}
					return ToCompletionCode(response.StatusCode);
				}
			}
			catch (WebException e)
			{
				HttpWebResponse response = e.Response as HttpWebResponse;
				if (response == null)
				{
					// If there is no response, a protocol error still counts as Failure. Anything
					// else, such as a failed name lookup, a timeout or a refused connection,
					// counts as ConnectionFailed.
					return e.Status == WebExceptionStatus.ProtocolError ? CompletionCode.Failure : CompletionCode.ConnectionFailed;
				}
				using (response)
				{
					return ToCompletionCode(response.StatusCode);
				}
			}
		}

		private Uri GetUri(string path)
		{
			// A port of 0 or less becomes -1, which UriBuilder reads as the scheme's default (80
			// or 443).
			UriBuilder builder = new UriBuilder(this.UseSsl ? Uri.UriSchemeHttps : Uri.UriSchemeHttp, this.Host, this.Port > 0 ? this.Port : -1);
			builder.Path = path;
			return builder.Uri;
		}

		private void Copy(Stream source, Stream destination)
		{
			byte[] buffer = new byte[this.TransferBufferSize];
			int read;
			while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
			{
				destination.Write(buffer, 0, read);
			}
		}

		private static CompletionCode ToCompletionCode(HttpStatusCode status)
		{
			int code = (int)status;
			// Any 2xx is success, for example 201 after PUT or MKCOL and 207 for PROPFIND.
			if (code >= 200 && code < 300)
			{
				return CompletionCode.Success;
			}
			switch (status)
			{
				case HttpStatusCode.Unauthorized:
				case HttpStatusCode.Forbidden:
					return CompletionCode.AuthenticationFailed;
				case HttpStatusCode.NotFound:
				// WebDAV answers MKCOL or PUT with 409 Conflict when a parent collection is
				// missing, so 409 reads as NotFound.
				case HttpStatusCode.Conflict:
					return CompletionCode.NotFound;
				default:
					return CompletionCode.Failure;
			}
		}
	}
}
