/// <summary>
/// Names the PLTE chunk type; IsEmpty is true when its chunk length is zero.
/// </summary>
public class CPLTEChunk : CMNGChunk
{
	public CPLTEChunk(CMNGChunk chunk)
	: base(chunk, CPLTEChunk.NAME)
	{
	}
	
	public const string NAME = "PLTE";
	
	public bool IsEmpty()
	{
		return this.ChunkLength == 0;
	}
}
