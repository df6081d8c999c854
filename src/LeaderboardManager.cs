/*
 * Sends score submissions and score-list requests through DataServerManager and turns the server's
 * text reply into ranked ScoreEntry lists. Results arrive later, through the delegates the caller
 * passes in, once SendRequest's callback runs. Each submission carries a fresh GUID plus a second
 * code that GenerateCode computes from the level, username, score and that GUID. In the editor,
 * submissions are skipped and reported as successful unless submitScoresInEditor is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeaderboardManager : SingletonMonoBehaviour<LeaderboardManager> {
	
	[SerializeField]
	bool submitScoresInEditor;

	private DataServerManager dataServerManager;
	private IFormatProvider dateTimeFormat;

	void Awake()
	{
		dataServerManager = SingletonMonoBehaviour<DataServerManager>.Instance;
	}
	
	public enum ScoreType {
		Level,
		Sector
	}
	
	public delegate void StatusCallbackPlayer(
		bool success,
		string username
	);

	public delegate void StatusCallbackScore(
		bool success,
		int levelId
	);

	public delegate void ScoreSectorCallback(
		int sectorScoreId,
		List<ScoreEntry> scores
	);

	public delegate void ScoreLevelCallback(
		int levelScoreId,
		List<ScoreEntry> scores
	);
	
	public void SubmitScore(
		ScoreType type,
		int levelId,
		string username,
		int score,
		StatusCallbackScore statusCallback = null
	)
	{
		// Skipped submissions still report success, so callers go on as though the score were
		// stored.
		if (Application.isEditor && !submitScoresInEditor) {
			if (statusCallback != null) {
				statusCallback(true, levelId);
			}
			return;
		}
		
		var code1 = System.Guid.NewGuid().ToString();
		var code2 = dataServerManager.GenerateCode(levelId, username, score, code1);

		dataServerManager.SendRequest(
			action: "createScore",
			callback: (bool success, string result, string error) =>
			{
				// A successful request is not enough: the reply must be exactly "success",
				// otherwise the submission counts as failed and the reply is logged.
				if (result != "success") {
					success = false;
					Debug.LogError("SubmitScore error code: " + result);
				}
				if (statusCallback != null) {
					statusCallback(success, levelId);
				}
			},
			fields: new string[] {
				"levelId", levelId.ToString(),
				"username", username,
				"score", score.ToString(),
				"code1", code1,
				"code2", code2
			}
		);
	}
	
	public void GetScores(
		int scoreId,
		ScoreSectorCallback scoreCallback,
		StatusCallbackScore statusCallback = null
	)
	{
		dataServerManager.SendRequest(
			action: "getSortedBestScores",
			callback: (bool success, string result, string error) =>
			{
				// The status callback fires first. scoreCallback runs only when the request
				// succeeds, so on failure it is never called. Note that scoreId is sent as the
				// levelId field.
				if (statusCallback != null) {
					statusCallback(success, scoreId);
				}
				if (success) {
					var scores = ReadScores(result);
					scoreCallback(scoreId, scores);
				}
			},
			fields: new string[] {
				"levelId", scoreId.ToString()
			}
		);
	}

	/// <summary>
	/// Each line is "username;score;yyyy-MM-dd HH:mm:ss" (the username may hold ';'), assumed sorted
	/// best first; blank lines are skipped and a malformed line throws.
	/// </summary>
	private List<ScoreEntry> ReadScores(string result)
	{
		var lastScore = int.MinValue;
		var lastPlacing = 0;
		var count = 0;
		var scoreEntries = new List<ScoreEntry>();
		// An empty reply yields an empty list.
		if (result.Length > 0) {
			var lines = result.Split('\n');
			
			foreach(var line in lines) {
				if (line.Length == 0) { continue; }
				var split = line.Split(';');
				// Every field but the last two belongs to the username. For example, the fields a,
				// b, 10 and a timestamp give the username "a;b" and the score 10.
				var username = string.Join(";", split, 0, split.Length - 2);
				var score = int.Parse(split[split.Length - 2]);
				var date = DateTime.ParseExact(split[split.Length - 1], "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
				
				count++;
				// This is competition ranking: equal scores share a placing, and the next
				// different score takes its row number. For example, 50, 50, 40 get the placings
				// 1, 1, 3.
				if (score != lastScore) {
					lastScore = score;
					lastPlacing = count;
				}
	
				scoreEntries.Add(new ScoreEntry(lastPlacing, username, score, date));
			}
		}
		return scoreEntries;
	}

	/// <summary>
	/// Returns where a new score would rank: a tie takes the existing placing, and below every
	/// entry it is the entry count plus one.
	/// </summary>
	public int CalculateNewPlacing(int score, List<ScoreEntry> scoreEntries)
	{
		if (scoreEntries.Count == 0) {
			return 1;
		}
		foreach(var entry in scoreEntries) {
			// This relies on the list being sorted best first. With entries 50 (1), 50 (1) and 40
			// (3), a score of 45 returns 3 and a score of 30 reaches the end and returns 4.
			if (score >= entry.Score) {
				return entry.Placing;
			}
		}
		return scoreEntries.Count + 1;
	}
	
	/// <summary>
	/// An immutable result row: ReadScores fills it in, and its placing is already tie-adjusted.
	/// </summary>
	public class ScoreEntry {
		public ScoreEntry(int placing, string username, int score, DateTime date) {
			Placing = placing;
			Username = username;
			Score = score;
			Date = date;
		}
		public int Placing { get; private set; }
		public string Username { get; private set; }
		public int Score { get; private set; }
		public DateTime Date { get; private set; }
	}
}
