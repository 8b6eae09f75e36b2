/*
 * Enum helpers: parsing that returns default(T) instead of throwing, and lookup of an attribute
 * attached to an enum value's field, read back as text or as an integer.
 */
#region Usings
using System;
using System.Reflection;
#endregion

namespace dalnetix.Core.Extension
{
	public static class EnumExtensions
	{
		public static T Parse<T>(this Enum @enum, string value, bool ignoreCase) where T : struct
		{
			var returnValue = default(T);
			// The @enum instance serves only as a type check: T must be its exact runtime type,
			// otherwise default(T) is returned.
			if (@enum == null || string.IsNullOrEmpty(value) || !typeof(T).Equals(@enum.GetType()))
				return returnValue;
			try { returnValue = (T)Enum.Parse(typeof(T), value, ignoreCase); }
			catch (ArgumentException) { /* ignore */ }
			catch (OverflowException) { /* ignore */ }

			return returnValue;
		}

		public static T Parse<T>(this Enum @enum, string value) where T : struct
		{
			var returnValue = default(T);
			// Enum.IsDefined with a string matches names exactly, so text differing in case, or
			// numeric text, yields default(T) rather than an exception.
			if (@enum == null || string.IsNullOrEmpty(value) || !typeof(T).Equals(@enum.GetType()) || !Enum.IsDefined(typeof(T), value))
				return returnValue;
			returnValue = (T)Enum.Parse(typeof(T), value);

			return returnValue;
		}

		public static A Get<A>(this Enum @enum) where A : System.Attribute
		{
			Type genericType = @enum.GetType();
			// The field is looked up by the value's name, and only attributes declared directly on
			// it are read; when there are none, default(A), which is null, is returned.
			FieldInfo field = genericType.GetField(@enum.ToString());
			var attributes = field.GetCustomAttributes(typeof(A), false);
			if (attributes != null && attributes.Length > 0)
				return (A)attributes[0];

			return default(A);
		}
		public static string AsString<A>(this Enum @enum) where A : System.Attribute
		{
			A attribute = @enum.Get<A>();

			return attribute.ToString();
		}

		public static int AsInteger<A>(this Enum @enum) where A : System.Attribute
		{
			var numeric = @enum as Attribute.INumericAttribute;
			if (numeric != null)
				return numeric.AsInteger;

			var returnValue = int.MinValue;
			int.TryParse(@enum.AsString<A>(), out returnValue);

			return returnValue;
		}
	}
}
