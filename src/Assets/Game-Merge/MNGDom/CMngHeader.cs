/*
 * Reads the eight-byte MNG signature at the start of a stream and compares it with the expected
 * bytes, throwing if the stream is unreadable, ends early or differs.
 */
using System;
using System.IO;

public class CMngHeader
{
	public CMngHeader()
	{
		this.mSignature = null;
	}

	static byte[] mExpectedSignature = { 0x8A, (byte)'M', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A };

	private byte[] mSignature;

	/// <summary>
	/// The stream must be readable; a stream that ends early surfaces as EndOfStreamException from
	/// ReadStream.
	/// </summary>
	public void Read(System.IO.Stream stream)
	{
		if (!stream.CanRead)
		{
			throw new ArgumentException("Stream is not readable");
		}
		
		try
		{
			mSignature = CStreamHelper.ReadStream(stream, (uint)mExpectedSignature.Length);
		}
		catch (Exception)
		{
			throw;
		}

		// Any single differing byte raises ApplicationException.
		if (mSignature.Length == mExpectedSignature.Length)
		{
			for (int i = 0; i < mExpectedSignature.Length; ++i)
			{
				if (mExpectedSignature[i] != mSignature[i])
				{
					throw new ApplicationException("MNG signature not found.");
				}
			}
		}
		else
		{
			throw new ApplicationException("MNG signature not found.");
		}
	}
}
