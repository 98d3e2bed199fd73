// One image of the sprite atlas: its name, its place in the atlas (from the upper left) and its size,
// in pixels.
public class TextureDesc
{
	public string TextureName;
	/// <summary>
	/// Y counts down from the atlas's top, and sprites flip it for texture v.
	/// </summary>
	public int X;
	public int Y;
	public int Width;
	public int Height;
}
