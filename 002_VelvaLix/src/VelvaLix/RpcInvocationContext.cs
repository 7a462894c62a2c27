namespace VelvaLix
{
	/// <summary>
	///     Who is calling: the client that RpcServer last took.
	/// </summary>
	public class RpcInvocationContext
	{
		internal RpcInvocationContext(uint? id, BaseConnection connection, RpcClientBase client)
		{
			this.ID = id;
			this.Connection = connection;
			this.Client = client;
		}

		public static RpcInvocationContext Current { get; internal set; }

		public uint? ID { get; }

		internal BaseConnection Connection { get; }

		public RpcClientBase Client { get; }
	}
}
