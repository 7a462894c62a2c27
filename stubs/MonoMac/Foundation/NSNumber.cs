// Stands in for MonoMac.Foundation.NSNumber: a boxed number.
using System;
using System.Globalization;

namespace MonoMac.Foundation
{
	[Register ("NSNumber", true)]
	public class NSNumber : NSObject
	{
		readonly long value;

		NSNumber (long value)
		{
			this.value = value;
		}

		public static NSNumber FromInt32 (int value)
		{
			return new NSNumber (value);
		}

		public int IntValue {
			get { return (int) value; }
		}

		public override string ToString ()
		{
			return value.ToString (CultureInfo.InvariantCulture);
		}

		public override bool Equals (object obj)
		{
			var other = obj as NSNumber;
			return other != null && other.value == value;
		}

		public override int GetHashCode ()
		{
			return value.GetHashCode ();
		}
	}
}
