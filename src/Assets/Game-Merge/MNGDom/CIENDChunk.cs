/// <summary>
/// Names the IEND chunk type and builds one from an existing CMNGChunk through the base
/// constructor.
/// </summary>
public class CIENDChunk : CMNGChunk
{
	public CIENDChunk(CMNGChunk chunk)
	: base(chunk, CIENDChunk.NAME)
	{
	}
	
	public const string NAME = "IEND";
}
