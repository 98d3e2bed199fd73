/// <summary>
/// Names the IDAT chunk type and builds one from an existing CMNGChunk through the base
/// constructor.
/// </summary>
public class CIDATChunk : CMNGChunk
{
	public CIDATChunk(CMNGChunk chunk)
	: base(chunk, CIDATChunk.NAME)
	{
	}
	
	public const string NAME = "IDAT";
}
