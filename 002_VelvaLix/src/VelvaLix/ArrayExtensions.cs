/*
 * Array helpers that copy: Join returns a new array with one value ahead of the given ones, and
 * SubArray returns the elements from index to the end.
 */
using System;

namespace VelvaLix
{
	internal static class ArrayExtensions
	{
		public static object[] Join(this object first, object[] rest)
		{
			object[] result = new object[rest.Length + 1];
			result[0] = first;
			Array.Copy(rest, 0, result, 1, rest.Length);
			return result;
		}

		public static T[] SubArray<T>(this T[] array, int index)
		{
			T[] result = new T[array.Length - index];
			Array.Copy(array, index, result, 0, result.Length);
			return result;
		}
	}
}
