using UnityEngine;
using Xunit;

/// <summary>
/// The Menu scene: the main menu's Exit ends the program (its buttons and the switch to the bestiary and back are in
/// DeviceAndBoothTests' bestiary test).
/// </summary>
public class MenuTests
{
	[Fact]
	public void ExitEndsTheProgram()
	{
		using (GameRun run = new GameRun("Menu")) {
			run.Do("wait 0.5\nclick \"[Exit]\"");
			Assert.True(Engine.QuitRequested);
		}
	}
}
