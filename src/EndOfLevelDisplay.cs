/*
 * Shows the end-of-level banner: a level-clear text holding a randomly chosen cheer, a row of
 * score stars, and an optional placement line, all of which fade out after a set time. Awake
 * builds the star row once and starts both texts transparent with the countdown idle.
 * ShowLevelDone fills in and fades in the banner, sets up the stars, and restarts the countdown.
 * ShowLevelPlacement may follow to add the placement line. Update runs the countdown and, when it
 * expires, fades the texts and makes every visible star disappear.
 */
using UnityEngine;

public class EndOfLevelDisplay : MonoBehaviour
{
    // ------------------
    // Text
    
    [SerializeField]
    private ScoreStar scoreStarPrefab;
    
    [SerializeField]
    private float scoreStarOffsetX;
    
    [SerializeField]
    private float scoreStarPositionY;
    
    [SerializeField]
    private float starApperanceDelay = .1f;

    [SerializeField]
    private float levelClearTimeTillVanish = 3f;

    [SerializeField]
	private TextMesh levelFinishedText;

    [SerializeField]
    private TextMesh levelPlacementText;

    private GuiManager guiManager;

    private ScoreStar[] stars;

    private TextMeshFader levelFinishedTextFader;
    private TextMeshFader levelPlacementTextFader;

    private Countdown vanishCountdown;

    private int starCount;
    
    private void Awake ()
    {
        guiManager = SingletonMonoBehaviour<GuiManager>.Instance;
        starCount = SingletonMonoBehaviour<Constants>.Instance.StarsPerLevel;
        // The row is centered on this transform: the first star sits at -offset*(n-1)/2. For
        // example, 3 stars with offset 2 land at x = -2, 0 and +2 relative to the display, offset
        // vertically by scoreStarPositionY.
        var scoreStarPosition = transform.position + new Vector3 (-scoreStarOffsetX * (starCount - 1) / 2f, scoreStarPositionY);
        stars = new ScoreStar[starCount];
        for (int i = 0; i < starCount; i++) {
            var star = UnityHelper.InstantiateGameObject(scoreStarPrefab, scoreStarPosition);
            star.transform.parent = transform;
            // Stars stay inactive until ShowLevelDone turns them on.
            star.gameObject.SetActive(false);
            stars[i] = star;
            scoreStarPosition.x += scoreStarOffsetX;
        }
        
        levelFinishedTextFader = levelFinishedText.gameObject.AddComponent<TextMeshFader>();
        levelPlacementTextFader = levelPlacementText.gameObject.AddComponent<TextMeshFader>();
        // Both texts start fully transparent, so nothing shows before the first ShowLevelDone.
        levelFinishedTextFader.SetTo(0f);
        levelPlacementTextFader.SetTo(0f);
        vanishCountdown = new Countdown(levelClearTimeTillVanish);
        // A countdown with zero time left counts as idle, so Update does nothing until
        // ShowLevelDone resets it.
        vanishCountdown.TimeLeft = 0;
    }

    private void Update ()
    {
        if (vanishCountdown.TimeLeft <= 0) {
            return;
        }
        
        // When this call reports true, both texts fade to alpha 0 and the active stars disappear.
        // Inactive stars are skipped.
        if (vanishCountdown.Update()) {
            levelFinishedTextFader.FadeTo(guiManager.DefaultVanishTime, 0);
            levelPlacementTextFader.FadeTo(guiManager.DefaultVanishTime, 0);
            foreach (var star in stars) {
                if (star.gameObject.activeSelf) {
                    star.Disappear(0);
                }
            }
        }
    }
    
    public void ShowLevelDone (int? previousStarCount, int? showStarCount)
    {
        // The cheers entry is split on commas, and one trimmed entry is picked at random and
        // inserted into the level-clear text.
        var theCheerings = guiManager.Get("IngameGui.Cheers");
        var theCheeringList = theCheerings.Split(new[]{','});
        var theCheering = GeneralHelper.RandomElement(theCheeringList).Trim();
        levelFinishedText.text = guiManager.Get("IngameGui.LevelClear", theCheering);
        levelFinishedTextFader.FadeTo(guiManager.DefaultAppearingTime, 1);
        
        if (showStarCount != null) {
            for (int i = 0; i < stars.Length; i++) {
                var star = stars[i];
                star.gameObject.SetActive(true);
                // The first argument is true only for stars whose index is below
                // previousStarCount. It is false for every star when previousStarCount is null.
                star.Appear(previousStarCount != null && i < previousStarCount.Value, 0);
                if (showStarCount != null && i < showStarCount) {
                    // Earned stars are staggered by starApperanceDelay per index, and the second
                    // argument runs from 0 to 1 across the row. For example, with 3 stars and a
                    // 0.1 delay, the stars start at AppearTime +0, +0.1 and +0.2, with fractions
                    // 0, 0.5 and 1.
                    star.ShowStar(star.AppearTime + starApperanceDelay * i, (float)i / (stars.Length - 1));
                }
            }
        }
        else {
            // With no star count given, the whole row stays hidden.
            foreach (var star in stars) {
                star.gameObject.SetActive(false);
            }
        }

        // The placement line stays off until ShowLevelPlacement is called for this showing.
        levelPlacementText.gameObject.SetActive(false);
        
        vanishCountdown.Reset();
    }

    public void ShowLevelPlacement (int total)
    {
        // Reactivates the text that ShowLevelDone hid, then fades it in. It vanishes with the
        // level-clear text when the shared countdown expires.
        levelPlacementText.gameObject.SetActive(true);
        levelPlacementText.text = guiManager.Get("IngameGui.LevelPlacement", total);
        levelPlacementTextFader.FadeTo(guiManager.DefaultAppearingTime, 1);
    }
}
