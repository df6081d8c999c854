/// <summary>
/// Registers the scene set-ups with the engine (Engine.RegisterScene). Placeholder: the scene set-ups fill it in.
/// </summary>
public static class Scenes
{
	public static void Register()
	{
	}
}
