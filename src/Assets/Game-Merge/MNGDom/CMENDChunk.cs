/// <summary>
/// Names the MEND chunk type and builds one from an existing CMNGChunk through the base
/// constructor.
/// </summary>
public class CMENDChunk : CMNGChunk
{
	public CMENDChunk(CMNGChunk chunk)
	: base(chunk, CMENDChunk.NAME)
	{
	}
	
	public const string NAME = "MEND";
}
