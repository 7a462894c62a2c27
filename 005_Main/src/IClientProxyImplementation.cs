/*
 * Forwards every IClientProxy property read, property write and method call to the
 * IRpcProxyCallbackHandler given at construction. Each call passes along the calleeID, the
 * interface name, the member name, the boxed arguments and the MethodBase of the running member.
 * Each member packs its arguments into an object array, captures its own MethodBase, starts
 * HandleCallback as a task and blocks on task.Result, so to the caller every call is synchronous.
 * Getters and Connect convert the returned object to the declared type with Convert.ChangeType;
 * setters and void methods wait for the handler but discard what it returns. The two fields set in
 * the constructor are the only state, and no member changes them.
 */
using Daldevel.RemoteConnections;
using VelvaLix;
using System;
using System.Reflection;
using System.Threading.Tasks;

/// <summary>
/// Holds no values of its own: every property read goes back through the handler, so a value read
/// right after a write is whatever the handler returns, not a cached copy of what was written.
/// </summary>
public class IClientProxyImplementation:IClientProxy
{
	/// <summary>
	/// Receives every forwarded call; set once in the constructor and read by all members,
	/// including from inside the started tasks.
	/// </summary>
	IRpcProxyCallbackHandler handler;
	/// <summary>
	/// Passed unchanged to every HandleCallback call, so the handler can tell which callee this
	/// proxy stands for; null is allowed and is forwarded as null.
	/// </summary>
	uint? calleeID;

	/// <summary>
	/// Nothing is checked here, so a null handler is not caught until a member runs: the
	/// NullReferenceException then happens inside the task and reaches the caller wrapped in an
	/// AggregateException from task.Result.
	/// </summary>
	public IClientProxyImplementation(IRpcProxyCallbackHandler handler, uint? calleeID)
	{
		this.handler = handler;
		this.calleeID = calleeID;
	}
	public int CodecLevel
	{
		// Every getter follows the same steps: empty argument array, own MethodBase,
		// HandleCallback on a task, blocking wait, then a Convert.ChangeType to the property type.
		get
		{
			// Getters take no arguments, so the handler receives a zero-length array rather than
			// null.
			var parameters = new object[] { };

			// Must be taken here, outside the lambda: inside the lambda GetCurrentMethod would
			// report the lambda's own method instead of get_CodecLevel.
			var methodBase = MethodInfo.GetCurrentMethod();

			// StartNew uses TaskScheduler.Current, which is the thread pool unless this getter is
			// itself running inside a task on some other scheduler.
			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_CodecLevel", parameters, methodBase);
				});
			// Blocks until HandleCallback finishes; any exception it throws comes out here wrapped
			// in an AggregateException rather than as itself.
			object rtn = task.Result;

			// The handler may return any IConvertible: a boxed long 24 becomes int 24, while a
			// null result throws InvalidCastException because int is a value type, and a value
			// outside the int range throws OverflowException.
			return (int)Convert.ChangeType(rtn, typeof(int));
		}
		set
		{
			// The new value is boxed as the single element of the array, so the handler sees an
			// object[] of length 1 whatever the property type.
			var parameters = new object[] { value };

			// The MethodBase here is set_CodecLevel, whose name matches the string passed below,
			// since property setters are named set_ plus the property name.
			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_CodecLevel", parameters, methodBase);
				});
			// Waiting here makes the setter return only after the handler is done and lets its
			// exceptions reach the caller; the returned object is never read.
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Same round trip as CodecLevel; a returned string "32" also converts, since
	/// Convert.ChangeType parses strings through IConvertible.
	/// </summary>
	public int ColorDepth
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_ColorDepth", parameters, methodBase);
				});
			object rtn = task.Result;

			return (int)Convert.ChangeType(rtn, typeof(int));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_ColorDepth", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Bool properties convert through Convert.ChangeType as well: a returned int 0 gives false and
	/// any other int gives true, the string "True" gives true, but the string "1" throws
	/// FormatException.
	/// </summary>
	public bool ConsoleMode
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_ConsoleMode", parameters, methodBase);
				});
			object rtn = task.Result;

			return (bool)Convert.ChangeType(rtn, typeof(bool));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_ConsoleMode", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// For string properties a null result comes back as null instead of throwing, because string
	/// is not a value type; a returned int 5 comes back as "5".
	/// </summary>
	public string Domain
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_Domain", parameters, methodBase);
				});
			object rtn = task.Result;

			return (string)Convert.ChangeType(rtn, typeof(string));
		}
		set
		{
			// Assigning null still yields a one-element array whose element is null.
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_Domain", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Returned values convert the same way as for ConsoleMode.
	/// </summary>
	public bool GatewayBypassLocal
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_GatewayBypassLocal", parameters, methodBase);
				});
			object rtn = task.Result;

			return (bool)Convert.ChangeType(rtn, typeof(bool));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_GatewayBypassLocal", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// String conversion as for Domain; a returned object that is neither a string nor IConvertible
	/// throws InvalidCastException.
	/// </summary>
	public string GatewayDomain
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_GatewayDomain", parameters, methodBase);
				});
			object rtn = task.Result;

			return (string)Convert.ChangeType(rtn, typeof(string));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_GatewayDomain", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Same steps as GatewayDomain, using the accessor names get_GatewayHostname and
	/// set_GatewayHostname.
	/// </summary>
	public string GatewayHostname
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_GatewayHostname", parameters, methodBase);
				});
			object rtn = task.Result;

			return (string)Convert.ChangeType(rtn, typeof(string));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_GatewayHostname", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// The value is handed to the handler in the argument array exactly as given; this class does
	/// nothing else with it.
	/// </summary>
	public string GatewayPassword
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_GatewayPassword", parameters, methodBase);
				});
			object rtn = task.Result;

			return (string)Convert.ChangeType(rtn, typeof(string));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_GatewayPassword", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Conversion to uint range-checks the result: a returned int 8080 becomes 8080u, but a
	/// returned -1 throws OverflowException.
	/// </summary>
	public uint GatewayPort
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_GatewayPort", parameters, methodBase);
				});
			object rtn = task.Result;

			return (uint)Convert.ChangeType(rtn, typeof(uint));
		}
		set
		{
			// The value is boxed as uint, so the handler receives a uint, not an int.
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_GatewayPort", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Same steps as GatewayPassword, using the accessor names get_GatewayUsername and
	/// set_GatewayUsername.
	/// </summary>
	public string GatewayUsername
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_GatewayUsername", parameters, methodBase);
				});
			object rtn = task.Result;

			return (string)Convert.ChangeType(rtn, typeof(string));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_GatewayUsername", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Converted like CodecLevel; a returned double 600.6 becomes 601, since Convert rounds to the
	/// nearest integer instead of truncating.
	/// </summary>
	public int Height
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_Height", parameters, methodBase);
				});
			object rtn = task.Result;

			return (int)Convert.ChangeType(rtn, typeof(int));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_Height", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// A null result is returned as null, as with Domain.
	/// </summary>
	public string Host
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_Host", parameters, methodBase);
				});
			object rtn = task.Result;

			return (string)Convert.ChangeType(rtn, typeof(string));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_Host", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Any integral or numeric string result within int range is accepted by the conversion below.
	/// </summary>
	public int KeyboardLayout
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_KeyboardLayout", parameters, methodBase);
				});
			object rtn = task.Result;

			return (int)Convert.ChangeType(rtn, typeof(int));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_KeyboardLayout", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Converted to bool as for ConsoleMode.
	/// </summary>
	public bool NetworkLevelAuthentication
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_NetworkLevelAuthentication", parameters, methodBase);
				});
			object rtn = task.Result;

			return (bool)Convert.ChangeType(rtn, typeof(bool));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_NetworkLevelAuthentication", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Same steps as GatewayPassword, with the accessor names get_Password and set_Password.
	/// </summary>
	public string Password
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_Password", parameters, methodBase);
				});
			object rtn = task.Result;

			return (string)Convert.ChangeType(rtn, typeof(string));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_Password", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Conversion to uint as for GatewayPort; negative or too-large results throw
	/// OverflowException.
	/// </summary>
	public uint Port
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_Port", parameters, methodBase);
				});
			object rtn = task.Result;

			return (uint)Convert.ChangeType(rtn, typeof(uint));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_Port", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Whatever string the handler returns is passed through, and a null result stays null.
	/// </summary>
	public string PreConnectionBlob
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_PreConnectionBlob", parameters, methodBase);
				});
			object rtn = task.Result;

			return (string)Convert.ChangeType(rtn, typeof(string));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_PreConnectionBlob", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Converted to bool; the conversion has no notion of missing, so a null result gives false.
	/// </summary>
	public bool RedirectAllDrives
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_RedirectAllDrives", parameters, methodBase);
				});
			object rtn = task.Result;

			return (bool)Convert.ChangeType(rtn, typeof(bool));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_RedirectAllDrives", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Same steps as RedirectAllDrives, using the accessor names get_RedirectClipboard and
	/// set_RedirectClipboard.
	/// </summary>
	public bool RedirectClipboard
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_RedirectClipboard", parameters, methodBase);
				});
			object rtn = task.Result;

			return (bool)Convert.ChangeType(rtn, typeof(bool));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_RedirectClipboard", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Same steps as RedirectAllDrives, using the accessor names get_RedirectHomeDrive and
	/// set_RedirectHomeDrive.
	/// </summary>
	public bool RedirectHomeDrive
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_RedirectHomeDrive", parameters, methodBase);
				});
			object rtn = task.Result;

			return (bool)Convert.ChangeType(rtn, typeof(bool));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_RedirectHomeDrive", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Unlike the other Redirect properties this one is an int, so its result goes through the int
	/// conversion and a returned bool true gives 1.
	/// </summary>
	public int RedirectAudio
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_RedirectAudio", parameters, methodBase);
				});
			object rtn = task.Result;

			return (int)Convert.ChangeType(rtn, typeof(int));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_RedirectAudio", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Same steps as RedirectAllDrives, using the accessor names get_RedirectCapture and
	/// set_RedirectCapture.
	/// </summary>
	public bool RedirectCapture
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_RedirectCapture", parameters, methodBase);
				});
			object rtn = task.Result;

			return (bool)Convert.ChangeType(rtn, typeof(bool));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_RedirectCapture", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Same steps as RedirectAllDrives, using the accessor names get_RestrictedAdminMode and
	/// set_RestrictedAdminMode.
	/// </summary>
	public bool RestrictedAdminMode
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_RestrictedAdminMode", parameters, methodBase);
				});
			object rtn = task.Result;

			return (bool)Convert.ChangeType(rtn, typeof(bool));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_RestrictedAdminMode", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Same steps as RedirectAllDrives, using the accessor names get_SmartSizing and
	/// set_SmartSizing.
	/// </summary>
	public bool SmartSizing
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_SmartSizing", parameters, methodBase);
				});
			object rtn = task.Result;

			return (bool)Convert.ChangeType(rtn, typeof(bool));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_SmartSizing", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Same steps as Domain, using the accessor names get_Username and set_Username.
	/// </summary>
	public string Username
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_Username", parameters, methodBase);
				});
			object rtn = task.Result;

			return (string)Convert.ChangeType(rtn, typeof(string));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_Username", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Converted like Height; Width and Height are fetched separately, so reading both costs two
	/// blocking handler calls.
	/// </summary>
	public int Width
	{
		get
		{
			var parameters = new object[] { };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "get_Width", parameters, methodBase);
				});
			object rtn = task.Result;

			return (int)Convert.ChangeType(rtn, typeof(int));
		}
		set
		{
			var parameters = new object[] { value };

			var methodBase = MethodInfo.GetCurrentMethod();

			var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "set_Width", parameters, methodBase);
				});
			object rtn = task.Result;

		}
	}

	/// <summary>
	/// Arguments go in declared order, name then path, so the handler can pair them with the
	/// MethodBase's parameters by position.
	/// </summary>
	public void AddRedirectedDrive(string name, string path)
	{
		var parameters = new object[] { name, path, };

		var methodBase = MethodInfo.GetCurrentMethod();

		var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "AddRedirectedDrive", parameters, methodBase);
				});
		// The handler's result is ignored; the call still waits, so a failure in the handler
		// reaches the caller.
		object rtn = task.Result;

	}

	/// <summary>
	/// The only method whose result is used: it converts to bool as the bool getters do, so a
	/// returned 0 gives false.
	/// </summary>
	public bool Connect()
	{
		var parameters = new object[] { };

		var methodBase = MethodInfo.GetCurrentMethod();

		var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "Connect", parameters, methodBase);
				});
		object rtn = task.Result;

		return (bool)Convert.ChangeType(rtn, typeof(bool));
	}

	/// <summary>
	/// The single bool is boxed into a one-element array; the call waits for the handler like every
	/// other member.
	/// </summary>
	public void Disconnect(bool reconnecting)
	{
		var parameters = new object[] { reconnecting, };

		var methodBase = MethodInfo.GetCurrentMethod();

		var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "Disconnect", parameters, methodBase);
				});
		object rtn = task.Result;

	}

	/// <summary>
	/// Text and length are forwarded as given; nothing here compares length with text.Length.
	/// </summary>
	public void SendClipboard(string text, int length)
	{
		var parameters = new object[] { text, length, };

		var methodBase = MethodInfo.GetCurrentMethod();

		var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "SendClipboard", parameters, methodBase);
				});
		object rtn = task.Result;

	}

	/// <summary>
	/// Boxing keeps the declared types, so the handler receives an int followed by a uint.
	/// </summary>
	public void SendKeyboardInput(int keyFlags, uint scancode)
	{
		var parameters = new object[] { keyFlags, scancode, };

		var methodBase = MethodInfo.GetCurrentMethod();

		var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "SendKeyboardInput", parameters, methodBase);
				});
		object rtn = task.Result;

	}

	/// <summary>
	/// Three boxed ints in the order flags, x, y; each call blocks until the handler returns, so
	/// calls made one after another from a single thread reach the handler in that order.
	/// </summary>
	public void SendMouseInput(int flags, int x, int y)
	{
		var parameters = new object[] { flags, x, y, };

		var methodBase = MethodInfo.GetCurrentMethod();

		var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "SendMouseInput", parameters, methodBase);
				});
		object rtn = task.Result;

	}

	/// <summary>
	/// The char is boxed as a char, not converted to an int code.
	/// </summary>
	public void SendUnicodeKeyboardInput(char unicode)
	{
		var parameters = new object[] { unicode, };

		var methodBase = MethodInfo.GetCurrentMethod();

		var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "SendUnicodeKeyboardInput", parameters, methodBase);
				});
		object rtn = task.Result;

	}

	/// <summary>
	/// Takes no arguments and, like the getters, sends a zero-length array; it returns only after
	/// the handler completes.
	/// </summary>
	public void StartUpdateProcess()
	{
		var parameters = new object[] { };

		var methodBase = MethodInfo.GetCurrentMethod();

		var task = Task<object>.Factory.StartNew(() =>
							{
							return handler.HandleCallback(this, calleeID, "IClientProxy", "StartUpdateProcess", parameters, methodBase);
				});
		object rtn = task.Result;

	}
}
