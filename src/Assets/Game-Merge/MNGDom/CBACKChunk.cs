/// <summary>
/// Names the BACK chunk type and builds one from an existing CMNGChunk through the base
/// constructor.
/// </summary>
public class CBACKChunk : CMNGChunk
{
	public CBACKChunk(CMNGChunk chunk)
	: base(chunk, CBACKChunk.NAME)
	{
	}
	
	public const string NAME = "BACK";
}
