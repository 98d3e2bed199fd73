/*
 * Helpers that read an exact number of bytes from a stream and decode big-endian unsigned integers
 * of up to four bytes.
 */
using System.IO;
using System;


public class CStreamHelper
{
	public static byte[] ReadStream(Stream stream, uint count)
	{
		byte[] buffer = new byte[count];
		try
		{
			int read = 0;
			// Stream.Read may return fewer bytes than asked, so this loops; a zero return means
			// the stream ended before count bytes arrived.
			while (read < count)
			{
				int n = stream.Read(buffer, read, (int)count - read);
				if (n == 0)
				{
					throw new EndOfStreamException();
				}
				read += n;
			}
		}
		catch (IOException)
		{
			throw;
		}

		return buffer;
	}

	public static uint ParseUint(byte[] buffer, int uintLengthInBytes)
	{
		int offset = 0; 
		return ParseUint(buffer, uintLengthInBytes, ref offset);
	}

	public static uint ParseUint(byte[] buffer, int uintLengthInBytes, ref int offset)
	{
		uint ret = 0;
		if (uintLengthInBytes > sizeof(uint))
		{
			throw new ArgumentException(string.Format("Function can only be used to parse up to {0} bytes from the buffer", sizeof(uint)));
		}
		if (buffer.Length - offset < uintLengthInBytes)
		{
			throw new ArgumentException(string.Format("buffer is not long enough to extract {0} bytes at offset {1}", sizeof(uint), offset));
		}
		
		// Most significant byte first: the bytes 0x01 0x02 read with a length of 2 give 0x0102,
		// which is 258.
		for (int i = offset + uintLengthInBytes - 1, j = 0; i >= offset; i--, j++)
		{
			ret |= (uint)buffer[i] << 8 * j;
		}
		
		// Advances offset past the bytes consumed, so successive calls read consecutive fields.
		offset = offset + uintLengthInBytes;
		return ret;
	}
}
