/*
 * Holds one chunk read from a stream as length, four-letter type, data and CRC. The copy
 * constructor lets a chunk read generically be taken over as a specific type, after checking its
 * type name.
 */
using System;
using System.IO;
using System.Text;

public class CMNGChunk
{
	public CMNGChunk()
	{
		this.mChunkType = null;
	}

	// Copies a chunk that was read, as the chunk of the given type.
	public CMNGChunk(CMNGChunk chunk, string name)
	{
		// The type compares by exact string, so any mismatch, including a chunk never read with
		// its null type, throws.
		if (chunk.mChunkType != name)
		{
			throw new ApplicationException(string.Format("Chunk {0} is not a {1} chunk.", chunk.mChunkType, name));
		}
		this.mChunkLength = chunk.mChunkLength;
		this.mChunkType = chunk.mChunkType;
		// The data array is shared with the source chunk, not copied.
		this.mChunkData = chunk.mChunkData;
		this.mCRC = chunk.mCRC;
	}

	private uint mChunkLength;
	private string mChunkType;
	private byte[] mChunkData;
	private uint mCRC;

	public uint ChunkLength { get { return mChunkLength; } }
	public string ChunkType { get { return mChunkType; } }
	public byte[] ChunkData { get { return mChunkData; } }

	// 4-byte big-endian length, 4-letter type, data, CRC.
	public void Read(System.IO.Stream stream)
	{
		if (!stream.CanRead)
		{
			throw new ArgumentException("Stream is not readable");
		}

		mChunkLength = CStreamHelper.ParseUint(CStreamHelper.ReadStream(stream, 4), 4);
		mChunkType = Encoding.ASCII.GetString(CStreamHelper.ReadStream(stream, 4));
		// The length read first decides how many data bytes follow, so the stream must be
		// positioned at a chunk start.
		mChunkData = CStreamHelper.ReadStream(stream, mChunkLength);
		mCRC = CStreamHelper.ParseUint(CStreamHelper.ReadStream(stream, 4), 4);
	}
}
