using VelvaLix.Serialization;
using VelvaLix.Utils;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace VelvaLix
{
	/// <summary>
	///     What a server and a client share: callees registered here and called by the peer, and proxies
	///     whose calls go to the peer's callees.
	/// </summary>
	public abstract class RpcClientBase : IRpcProxyCallbackHandler
	{
		private class Callee
		{
			public Callee(RpcInterface @interface, object instance)
			{
				Interface = @interface;
				Instance = instance;
			}

			public RpcInterface Interface { get; }

			public object Instance { get; }
		}

		private readonly Dictionary<string, Callee> callees = new Dictionary<string, Callee>();

		private readonly IArgumentSerializer serializer = new MsgPackArgumentSerializer();

		public Logger Logger { get; protected set; }

		/// <summary>
		///     Makes <paramref name="callee"/> callable by the peer, under the name of the interface it implements.
		/// </summary>
		public virtual void RegisterCallee(object callee)
		{
			RpcInterface @interface = RpcInterface.CreateDefinition(callee.GetType());
			Logger.Log($"Registering callee {callee.GetType().Name} as {@interface.Name}", LogFlags.Trace);

			lock (callees)
			{
				callees[@interface.Name] = new Callee(@interface, callee);
				Monitor.PulseAll(callees);
			}
		}

		/// <summary>
		///     A proxy whose calls go to the peer's callee: T is either a ready proxy class (with a constructor
		///     taking an IRpcProxyCallbackHandler and the callee ID) or an interface, whose proxy is compiled here.
		/// </summary>
		/// <param name="calleeID">Which peer (a server's client ID); null when there is only one.</param>
		public T CreateProxy<T>(uint? calleeID = null)
		{
			Type type = typeof(T);
			RpcInterface @interface = ResolveProxyInterface(type, !type.IsInterface);

			if (type.IsInterface)
			{
				return RpcProxyGenerator.GetProxy<T>(this, @interface, calleeID, Logger);
			}

			return RpcProxyGenerator.InstanciateProxy<T>(this, calleeID);
		}

		public abstract void Close();

		public object HandleCallback(object proxy, uint? calleeID, string interfaceName, string procedureName, object[] parameters, MethodBase method)
		{
			MethodInfo methodInfo = (MethodInfo)method;
			RpcResultMessage result = HandleCallback(CreateCallMessage(interfaceName, procedureName, parameters, methodInfo), calleeID);
			return ReadResult(result, parameters, methodInfo);
		}

		public async Task<object> HandleCallbackAsync(object proxy, uint? calleeID, string interfaceName, string procedureName, object[] parameters, MethodBase method)
		{
			MethodInfo methodInfo = (MethodInfo)method;
			RpcResultMessage result = await HandleCallbackAsync(CreateCallMessage(interfaceName, procedureName, parameters, methodInfo), calleeID);
			return ReadResult(result, parameters, methodInfo);
		}

		/// <summary>
		///     Sends the call to the peer and waits for its result; null when there is no peer to call.
		/// </summary>
		internal abstract RpcResultMessage HandleCallback(RpcCallMessage message, uint? calleeID);

		internal abstract Task<RpcResultMessage> HandleCallbackAsync(RpcCallMessage message, uint? calleeID);

		internal abstract RpcInterface ResolveProxyInterface(Type type, bool implemented);

		internal abstract void HandleRegisterMessage(BaseConnection connection, RpcRegisterMessage message);

		internal abstract uint? GetID(BaseConnection connection);

		internal virtual void HandleConnectionEstablished(BaseConnection connection)
		{
			Logger.Log($"Connection established with {connection}", LogFlags.Trace);

			connection.OnMessage += Connection_OnMessage;
			connection.OnLost += HandleConnectionLost;
		}

		internal virtual void HandleConnectionLost(BaseConnection connection)
		{
			Logger.Log($"Connection lost with {connection}", LogFlags.Trace);
		}

		private RpcCallMessage CreateCallMessage(string interfaceName, string procedureName, object[] parameters, MethodInfo method)
		{
			return new RpcCallMessage
			{
				CallID = DaldevelID.NewID(),
				InterfaceName = interfaceName,
				ProcedureName = procedureName,
				Input = serializer.SerializeCallIn(method, parameters)
			};
		}

		private object ReadResult(RpcResultMessage result, object[] parameters, MethodInfo method)
		{
			if (result == null)
			{
				return null;
			}

			if (result.Error != null)
			{
				throw new InvalidOperationException(result.Error);
			}

			return serializer.DeserializeCallOut(method, result.Output, parameters);
		}

		private void Connection_OnMessage(BaseConnection connection, RpcMessage message)
		{
			RpcCallMessage call = message as RpcCallMessage;
			if (call != null)
			{
				// Each call runs on its own thread, so that a callee can call the peer back while the peer waits.
				Task.Factory.StartNew(() => HandleCallMessage(connection, call), TaskCreationOptions.LongRunning);
				return;
			}

			RpcRegisterMessage register = message as RpcRegisterMessage;
			if (register != null)
			{
				HandleRegisterMessage(connection, register);
			}
		}

		private void HandleCallMessage(BaseConnection connection, RpcCallMessage message)
		{
			RpcResultMessage result = new RpcResultMessage { CallID = message.CallID };

			try
			{
				Callee callee = WaitForCallee(message.InterfaceName);
				RpcProcedure procedure = callee?.Interface.GetProcedure(message.ProcedureName);

				if (procedure == null)
				{
					throw new MissingMethodException(message.InterfaceName, message.ProcedureName);
				}

				MethodInfo method = procedure.MethodInfo;
				ParameterInfo[] parameterInfos = method.GetParameters();
				object[] parameters = new object[parameterInfos.Length];

				serializer.DeserializeCallIn(method, message.Input, parameters);

				for (int i = 0; i < parameters.Length; i++)
				{
					Type type = parameterInfos[i].ParameterType;
					parameters[i] = ConvertArgument(parameters[i], type.IsByRef ? type.GetElementType() : type);
				}

				object returnValue;
				try
				{
					returnValue = method.Invoke(callee.Instance, parameters);
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException;
				}

				result.Output = serializer.SerializeCallOut(method, returnValue, parameters);
			}
			catch (Exception e)
			{
				Logger.Log($"Call {message.CallID} of {message.InterfaceName}.{message.ProcedureName} failed: {e}", LogFlags.Error);
				result.Error = $"{message.InterfaceName}.{message.ProcedureName}: {e.GetType().Name}: {e.Message}";
			}

			try
			{
				connection.Send(result);
			}
			catch (Exception e)
			{
				Logger.Log($"Result of call {message.CallID} not sent: {e.Message}", LogFlags.Error);
			}
		}

		/// <summary>
		///     The callee registered for the interface; a call that comes before its callee is registered
		///     waits for it up to BaseConnectionSettings.CallTimeout.
		/// </summary>
		private Callee WaitForCallee(string interfaceName)
		{
			int timeout = BaseConnectionSettings.CallTimeout;
			DateTime deadline = DateTime.UtcNow.AddMilliseconds(timeout > 0 ? timeout : int.MaxValue);

			lock (callees)
			{
				Callee callee;
				while (!callees.TryGetValue(interfaceName, out callee))
				{
					TimeSpan left = deadline - DateTime.UtcNow;
					if (left <= TimeSpan.Zero)
					{
						return null;
					}

					Monitor.Wait(callees, left);
				}

				return callee;
			}
		}

		private static object ConvertArgument(object value, Type type)
		{
			if (value == null || type.IsInstanceOfType(value))
			{
				return value;
			}

			if (type.IsEnum)
			{
				return Enum.ToObject(type, value);
			}

			return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
		}
	}
}
