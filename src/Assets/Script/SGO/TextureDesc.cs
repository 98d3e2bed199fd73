// One image of the sprite atlas: its name and its size in pixels.
public class TextureDesc
{
	public string TextureName;
	public int Width;
	public int Height;
}
