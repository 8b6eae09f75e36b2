/*
 * Emptiness checks for sequences that read a Count when the sequence is a collection and otherwise
 * probe for a first element. The null-tolerant variants treat null as empty, while IsEmpty and
 * IsNotEmpty throw on null.
 */
namespace dalnetix.Core.Extension
{
	using System;
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;

	public static class CollectionExtensions
	{
		public static bool IsEmpty(this IEnumerable enumerable)
		{
			if (enumerable == null)
				throw new ArgumentNullException("enumerable");

			var collection = enumerable as ICollection;
			if (collection != null)
				return (collection.Count == 0);

			// Only one MoveNext is made, so at most the first element of a lazy sequence is
			// produced.
			return !enumerable.GetEnumerator().MoveNext();
		}

        public static bool IsNotEmpty(this IEnumerable enumerable)
        {
            return !enumerable.IsEmpty();
        }

		public static bool IsNullOrEmpty(this IEnumerable enumerable)
		{
			return (enumerable == null || enumerable.IsEmpty());
		}

		public static bool IsNotNullOrEmpty(this IEnumerable enumerable)
		{
			return !enumerable.IsNullOrEmpty();
		}

		public static bool IsEmpty<T>(this IEnumerable<T> enumerable)
		{
			if (enumerable == null)
				throw new ArgumentNullException("enumerable");

			var collection = enumerable as ICollection<T>;
			if (collection != null)
				return (collection.Count == 0);

			// Covers types that implement the non-generic ICollection but not ICollection<T>,
			// still avoiding enumeration.
			var collection2 = enumerable as ICollection;
			if (collection2 != null)
				return (collection2.Count == 0);

			// Any stops at the first element.
			return !enumerable.Any();
		}

		public static bool IsNotEmpty<T>(this IEnumerable<T> enumerable)
		{
			return !enumerable.IsEmpty<T>();
		}

		public static bool IsNullOrEmpty<T>(this IEnumerable<T> enumerable)
		{
			return (enumerable == null || enumerable.IsEmpty<T>());
		}

		public static bool IsNotNullOrEmpty<T>(this IEnumerable<T> enumerable)
		{
			return !enumerable.IsNullOrEmpty<T>();
		}
	}
}
