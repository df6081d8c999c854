/*
 * Pause overlay that draws a centred title and message on each GUI pass and closes on the next
 * input. Escape opens the quit confirmation, while any other key or a primary click returns to the
 * game.
 */
using UnityEngine;

public class MenuPause : Menu {
	[SerializeField]
	private Color textColor = Color.white;
	[SerializeField]
	private float fontSizeTitle = 0.08f;
	[SerializeField]
	private float titlePositionY = 0.38f;
	[SerializeField]
	private float fontSizeMessage = 0.06f;
	[SerializeField]
	private float messagePositionY = 0.47f;

	private IngameMenuManager ingameMenuManager;
	private PointInputManager pointInputManager;

	protected override void Awake() {
		base.Awake();
		ingameMenuManager = IngameMenuManager.Instance;
		pointInputManager = PointInputManager.Instance;
	}

	private void OnGUI() {
		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
		ShowTextLocalized("MenuPause.Title", new Vector2(Screen.width / 2f, titlePositionY * screenManager.UIScaling), UnityHelper.AnchorCenter, textColor);

		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeMessage);
		ShowTextLocalized("MenuPause.Message", new Vector2(Screen.width / 2f, messagePositionY * screenManager.UIScaling), UnityHelper.AnchorUpperCenter, textColor, TextAlignment.Center);
	}

	private void Update() {
		// Escape is checked first because Input.anyKeyDown is also true for Escape, and in the
		// other order it would resume the game instead of asking to quit.
		if (Input.GetKeyDown(KeyCode.Escape))
			ingameMenuManager.SwitchToQuitConfirmation();
		else if (Input.anyKeyDown || pointInputManager.GetMouseButtonDown(0))
			ingameMenuManager.SwitchBackToGame();
	}
}
