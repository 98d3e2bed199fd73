/// <summary>
/// Names the bKGD chunk type and builds one from an existing CMNGChunk through the base
/// constructor.
/// </summary>
public class CBKGDChunk : CMNGChunk
{
	public CBKGDChunk(CMNGChunk chunk)
	: base(chunk, CBKGDChunk.NAME)
	{
	}
	
	public const string NAME = "bKGD";
}
