/// <summary>
/// Names the IHDR chunk type and builds one from an existing CMNGChunk through the base
/// constructor.
/// </summary>
public class CIHDRChunk : CMNGChunk
{
	public CIHDRChunk(CMNGChunk chunk)
	: base(chunk, CIHDRChunk.NAME)
	{
	}
	
	
	public const string NAME = "IHDR";
}
