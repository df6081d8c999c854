/*
 * Links the game to the hosting page's Kongregate API when it runs in a browser. On first load it
 * evaluates JavaScript that, if kongregateUnitySupport exists, initializes the API and calls
 * OnKongregateAPILoaded on this object by name. That callback sets IsKongregate and stores the
 * user details. Statistic submission does nothing until IsKongregate is set.
 */
using UnityEngine;


public class Kongregate : PersistentSingletonMonoBehaviour<Kongregate> {
	
	[SerializeField]
	string statisticSectorPrefix = "sector_score_";
	
	public bool IsKongregate { get; private set; }
	
	public int UserId { get; private set; }
	public string Username { get; private set; }
	public string GameAuthToken { get; private set; }
	
	protected override void OnFirstLoad()
	{
		base.OnFirstLoad();
		// The object's name is passed so that the page can send its reply back to this GameObject.
		Application.ExternalEval(
			"if(typeof(kongregateUnitySupport) != 'undefined'){ " +
				"kongregateUnitySupport.initAPI('" + name + "', 'OnKongregateAPILoaded');};"
		);
	}
	
	void OnKongregateAPILoaded(string userInfoString)
	{
		UpdateUserInformation(userInfoString);
	}
	
	private void UpdateUserInformation(string userInfoString)
	{
		IsKongregate = true;
		
		// This expects "id|username|token". IsKongregate is already true by this point, and
		// int.Parse throws if the first field is not an integer.
		var split = userInfoString.Split("|"[0]);
		UserId = int.Parse(split[0]);
		Username = split[1];
		GameAuthToken = split[2];

		var persistentPlayerData = PersistentPlayerData.Instance;
		// The player's name is filled in only if none has been set, so a name chosen earlier is
		// kept.
		if (!persistentPlayerData.PlayerNameSet) {
            persistentPlayerData.PlayerName = Username;
        }
	}

	private void SubmitStatistic(string statisticName, float value)
	{
		if (!IsKongregate)
			return;

		Application.ExternalCall("kongregate.stats.submit", statisticName, value);
	}

	public void SubmitSectorFinishedScore(int sectorScoreId, int score)
	{
		// For example, with the default prefix, sector 3 is submitted as "sector_score_3".
		SubmitStatistic(statisticSectorPrefix + sectorScoreId, score);
	}
}
