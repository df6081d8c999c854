using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs that talk to the game's web server, with its stand-in started here on a free loopback port: score
/// submission on the sector-over screen, the levels menu's leaderboards, the update check, feedback; and each of them
/// with the server out of reach.
/// </summary>
public class ServerTests
{
	/// <summary>One sector of one level with two enemies.</summary>
	const string Campaign =
		"<campaign><sector title=\"One\" scoreId=\"100\">" +
		"<level title=\"Alpha\" scoreId=\"1\" bestRatingScore=\"500\"><enemy id=\"Wanderer\" count=\"2\"/></level>" +
		"</sector></campaign>";

	[Fact]
	public void SectorOverSubmitsTheScoresUnderTheTypedNameAndTheNextPlayerRanksAgainstThem()
	{
		using (DataServer server = StartServer()) {
			using (GameRun run = new GameRun("Menu", Hosts(server)).StartGame(Campaign, 0)) {
				// Both enemies in one catch: a combo.
				GameRun.Catch(EntityManager.Instance.CatchableEntities.ToArray());
				run.Do("wait 4");
				Assert.Contains("Sector Clear", run.Screen);
				Assert.Contains("levels.\\n(place 1)", run.Screen);
				Assert.Contains("]  (place 1)", run.Screen);
				Assert.Contains("Enter your name to submit your scores.", run.Screen);
				Assert.DoesNotContain("[Submit Scores]", run.Screen);

				run.Do("type erin\nclick \"[Submit Scores]\"\nwait 0.5");
				Assert.Contains("Scores submitted.", run.Screen);
			}
			using (GameRun run = new GameRun("Menu", Hosts(server)).StartGame(Campaign, 0)) {
				// One enemy at a time scores less.
				foreach (ICatchableEntity enemy in EntityManager.Instance.CatchableEntities.ToArray()) {
					GameRun.Catch(enemy);
				}
				run.Do("wait 4");
				Assert.Contains("levels.\\n(place 2)", run.Screen);
				Assert.Contains("]  (place 2)", run.Screen);
			}
		}
	}

	[Fact]
	public void LevelsMenuShowsTheTopScoresOfTheSectorOrHoveredLevelAndThePlayersPlacing()
	{
		XmlDocument campaign = new XmlDocument();
		campaign.LoadXml(Build.Data("Campaign.xml").text);
		XmlElement sector = (XmlElement)campaign.DocumentElement.SelectSingleNode("sector");
		XmlElement level = (XmlElement)sector.SelectSingleNode("level[@scoreId]");
		using (DataServer server = StartServer())
		using (GameRun run = new GameRun("Menu", Hosts(server))) {
			// Other players' scores, then carol, who has finished the first level, opens the levels menu.
			Submit(int.Parse(sector.GetAttribute("scoreId")), "dave", 1200);
			Submit(int.Parse(level.GetAttribute("scoreId")), "alice", 300, "bob", 250, "carol", 250);
			run.Do("frames 2");
			PersistentPlayerData.Instance.FinishedNormalLevel(1);
			PersistentPlayerData.Instance.PlayerName = "carol";
			// Fullscreen: Play asks for no mouse speed calibration first.
			Engine.SetScreen(1280, 720, true);
			run.Do("wait 0.5\nclick \"[Play]\"\nwait 0.5");
			Assert.Contains("Sector Top 5", run.Screen);
			Assert.Contains("] dave\n", run.Screen);
			Assert.Contains("You have no placing yet.", run.Screen);

			run.MouseAt(run.TextRect("[" + level.GetAttribute("title") + "]").center).Do("wait 0.5");
			Assert.Contains("Level Top 5", run.Screen);
			Assert.Contains("] alice\n", run.Screen);
			Assert.Contains("] carol\n", run.Screen);
			Assert.Contains("Your placing: 2", run.Screen);
		}
	}

	[Fact]
	public void UpdateCheckShowsUpdateForALaterBuildAndAClickOpensTheLink()
	{
		using (DataServer server = StartServer(
			"latest_build_date", new DateTime(2100, 1, 1).Ticks.ToString(),
			"download_linux", "https://studio.example/download/linux"))
		using (GameRun run = new GameRun("Menu", Hosts(server))) {
			run.Do("wait 0.5");
			Assert.Contains("[A new version is available: Update]", run.Screen);
			string output = GameRun.Output(() => run.Do("click \"[A new version is available: Update]\""));
			Assert.Contains("OpenURL: https://studio.example/download/linux", output);
		}
	}

	[Fact]
	public void FeedbackIsSentToTheServerButABlankMessageIsNot()
	{
		using (DataServer server = StartServer())
		using (GameRun run = new GameRun("Menu", Hosts(server))) {
			run.Do("wait 0.5");
			string output = GameRun.Output(() => ClickMessageField(run).Do("type    \nclick \"[Send Feedback]\"\nwait 0.5"));
			Assert.DoesNotContain("mail.php", output);
			Assert.DoesNotContain("sent", run.Screen);

			// Return in the message area starts a new line; the mail program gets the text URL-encoded; the build is
			// named once.
			output = GameRun.Output(() => ClickMessageField(run).Do("type Nice & fast\nkey Return\ntype nets\nclick \"[Open in Mail Program]\""));
			Assert.Contains("body=Nice%20%26%20fast%0D%0Anets", output);
			output = GameRun.Output(() => run.Do("click \"[Send Feedback]\"\nwait 0.5"));
			Assert.Contains("Thank you! Your feedback was sent.", run.Screen);
			Assert.Matches(@"message: Nice & fast\r?\n\s+nets", output);
			Assert.Matches(@"extradata: Build: \d", output);
		}
	}

	[Fact]
	public void WithoutTheServerEachJobShowsItsErrorAndTheGameGoesOn()
	{
		using (GameRun run = new GameRun("Menu").StartGame(Campaign, 0)) {
			GameRun.Catch(EntityManager.Instance.CatchableEntities.ToArray());
			run.Do("wait 4");
			Assert.Contains("levels.\\n(loading placing...)", run.Screen);
			run.Do("type erin\nclick \"[Submit Scores]\"\nwait 0.5");
			Assert.Contains("The scores could not be submitted. Try Submit Scores again.", run.Screen);

			run.Do("click \"[Back to Menu]\"\nwait 0.5");
			Assert.DoesNotContain("Update", run.Screen);
			ClickMessageField(run).Do("type Nice nets\nclick \"[Send Feedback]\"\nwait 0.5");
			Assert.Contains("The feedback could not be sent.", run.Screen);

			Engine.SetScreen(1280, 720, true);
			run.Do("click \"[Play]\"\nwait 0.5");
			Assert.Contains("The scores could not be loaded.", run.Screen);
		}
	}

	[Fact]
	public void EqualScoresShareAPlacingAndTheNextPlacingSkipsAhead()
	{
		using (DataServer server = StartServer())
		using (GameRun run = new GameRun("Menu", Hosts(server))) {
			Submit(7, "a", 50, "b;c", 50, "c", 40);
			run.Do("frames 2");
			List<LeaderboardManager.ScoreEntry> scores = null;
			LeaderboardManager.Instance.GetScores(7, (id, entries) => scores = entries);
			run.Do("frames 2");
			Assert.Equal(new[] { 1, 1, 3 }, scores.Select(entry => entry.Placing));
			Assert.Equal("b;c", scores[1].Username);
			Assert.Equal(1, LeaderboardManager.Instance.CalculateNewPlacing(50, scores));
			Assert.Equal(3, LeaderboardManager.Instance.CalculateNewPlacing(45, scores));
			Assert.Equal(4, LeaderboardManager.Instance.CalculateNewPlacing(10, scores));
			// Below two tied entries: third.
			Assert.Equal(3, LeaderboardManager.Instance.CalculateNewPlacing(40, scores.GetRange(0, 2)));
		}
	}

	/// <summary>The stand-in on a free loopback port, given data as key, value pairs.</summary>
	static DataServer StartServer(params string[] data)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		for (int i = 0; i < data.Length; i += 2) {
			values[data[i]] = data[i + 1];
		}
		DataServer server = new DataServer(0, values);
		server.Start();
		return server;
	}

	/// <summary>The game's server hosts mapped to the stand-in.</summary>
	static string Hosts(DataServer server)
	{
		string address = new Uri(server.Url).Authority;
		return "server.example=" + address + ",studio.example=" + address;
	}

	/// <summary>Other players' scores (name, score pairs) for a leaderboard, sent the game's way.</summary>
	static void Submit(int scoreId, params object[] scores)
	{
		for (int i = 0; i < scores.Length; i += 2) {
			LeaderboardManager.Instance.SubmitScore(LeaderboardManager.ScoreType.Level, scoreId, (string)scores[i], (int)scores[i + 1]);
		}
	}

	/// <summary>A click into the feedback message field, just below its label.</summary>
	static GameRun ClickMessageField(GameRun run)
	{
		Rect label = run.TextRect("Your message:");
		return run.MouseAt(new Vector2(label.center.x, label.yMax + 10)).Do("down 0\nup 0");
	}
}
