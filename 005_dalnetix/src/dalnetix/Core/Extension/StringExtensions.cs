/*
 * Hashes a string's encoded bytes with any HashAlgorithm type that has a parameterless
 * constructor, returning raw bytes or lower-case hex via ToHex; UTF-8 is the default encoding.
 */
namespace dalnetix.Core.Extension
{
	using System.Text;
	using System.Security.Cryptography;

	public static class StringExtensions
	{
		public static byte[] ComputeHash<T>(this string @string, Encoding encoding) where T : HashAlgorithm, new()
		{
			// The same text gives different hashes under different encodings, so callers that
			// compare hashes must agree on one encoding.
			byte[] data = encoding.GetBytes(@string);
			T cryptoService = new T();
			byte[] hash = cryptoService.ComputeHash(data);

			return hash;
		}

		public static byte[] ComputeHash<T>(this string @string) where T : HashAlgorithm, new()
		{
			return @string.ComputeHash<T>(Encoding.UTF8);
		}

		public static string ComputeHashAsHexString<T>(this string @string, Encoding encoding) where T : HashAlgorithm, new()
		{
			var hash = @string.ComputeHash<T>(encoding);

			return hash.ToHex();
		}

		public static string ComputeHashAsHexString<T>(this string @string) where T : HashAlgorithm, new()
		{
			return @string.ComputeHashAsHexString<T>(Encoding.UTF8);
		}

		public static string Copy(this string @string)
		{
			// Null passes through; otherwise a new string instance with the same characters is
			// returned.
			if (@string == null)
				return null;

			return string.Copy(@string);
		}
	}
}
