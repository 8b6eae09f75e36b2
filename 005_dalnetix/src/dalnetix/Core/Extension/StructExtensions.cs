/*
 * Formats nullable numbers with the current culture, since the provider is null, and returns a
 * substitute string when there is no value.
 */
namespace dalnetix.Core.Extension
{
	using System;

	public static class StructExtensions
	{
		public static string ToString<T>(this Nullable<T> nullable, string format) where T : struct, IFormattable
		{
			return nullable.ToString<T>(format, null);
		}

		public static string ToString<T>(this Nullable<T> nullable, string format, string substitute) where T : struct, IFormattable
		{
			if (nullable == null)
				return substitute;
			return nullable.Value.ToString(format, null);
		}

		public static string ToString<T>(this Nullable<T> nullable, string format, string substitute, string unit) where T : struct, IFormattable
		{
			// The unit is appended even to the substitute; for example, no value with "-" and "km"
			// gives "- km".
			return (nullable.HasValue ? nullable.Value.ToString(format, null) : substitute) + " " + unit;
		}
	}
}
