/*
 * Asks the player to confirm leaving the running game. Yes ends it through GameManager with the
 * Quit reason, while No or Escape returns to play. The title and message are drawn on every GUI
 * pass, but the two buttons are added only once, in Start.
 */
using UnityEngine;

public class MenuQuitConfirmation : Menu {
	[SerializeField]
	private Color textColor = Color.white;
	[SerializeField]
	private float fontSizeTitle = 0.08f;
	[SerializeField]
	private float titlePositionY = 0.38f;
	[SerializeField]
	private float fontSizeText = 0.06f;
	[SerializeField]
	private float messagePositionY = 0.47f;
	[SerializeField]
	private float buttonsOffsetX = 0.1f;
	[SerializeField]
	private float buttonsPositionY = 0.6f;

	private IngameMenuManager ingameMenuManager;
	private GameManager gameManager;
	
	protected override void Awake() {
		base.Awake();
		ingameMenuManager = IngameMenuManager.Instance;
		gameManager = GameManager.Instance;
	}

	private void Start() {
		// Mirrored X offsets with opposite anchors put Yes on one side and No on the other, with
		// their inner edges 2 × buttonsOffsetX apart and both at buttonsPositionY.
		AddButton("MenuQuitConfirmation.Yes", 0.5f, new Vector2(-buttonsOffsetX, buttonsPositionY), UnityHelper.AnchorUpperRight, fontSizeText, OnClickedYes);
		AddButton("MenuQuitConfirmation.No", 0.5f, new Vector2(buttonsOffsetX, buttonsPositionY), UnityHelper.AnchorUpperLeft, fontSizeText, OnClickedNo);
	}

	private void OnGUI() {
		UnityHelper.SetFont(visualSettings.FontTitle, fontSizeTitle);
		ShowTextLocalized("MenuQuitConfirmation.Title", new Vector2(Screen.width / 2f, titlePositionY * screenManager.UIScaling), UnityHelper.AnchorCenter, textColor);

		UnityHelper.SetFont(visualSettings.FontDefault, fontSizeText);
		ShowTextLocalized("MenuQuitConfirmation.Message", new Vector2(Screen.width / 2f, messagePositionY * screenManager.UIScaling), UnityHelper.AnchorUpperCenter, textColor);
	}

	private void Update() {
		// Escape resumes the game here, whereas in the pause menu it leads to this confirmation.
		if (Input.GetKeyDown(KeyCode.Escape))
			ingameMenuManager.SwitchBackToGame();
	}

	// EVENTS =======================================================================================

	private void OnClickedYes(GuiButton button) {
		gameManager.GameOver(GameOverReason.Quit);
	}

	private void OnClickedNo(GuiButton button) {
		ingameMenuManager.SwitchBackToGame();
	}
}
