using UnityEngine;
using Xunit;

/// <summary>
/// The Menu scene: the program starts on the main menu, and its buttons switch menus and end the program.
/// </summary>
public class MenuTests
{
	[Fact]
	public void MainMenuShowsItsButtonsAndAClickSwitchesTheMenu()
	{
		using (GameRun run = new GameRun("Menu")) {
			run.Do("wait 0.5");
			Assert.Contains("] Net Catcher", run.Screen);
			Assert.Contains("[Play]", run.Screen);
			Assert.Contains("[Bestiary]", run.Screen);
			Assert.Contains("[Exit]", run.Screen);

			run.Do("click \"[Bestiary]\"\nwait 0.5");
			Assert.Contains("] Bestiary\n", run.Screen);
			Assert.Contains("[Back]", run.Screen);
			Assert.DoesNotContain("[Play]", run.Screen);

			run.Do("key Escape\nwait 0.5");
			Assert.Contains("[Play]", run.Screen);
			Assert.DoesNotContain("[Back]", run.Screen);
		}
	}

	[Fact]
	public void ExitEndsTheProgram()
	{
		using (GameRun run = new GameRun("Menu")) {
			run.Do("wait 0.5\nclick \"[Exit]\"");
			Assert.True(Engine.QuitRequested);
		}
	}
}
