/*
 * Splits a method's arguments into what travels with a call and what travels back. A call carries
 * the in and ref values, and a reply carries the return value followed by the out values. The
 * helpers walk parameters in declaration order and count only matching ones, so both ends must use
 * the same method signature for positions to line up.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VelvaLix.Serialization
{
	internal static class IArgumentSerializerExtensions
	{
		public static byte[] SerializeCallIn(this IArgumentSerializer serializer, MethodInfo method, object[] parameters)
		{
			return serializer.Serialize(GetParameterValues(method, parameters, false));
		}

		public static void DeserializeCallIn(this IArgumentSerializer serializer, MethodInfo method, byte[] data, object[] parameters)
		{
			SetParameterValues(method, parameters, serializer.Deserialize(data), false);
		}

		public static byte[] SerializeCallOut(this IArgumentSerializer serializer, MethodInfo method, object result, object[] parameters)
		{
			BetterTypeInfo returnTypeInfo = new BetterTypeInfo(method.ReturnType);

			if (returnTypeInfo.IsAwaitable)
			{
				// An awaitable result is unwrapped through dynamic Result, which blocks until the
				// task completes.
				result = ((dynamic)result).Result;
			}

			// The reply layout is the result followed by out values. DeserializeCallOut reads
			// element 0 as the result and gives the rest to SetParameterValues.
			return serializer.Serialize(result.Join(GetParameterValues(method, parameters, true)));
		}

		public static object DeserializeCallOut(this IArgumentSerializer serializer, MethodInfo method, byte[] data, object[] parameters)
		{
			object[] outValues = serializer.Deserialize(data);

			if (outValues != null)
			{
				SetParameterValues(method, parameters, outValues.SubArray(1), true);
			}

			// If deserialization fails, the parameters are left untouched and null is returned.
			return outValues != null ? outValues[0] : null;
		}

		private static object[] GetParameterValues(MethodInfo method, object[] parameters, bool outParameters)
		{
			BetterTypeInfo[] betterParameters = method.GetBetterParameters();
			List<object> values = new List<object>();

			for (int i = 0; i < betterParameters.Length; i++)
			{
				BetterTypeInfo p = betterParameters[i];
				// For example, with (int a, out int c) a call carries [a] and a reply carries [c].
				if ((p.IsOut && outParameters) || ((!p.IsOut || p.IsRef) && !outParameters))
				{
					values.Add(parameters[i]);
				}
			}

			return values.ToArray();
		}

		private static void SetParameterValues(MethodInfo method, object[] parameters, object[] values, bool outParameters)
		{
			BetterTypeInfo[] betterParameters = method.GetBetterParameters();
			int valueIndex = 0;

			for (int i = 0; i < betterParameters.Length; i++)
			{
				BetterTypeInfo p = betterParameters[i];
				bool @out = p.IsRef | p.IsOut;
				if ((@out && outParameters) || ((!@out || p.IsRef) && !outParameters))
				{
					// Values are consumed in order, so values must hold at least one entry per
					// matching parameter.
					parameters[i] = values[valueIndex++];
				}
			}
		}
	}
}
