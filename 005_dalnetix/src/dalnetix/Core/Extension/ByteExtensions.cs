/*
 * Converts byte arrays to lower-case hex text and back, two characters per byte, high nibble
 * first.
 */
namespace dalnetix.Core.Extension
{
	using System;

	public static class ByteExtensions
	{
		public static string ToHex(this byte[] bytes)
		{
			char[] chars = new char[bytes.Length * 2];

			byte b;
			for (int bx = 0, cx = 0; bx < bytes.Length; ++bx, ++cx)
			{
				b = ((byte)(bytes[bx] >> 4));
				// Adding 0x37 + 0x20 maps 10–15 to 'a'–'f', and adding 0x30 maps 0–9 to '0'–'9';
				// for example, 0xAF gives "af".
				chars[cx] = (char)(b > 9 ? b + 0x37 + 0x20 : b + 0x30);

				b = ((byte)(bytes[bx] & 0x0F));
				chars[++cx] = (char)(b > 9 ? b + 0x37 + 0x20 : b + 0x30);
			}

			return new string(chars);
		}

		public static byte[] HexToBytes(this string str)
		{
            // Empty or odd-length input yields an empty array rather than a partial result.
            if (str.Length == 0 || str.Length % 2 != 0)
                return new byte[0];

            byte[] buffer = new byte[str.Length / 2];
            char c;
            for (int bx = 0, sx = 0; bx < buffer.Length; ++bx, ++sx)
            {
                // Convert first half of byte
                c = str[sx];
                // Either case is accepted: a character above 'Z' is taken as a lower-case letter,
                // so "aF" gives 0xAF.
                buffer[bx] = (byte)((c > '9' ? (c > 'Z' ? (c - 'a' + 10) : (c - 'A' + 10)) : (c - '0')) << 4);

                // Convert second half of byte
                c = str[++sx];
                buffer[bx] |= (byte)(c > '9' ? (c > 'Z' ? (c - 'a' + 10) : (c - 'A' + 10)) : (c - '0'));
            }

            return buffer;
		}
	}
}
