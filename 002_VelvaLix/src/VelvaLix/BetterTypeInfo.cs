/*
 * Describes a method parameter or a return type as C# source text. A parameter gets an @-escaped
 * name and a signature with ref or out. A return type of Task or Task<T> counts as awaitable and
 * keeps its written form, plus the result type for Task<T>. GetTypeName qualifies names with
 * global:: and the namespace.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace VelvaLix
{
	/// <summary>
	///     A parameter or return type as C# source writes it. Out and ref parameters both count as IsOut:
	///     their values travel back with the result.
	/// </summary>
	internal class BetterTypeInfo
	{
		public BetterTypeInfo(ParameterInfo parameter)
		{
			Type type = parameter.ParameterType;

			this.Name = "@" + parameter.Name;
			this.IsOut = type.IsByRef;
			// ParameterInfo.IsOut is set only for out parameters, so a by-ref parameter without it
			// is ref.
			this.IsRef = type.IsByRef && !parameter.IsOut;
			this.TypeName = GetTypeName(type.IsByRef ? type.GetElementType() : type);
			this.Signature = (this.IsRef ? "ref " : this.IsOut ? "out " : string.Empty) + this.TypeName + " " + this.Name;
			this.AsyncSignature = this.Signature;
		}

		public BetterTypeInfo(Type type)
		{
			this.IsAwaitable = type == typeof(Task) || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>));
			this.IsVoid = type == typeof(void) || type == typeof(Task);
			this.TypeName = GetTypeName(type);
			this.AsyncSignature = this.TypeName;
			// For Task<int>, AsyncSignature is the written Task<int> and Signature is
			// global::System.Int32.
			this.Signature = this.IsAwaitable && type.IsGenericType ? GetTypeName(type.GetGenericArguments()[0]) : this.TypeName;
		}

		public string Name { get; }

		public string TypeName { get; }

		public string Signature { get; }

		public string AsyncSignature { get; }

		public bool IsOut { get; }

		public bool IsRef { get; }

		public bool IsAwaitable { get; }

		public bool IsVoid { get; }

		private static string GetTypeName(Type type)
		{
			if (type == typeof(void))
			{
				return "void";
			}

			if (type.IsArray)
			{
				return GetTypeName(type.GetElementType()) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
			}

			if (type.IsGenericParameter)
			{
				return type.Name;
			}

			string name = type.Name;
			int tick = name.IndexOf('`');
			if (tick >= 0)
			{
				name = name.Substring(0, tick);
			}

			if (type.IsGenericType)
			{
				Type[] arguments = type.GetGenericArguments();
				// A nested type's arguments start with those of its declaring type. Skipping them
				// leaves its own, so Outer<T>.Inner<U> writes only U after Inner.
				int inherited = type.DeclaringType != null ? type.DeclaringType.GetGenericArguments().Length : 0;
				Type[] own = arguments.Skip(inherited).ToArray();
				if (own.Length > 0)
				{
					name += "<" + string.Join(", ", own.Select(GetTypeName)) + ">";
				}
			}

			if (type.IsNested)
			{
				return GetTypeName(type.DeclaringType) + "." + name;
			}

			return "global::" + (string.IsNullOrEmpty(type.Namespace) ? string.Empty : type.Namespace + ".") + name;
		}
	}
}
