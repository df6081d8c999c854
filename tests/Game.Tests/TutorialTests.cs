using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The tutorial that opens the campaign, played with the mouse as its hints show (the text, the target zones, the mouse
/// pictures): it leads to the next level with the introduction help; and a sequence broken on the way goes back to its
/// first phase.
/// </summary>
public class TutorialTests
{
	[Fact]
	public void TheTutorialPlayedAsShownLeadsToTheNextLevelWithTheIntroductionHelp()
	{
		using (GameRun run = StartTutorial()) {
			// At the left target: open the net (left button), round the enemy to the right target, close it (right button).
			Assert.True(Part<IntroductionControls>("ControlsLeft").Showing);
			run.Do("hold Mouse0\nwait 0.5\nrelease Mouse0");
			run.CursorTo(Part<GuiTargetZone>("TargetZoneRight").transform.position).Do("wait 2.5");
			Assert.True(Part<IntroductionControls>("ControlsRight").Showing);
			run.Do("hold Mouse1\nwait 1\nrelease Mouse1");
			Assert.Contains("Level clear", run.Screen);

			run.Do("wait 3");
			Assert.Equal(1, LevelManager.Instance.CurrentLevelData.LevelIndex);
			Assert.Contains("] Drifters\n", run.Screen);
			run.Do("wait 5");
			Assert.Contains(") Close the net around the enemies with the right button to catch them.\n", run.Screen);
			Assert.True(Object.FindObjectsOfType<IntroductionControls>().Single(controls => controls.name == "IntroductionControls").Showing);
		}
	}

	[Fact]
	public void ANetClosedBeforeItIsRoundTheEnemyGoesBackToTheFirstPhase()
	{
		using (GameRun run = StartTutorial()) {
			run.Do("hold Mouse0\nwait 0.5\nrelease Mouse0");
			// On the way to the right target, short of the enemy in the middle.
			run.CursorTo(new Vector2(-4, 0)).Do("wait 1");
			Assert.True(Part<GuiTargetZone>("TargetZoneRight").Visible);
			Assert.False(Part<GuiTargetZone>("TargetZoneLeft").Visible);
			run.Do("hold Mouse1\nwait 0.5\nrelease Mouse1");
			Assert.True(Part<GuiTargetZone>("TargetZoneLeft").Visible);
		}
	}

	/// <summary>
	/// Play on a fresh profile (its mouse speed set) starts the campaign's tutorial. Once the level's intro is over, the
	/// cursor goes onto "Move the mouse here", and the ships follow it there.
	/// </summary>
	static GameRun StartTutorial()
	{
		GameRun run = new GameRun("Menu");
		Settings.Instance.MouseSensitivityWhenLockedSet = true;
		run.Do("wait 0.5\nclick \"[Play]\"\nwait 3.5");
		Assert.Contains("] Tutorial\n", run.Screen);
		run.CursorTo(run.WorldTextPosition("Move the mouse here")).Do("wait 2");
		return run;
	}

	/// <summary>A part of the tutorial (shown or hidden) by its name.</summary>
	static T Part<T>(string name) where T : Component
	{
		return Object.FindObjectOfType<SpecialLevelTutorial>().GetComponentsInChildren<T>(true).Single(part => part.name == name);
	}
}
