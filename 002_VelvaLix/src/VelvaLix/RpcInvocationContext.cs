using System;

namespace VelvaLix
{
	/// <summary>
	///     Who is calling: set on the thread that runs an incoming call.
	/// </summary>
	public class RpcInvocationContext
	{
		[ThreadStatic]
		private static RpcInvocationContext current;

		internal RpcInvocationContext(uint? id, BaseConnection connection, RpcClientBase client)
		{
			this.ID = id;
			this.Connection = connection;
			this.Client = client;
		}

		public static RpcInvocationContext Current
		{
			get { return current; }
			internal set { current = value; }
		}

		public uint? ID { get; }

		internal BaseConnection Connection { get; }

		public RpcClientBase Client { get; }
	}
}
