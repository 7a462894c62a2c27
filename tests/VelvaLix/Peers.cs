/*
 * Declares the interfaces and callees used by the RPC tests: IViewer runs on the server, ISession
 * on the client, and ICounter covers a ref argument and a set-only property. Session.Connect calls
 * back into the viewer while its own caller waits, so a test call nests calls in the other
 * direction. ViewerProxy and SessionProxy pass every member to
 * IRpcProxyCallbackHandler.HandleCallback with the interface name, member name, argument array and
 * current method, then copy out values back from that array.
 */
using System;
using System.Reflection;
using System.Threading;
using VelvaLix;

namespace Tests.VelvaLix
{
	// What the server serves (as 005 serves IServerProxy).
	public interface IViewer
	{
		bool OnAuthentication(out string username, out string password, out bool remember);

		long OnFreeCursor(uint id);
	}

	// What the client serves (as 006 serves IClientProxy).
	public interface ISession
	{
		uint Port { get; set; }

		bool Connect(string host, out int attempts, out long ticket);
	}

	// A ref argument and a set-only property.
	public interface ICounter
	{
		int Step { set; }

		void Add(ref int total);
	}

	public class Counter : ICounter
	{
		private int step;

		public int Step
		{
			set { this.step = value; }
		}

		public void Add(ref int total)
		{
			total += this.step;
		}
	}

	public class Viewer : IViewer
	{
		/// <summary>
		/// Starts set; a test resets it so OnFreeCursor blocks past the call timeout, then sets it
		/// again.
		/// </summary>
		public ManualResetEventSlim Gate { get; } = new ManualResetEventSlim(true);

		public bool OnAuthentication(out string username, out string password, out bool remember)
		{
			username = "alice";
			password = "s3cret";
			remember = true;
			return true;
		}

		public long OnFreeCursor(uint id)
		{
			this.Gate.Wait();
			if (id == 0)
			{
				throw new ArgumentException("no cursor 0");
			}

			// For example id 4000000000 gives -4000000000000, which the tests expect as the
			// ticket.
			return -(long)id * 1000;
		}
	}

	// Connect calls the viewer back while the server waits for Connect's result.
	public class Session : ISession
	{
		/// <summary>
		/// Invoked on each call, so the callee can be registered before the proxy it returns
		/// exists; a test passes one that returns null.
		/// </summary>
		private readonly Func<IViewer> viewer;

		public Session(Func<IViewer> viewer)
		{
			this.viewer = viewer;
		}

		public uint Port { get; set; }

		public bool Connect(string host, out int attempts, out long ticket)
		{
			string username, password;
			bool remember;
			bool authenticated = this.viewer().OnAuthentication(out username, out password, out remember);
			attempts = -3;
			// The port doubles as the cursor id, so the ticket comes from a nested call to the
			// viewer.
			ticket = this.viewer().OnFreeCursor(this.Port);
			// True only when authentication succeeded, remember is set and the host and
			// credentials all match.
			return authenticated && remember && host == "rdp.example" && username + ":" + password == "alice:s3cret";
		}
	}

	// Ready proxy classes, written as 005's IServerProxyImplementation / IClientProxyImplementation are.
	public class ViewerProxy : IViewer
	{
		private readonly IRpcProxyCallbackHandler handler;
		private readonly uint? calleeID;

		public ViewerProxy(IRpcProxyCallbackHandler handler, uint? calleeID)
		{
			this.handler = handler;
			this.calleeID = calleeID;
		}

		public bool OnAuthentication(out string username, out string password, out bool remember)
		{
			username = null; password = null; remember = false;
			// The out values are read back from this array after the call, not from the locals set
			// above.
			object[] parameters = { username, password, remember };
			object ret = this.handler.HandleCallback(this, this.calleeID, "IViewer", "OnAuthentication", parameters, MethodBase.GetCurrentMethod());
			username = (string)parameters[0];
			password = (string)parameters[1];
			remember = (bool)Convert.ChangeType(parameters[2], typeof(bool));
			// Convert.ChangeType throws InvalidCastException if HandleCallback returns null for
			// this value type.
			return (bool)Convert.ChangeType(ret, typeof(bool));
		}

		public long OnFreeCursor(uint id)
		{
			object ret = this.handler.HandleCallback(this, this.calleeID, "IViewer", "OnFreeCursor", new object[] { id }, MethodBase.GetCurrentMethod());
			return (long)Convert.ChangeType(ret, typeof(long));
		}
	}

	public class SessionProxy : ISession
	{
		private readonly IRpcProxyCallbackHandler handler;
		private readonly uint? calleeID;

		public SessionProxy(IRpcProxyCallbackHandler handler, uint? calleeID)
		{
			this.handler = handler;
			this.calleeID = calleeID;
		}

		public uint Port
		{
			// Accessors go by their compiled names, get_Port and set_Port.
			get { return (uint)Convert.ChangeType(this.handler.HandleCallback(this, this.calleeID, "ISession", "get_Port", new object[0], MethodBase.GetCurrentMethod()), typeof(uint)); }
			set { this.handler.HandleCallback(this, this.calleeID, "ISession", "set_Port", new object[] { value }, MethodBase.GetCurrentMethod()); }
		}

		public bool Connect(string host, out int attempts, out long ticket)
		{
			attempts = 0; ticket = 0;
			object[] parameters = { host, attempts, ticket };
			object ret = this.handler.HandleCallback(this, this.calleeID, "ISession", "Connect", parameters, MethodBase.GetCurrentMethod());
			attempts = (int)Convert.ChangeType(parameters[1], typeof(int));
			ticket = (long)Convert.ChangeType(parameters[2], typeof(long));
			return (bool)Convert.ChangeType(ret, typeof(bool));
		}
	}
}
