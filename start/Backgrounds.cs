/// <summary>
/// The procedural background of a scene: the kind named on the command line (--background), else the scene's default.
/// </summary>
public static class Backgrounds
{
	public static void Create(string sceneName)
	{
	}
}
