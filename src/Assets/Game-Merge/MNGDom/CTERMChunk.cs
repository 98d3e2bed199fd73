/// <summary>
/// Names the TERM chunk type and builds one from an existing CMNGChunk through the base
/// constructor.
/// </summary>
public class CTERMChunk : CMNGChunk
{
	public CTERMChunk(CMNGChunk chunk)
	: base(chunk, CTERMChunk.NAME)
	{
	}
	
	
	public const string NAME = "TERM";	
}
