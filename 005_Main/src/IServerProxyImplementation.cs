/*
 * Implements IServerProxy by forwarding every callback to an IRpcProxyCallbackHandler as a generic
 * call. Each call passes the arguments boxed into an object array, along with this instance, the
 * stored calleeID, the interface name, the method name and the reflected method. The
 * authentication, error, region, clipboard and certificate callbacks run the handler inside
 * Task.Factory.StartNew and block on its Result. The four cursor callbacks call the handler
 * directly on the caller's thread. Results and out values are recovered with Convert.ChangeType.
 */
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using Daldevel.RemoteConnections;
using VelvaLix;
using System.Reflection;

public class IServerProxyImplementation : IServerProxy
{
	private IRpcProxyCallbackHandler handler;
	private uint? calleeID;

	public IServerProxyImplementation(IRpcProxyCallbackHandler handler, uint? calleeID)
	{
		this.handler = handler;
		this.calleeID = calleeID;
	}

	public bool OnAuthentication(out string username, out string password, out string domain)
	{ username = null; password = null; domain = null; object[] parameters = new object[]{username, password, domain};
	// Captured here and not inside the lambda, because GetCurrentMethod called there would
	// describe the lambda rather than OnAuthentication.
	System.Reflection.MethodBase methodBase = System.Reflection.MethodBase.GetCurrentMethod();
	Task<object> resultTask = Task.Factory.StartNew(() => handler.HandleCallback(this, calleeID, "IServerProxy", "OnAuthentication", parameters, methodBase));
	// Result blocks until the handler returns. An exception thrown by the handler surfaces here
	// wrapped in an AggregateException.
	object ret = resultTask.Result;
	// A null slot converts to a null string. Any other value goes through IConvertible, so an int
	// 5 would become "5".
	username = (string)Convert.ChangeType(parameters[0],typeof(string));
	password = (string)Convert.ChangeType(parameters[1],typeof(string));
	domain = (string)Convert.ChangeType(parameters[2],typeof(string));
	// A handler result of int 1 converts to true. A null result throws InvalidCastException,
	// because bool is a value type.
	return (bool)Convert.ChangeType(ret, typeof(bool)); }

	public bool OnGatewayAuthentication(out string username, out string password, out string domain)
	{ username = null; password = null; domain = null; object[] parameters = new object[]{username, password, domain};
	System.Reflection.MethodBase methodBase = System.Reflection.MethodBase.GetCurrentMethod();
	Task<object> resultTask = Task.Factory.StartNew(() => handler.HandleCallback(this, calleeID, "IServerProxy", "OnGatewayAuthentication", parameters, methodBase));
	object ret = resultTask.Result;
	username = (string)Convert.ChangeType(parameters[0],typeof(string));
	password = (string)Convert.ChangeType(parameters[1],typeof(string));
	domain = (string)Convert.ChangeType(parameters[2],typeof(string));
	return (bool)Convert.ChangeType(ret, typeof(bool)); }

	public void OnError(int code)
	{ object[] parameters = new object[]{code};
	System.Reflection.MethodBase methodBase = System.Reflection.MethodBase.GetCurrentMethod();
	Task<object> resultTask = Task.Factory.StartNew(() => handler.HandleCallback(this, calleeID, "IServerProxy", "OnError", parameters, methodBase));
	// Reading Result makes OnError wait for the handler to finish and rethrows any failure it
	// raised.
	object ret = resultTask.Result;
	 }

	public void OnRegionUpdated(int x, int y, int width, int height)
	{ object[] parameters = new object[]{x, y, width, height};
	System.Reflection.MethodBase methodBase = System.Reflection.MethodBase.GetCurrentMethod();
	Task<object> resultTask = Task.Factory.StartNew(() => handler.HandleCallback(this, calleeID, "IServerProxy", "OnRegionUpdated", parameters, methodBase));
	object ret = resultTask.Result;
	 }

	public void OnServerClipboard(string text)
	{ object[] parameters = new object[]{text};
	System.Reflection.MethodBase methodBase = System.Reflection.MethodBase.GetCurrentMethod();
	Task<object> resultTask = Task.Factory.StartNew(() => handler.HandleCallback(this, calleeID, "IServerProxy", "OnServerClipboard", parameters, methodBase));
	object ret = resultTask.Result;
	 }

	public bool OnVerifyCertificate(string subject, string issuer, string fingerprint)
	{ object[] parameters = new object[]{subject, issuer, fingerprint};
	System.Reflection.MethodBase methodBase = System.Reflection.MethodBase.GetCurrentMethod();
	Task<object> resultTask = Task.Factory.StartNew(() => handler.HandleCallback(this, calleeID, "IServerProxy", "OnVerifyCertificate", parameters, methodBase));
	object ret = resultTask.Result;
	return (bool)Convert.ChangeType(ret, typeof(bool)); }

	public int OnVerifyX509Certificate(string data, string hostname, int port, uint flags)
	{ object[] parameters = new object[]{data, hostname, port, flags};
	System.Reflection.MethodBase methodBase = System.Reflection.MethodBase.GetCurrentMethod();
	Task<object> resultTask = Task.Factory.StartNew(() => handler.HandleCallback(this, calleeID, "IServerProxy", "OnVerifyX509Certificate", parameters, methodBase));
	object ret = resultTask.Result;
	// The result is converted to int, so a long 0 becomes 0. A null result throws.
	return (int)Convert.ChangeType(ret, typeof(int)); }
	/// <summary>
	/// The cursor callbacks skip the task and run the handler synchronously, so they return only
	/// after the handler does.
	/// </summary>
	public void OnNewCursor(uint id, long data, int x, int y, int w, int h, int hotX, int hotY)
	{ object[] parameters = new object[]{id, data, x, y, w, h, hotX, hotY};
	handler.HandleCallback(this, calleeID, "IServerProxy", "OnNewCursor", parameters, System.Reflection.MethodBase.GetCurrentMethod()); }
	public long OnFreeCursor(uint id)
	{ object[] parameters = new object[]{id};
	object ret = handler.HandleCallback(this, calleeID, "IServerProxy", "OnFreeCursor", parameters, System.Reflection.MethodBase.GetCurrentMethod());
	// A handler result of int 42 converts to 42L. A null result throws.
	return (long)Convert.ChangeType(ret, typeof(long)); }
	public void OnSetCursor(uint id)
	{ object[] parameters = new object[]{id};
	handler.HandleCallback(this, calleeID, "IServerProxy", "OnSetCursor", parameters, System.Reflection.MethodBase.GetCurrentMethod()); }
	public void OnDefaultCursor()
	{ object[] parameters = new object[]{};
	handler.HandleCallback(this, calleeID, "IServerProxy", "OnDefaultCursor", parameters, System.Reflection.MethodBase.GetCurrentMethod()); }
}
