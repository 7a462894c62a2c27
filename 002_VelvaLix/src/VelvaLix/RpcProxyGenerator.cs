/*
 * Generates C# source for a class that implements an RPC interface, compiles it in memory with
 * CodeDOM and creates instances of it. Each generated member copies its arguments into an object
 * array and passes the array, the proxy itself, the callee ID and the interface and procedure
 * names to an IRpcProxyCallbackHandler. It then copies out values back from that array and
 * converts the returned object to the declared type. Source text is built bottom-up:
 * implementation lines feed method and property blocks, which CreateClass wraps into one class.
 * Compiled types are cached per interface in a static dictionary, so a successful compilation
 * happens once per interface per process.
 */
using VelvaLix.Utils;
using Microsoft.CSharp;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelvaLix
{
	internal class RpcProxyGenerator
	{
		static readonly object cacheLock = new object();
		/// <summary>
		/// Maps an interface type to its compiled proxy type. It is read and written only inside
		/// lock(cacheLock) in GetProxy. Failed compilations are never stored, so they are attempted
		/// again on the next call.
		/// </summary>
		static Dictionary<Type, Type> proxyCache = new Dictionary<Type, Type>();

		/// <summary>
		/// Names the generated class after the type plus "Proxy", e.g. IFoo gives IFooProxy.
		/// </summary>
		private static string GetProxyCode(Type type, RpcInterface @interface, uint? calleeID = null)
		{
			string className = type.Name + "Proxy";

			return CreateClass(type.Namespace, className, type.Name, CreateProperties(@interface), CreateMethods(@interface));
		}

		/// <summary>
		/// Compiles the given source and builds a definition from the first type it exports. It
		/// returns that type's proxy source as text without compiling it. It returns null if any
		/// diagnostic is an error; warnings alone do not block it.
		/// </summary>
		public static string GetProxyCode(string source, Logger logger = null)
		{
			CSharpCodeProvider codeProvider = new CSharpCodeProvider();
			CompilerParameters compilerParameters = new CompilerParameters() { GenerateInMemory = true, GenerateExecutable = false };
			// Every non-dynamic assembly loaded in the current domain is referenced by file
			// location, so the source can use any type the host has loaded. Dynamic assemblies
			// have no location and are left out.
			compilerParameters.ReferencedAssemblies.AddRange((
				from a in AppDomain.CurrentDomain.GetAssemblies()
				where !a.IsDynamic
				select a.Location
				).ToArray());

			CompilerResults compilerResults = codeProvider.CompileAssemblyFromSource(compilerParameters, source);

			if (compilerResults.Errors.Cast<CompilerError>().Any(e => !e.IsWarning))
			{
				logger?.Log("Errors occured during proxy compilation:", LogFlags.Error);
				foreach (CompilerError error in compilerResults.Errors)
				{
					logger?.Log(error.ErrorText, LogFlags.Error);
				}

				return null;
			}

			Type type = compilerResults.CompiledAssembly.GetExportedTypes().FirstOrDefault();
			RpcInterface @interface = RpcInterface.CreateDefinition(type);

			return GetProxyCode(type, @interface);
		}

		/// <summary>
		/// Passes handler and calleeID to a two-argument constructor of T itself, considering both
		/// public and non-public constructors. T must be a concrete class with such a constructor,
		/// such as a generated proxy.
		/// </summary>
		public static T InstanciateProxy<T>(IRpcProxyCallbackHandler handler, uint? calleeID)
		{
			return (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { handler, calleeID }, null);
		}

		/// <summary>
		/// Every call returns a new proxy instance, but the class is generated only on a cache
		/// miss. A non-interface T throws InvalidOperationException. On compile errors the method
		/// logs them and the generated code, then returns default(T).
		/// </summary>
		public static T GetProxy<T>(IRpcProxyCallbackHandler handler, RpcInterface @interface, uint? calleeID, Logger logger)
		{
			// Evaluating typeof on this type loads the Microsoft.CSharp assembly, so it is in the
			// reference list built from the domain's assemblies below.
			Assembly microsoftCSharpAssembly = typeof(Microsoft.CSharp.RuntimeBinder.RuntimeBinderException).Assembly;

			Type proxyType;
			Type interfaceType = typeof(T);

			lock (cacheLock)
			{
				if (proxyCache.ContainsKey(interfaceType))
				{
					proxyType = proxyCache[interfaceType];
				}
				else
				{
					if (!interfaceType.IsInterface)
					{
						throw new InvalidOperationException("Can't create a proxy from a type that isn't an interface");
					}

					CSharpCodeProvider codeProvider = new CSharpCodeProvider();
					CompilerParameters compilerParameters = new CompilerParameters() { GenerateInMemory = true, GenerateExecutable = false };
					compilerParameters.ReferencedAssemblies.AddRange((
						from a in AppDomain.CurrentDomain.GetAssemblies()
						where !a.IsDynamic
						select a.Location
						).ToArray());

					string proxyTypeName = interfaceType.Name + "Proxy";
					string code = CreateClass(interfaceType.Namespace, proxyTypeName, interfaceType.Name, CreateProperties(@interface), CreateMethods(@interface));

					CompilerResults compilerResults = codeProvider.CompileAssemblyFromSource(compilerParameters, code);

					if (compilerResults.Errors.Cast<CompilerError>().Any(e => !e.IsWarning))
					{
						logger?.Log("Errors occured during proxy compilation:", LogFlags.Error);
						foreach (CompilerError error in compilerResults.Errors)
						{
							logger?.Log(error.ErrorText, LogFlags.Error);
						}

						logger?.Log("Proxy code:", LogFlags.Debug);
						logger?.Log(code, LogFlags.Debug);

						return default(T);
					}

					// A lookup by simple name works because CreateClass declares the class in the
					// global namespace.
					proxyType = compilerResults.CompiledAssembly.GetType(proxyTypeName);
					proxyCache.Add(interfaceType, proxyType);
				}
			}

			// The new instance stores handler and calleeID in its private fields, and every
			// generated member uses them.
			return (T)Activator.CreateInstance(proxyType, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, new object[] { handler, calleeID }, null);
		}

		/// <summary>
		/// Importing the interface's namespace lets baseInterface be written by its simple name. A
		/// null or whitespace namespace emits no using line.
		/// </summary>
		private static string CreateClass(string usingNamespace, string className, string baseInterface, string properties, string methods)
		{
			return

$@"
using VelvaLix;
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Threading.Tasks;
{(string.IsNullOrWhiteSpace(usingNamespace) ? string.Empty : $"using {usingNamespace};")}

public class {className} : {baseInterface}
{{
	private IRpcProxyCallbackHandler handler;
	private uint? calleeID;

{properties.Indent(1)}	

	public {className}(IRpcProxyCallbackHandler handler, uint? calleeID)
	{{
		this.handler = handler;
		this.calleeID = calleeID;
	}}

{methods.Indent(1)}

}}
";
		}

		private static bool IsMethod(RpcProcedure procedure)
		{
			return !procedure.MethodInfo.IsSpecialName;
		}

		private static bool IsProperty(RpcProcedure procedure)
		{
			return IsGetAccessor(procedure) || IsSetAccessor(procedure);
		}

		/// <summary>
		/// Accessors are recognised by the special-name flag plus the prefix. Other special names,
		/// such as event add_/remove_ methods, are neither getters nor setters.
		/// </summary>
		private static bool IsGetAccessor(RpcProcedure procedure)
		{
			return procedure.MethodInfo.IsSpecialName && procedure.MethodInfo.Name.StartsWith("get_");
		}

		private static bool IsSetAccessor(RpcProcedure procedure)
		{
			return procedure.MethodInfo.IsSpecialName && procedure.MethodInfo.Name.StartsWith("set_");
		}

		private static string CreateMethods(RpcInterface @interface)
		{
			// Emits a method for every procedure, accessors included. CreateMethodLines prefixes
			// accessor names with "_" (get_Count becomes _get_Count) so they do not clash with the
			// names C# reserves for the property's own accessors.
			return string.Join(Environment.NewLine + Environment.NewLine, @interface.Procedures.Select(p => string.Join(Environment.NewLine, CreateMethodLines(@interface, p))));
		}

		private static string CreateProperties(RpcInterface @interface)
		{
			// Strips the four-character "get_" or "set_" prefix and groups by the rest, so
			// get_Count and set_Count merge into one Count property.
			IEnumerable<RpcProcedure[]> groupedProperties =
				(from p in @interface.Procedures where IsProperty(p) group p by p.Name.Substring(4) into g select g.ToArray());

			return string.Join(Environment.NewLine + Environment.NewLine, groupedProperties.Select(p => string.Join(Environment.NewLine, CreatePropertyLines(@interface, p))));
		}

		private static IEnumerable<string> CreatePropertyLines(RpcInterface interfaceDefinition, RpcProcedure[] procedureDefinitions)
		{
			RpcProcedure getter = procedureDefinitions.FirstOrDefault(p => p.Name.StartsWith("get_"));
			RpcProcedure setter = procedureDefinitions.FirstOrDefault(p => p.Name.StartsWith("set_"));
			BetterTypeInfo getterInfo = null, setterInfo = null;

			if (getter == null && setter == null)
			{
				yield break;
			}

			if (getter != null)
			{
				getterInfo = new BetterTypeInfo(getter.MethodInfo.ReturnType);
			}

			if (setter != null)
			{
				// The assigned value is the setter's last parameter, so its type is taken from
				// there.
				setterInfo = new BetterTypeInfo(setter.MethodInfo.GetParameters().Last().ParameterType);
			}

			string propertyName = (getter ?? setter).Name.Substring(4);
			// The getter's return type wins when both accessors exist.
			string propertyType = (getterInfo ?? setterInfo).TypeName;
			yield return $"public {propertyType} {propertyName}";
			yield return "{";
			if (getter != null)
			{
				yield return "get".Indent(1);
				yield return "{".Indent(1);
				yield return string.Join(Environment.NewLine, CreateMethodImplementationLines(interfaceDefinition, getter)).Indent(2);
				yield return "}".Indent(1);
			}

			if (setter != null)
			{
				yield return "set".Indent(1);
				yield return "{".Indent(1);
				yield return string.Join(Environment.NewLine, CreateMethodImplementationLines(interfaceDefinition, setter)).Indent(2);
				yield return "}".Indent(1);
			}

			yield return "}";
		}

		private static IEnumerable<string> CreateMethodLines(RpcInterface interfaceDefinition, RpcProcedure procedureDefinition)
		{
			MethodInfo method = procedureDefinition.MethodInfo;

			BetterTypeInfo[] parameters = method.GetParameters().Select(p => new BetterTypeInfo(p)).ToArray();
			BetterTypeInfo returnTypeInfo = new BetterTypeInfo(method.ReturnType);
			string methodName = (IsProperty(procedureDefinition) ? "_" : string.Empty) + method.Name;

			// An awaitable return type makes the method async and uses AsyncSignature for the
			// return type, so the body can await the handler.
			yield return $"public {(returnTypeInfo.IsAwaitable ? "async " : string.Empty)}{returnTypeInfo.AsyncSignature} {methodName}({string.Join(", ", parameters.Select(p => p.Signature))})";
			yield return "{";
			foreach (string line in CreateMethodImplementationLines(interfaceDefinition, procedureDefinition))
			{
				yield return line.Indent(1);
			}
			yield return "}";
		}

		private static IEnumerable<string> CreateMethodImplementationLines(RpcInterface interfaceDefinition, RpcProcedure procedureDefinition)
		{
			MethodInfo method = procedureDefinition.MethodInfo;

			BetterTypeInfo[] parameters = method.GetParameters().Select(p => new BetterTypeInfo(p)).ToArray();
			BetterTypeInfo returnTypeInfo = new BetterTypeInfo(method.ReturnType);
			return CreateMethodImplementationLines(interfaceDefinition, procedureDefinition, parameters, returnTypeInfo);
		}

		private static IEnumerable<string> CreateMethodImplementationLines(RpcInterface interfaceDefinition, RpcProcedure procedureDefinition, BetterTypeInfo[] parameters, BetterTypeInfo returnTypeInfo)
		{
			// Out-only parameters are assigned a default first because C# forbids reading an
			// unassigned out parameter, and the next line reads every parameter into the array.
			foreach (BetterTypeInfo parameter in parameters)
			{
				if (parameter.IsOut && !parameter.IsRef)
				{
					yield return $"{parameter.Name} = default({parameter.TypeName});".Indent(1);
				}
			}

			// Arguments go into the array in declaration order, and the handler may overwrite
			// entries to pass values back.
			yield return $"object[] parameters = new object[] {{ {string.Join(", ", parameters.Select(p => p.Name))} }};".Indent(1);

			if (returnTypeInfo.IsAwaitable)
			{
				yield return $"object returnValue = await handler.HandleCallbackAsync(this, calleeID, \"{interfaceDefinition.Name}\", \"{procedureDefinition.Name}\", parameters, MethodBase.GetCurrentMethod());".Indent(1);
			}
			else
			{
				yield return $"object returnValue = handler.HandleCallback(this, calleeID, \"{interfaceDefinition.Name}\", \"{procedureDefinition.Name}\", parameters, MethodBase.GetCurrentMethod());".Indent(1);
			}

			// Each parameter flagged IsOut is read back from the array at its own index. For
			// example, with (int a, out string c), c is taken from parameters[1].
			for (int i = 0; i < parameters.Length; i++)
			{
				BetterTypeInfo parameter = parameters[i];
				if (parameter.IsOut)
				{
					yield return $"{parameter.Name} = ({parameter.TypeName})Convert.ChangeType(parameters[{i}], typeof({parameter.TypeName}));".Indent(1);
				}
			}

			if (!returnTypeInfo.IsVoid)
			{
				// Convert.ChangeType turns the loosely typed result into the declared type, e.g. a
				// long into an int. A value that is neither IConvertible nor already of that type
				// throws at call time.
				yield return $"return ({returnTypeInfo.Signature})Convert.ChangeType(returnValue, typeof({returnTypeInfo.Signature}));".Indent(1);
			}
		}
	}
}
