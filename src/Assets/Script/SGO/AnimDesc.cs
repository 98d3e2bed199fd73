// A sprite's frame animation: its name and the atlas images it shows, by index.
public class AnimDesc
{
	public string Name;
	public int[] FrameIndexes;
}
